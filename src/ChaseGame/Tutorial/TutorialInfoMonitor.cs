/*
 * Shows or hides a tutorial panel by firing "in" or "out" on one Animator, without resetting the
 * opposite trigger.
 */
using UnityEngine;

namespace ChaseGame.Tutorial
{
    public class TutorialInfoMonitor : MonoBehaviour
    {
        public enum Animation
        {
            ANIME_IN,
            ANINE_OUT
        }

        [SerializeField] private Animator animator = default;
        
        public void Display(Animation animation)
        {
            switch (animation)
            {
                case Animation.ANIME_IN:
                    animator.SetTrigger("in");
                    break;
                case Animation.ANINE_OUT:
                    animator.SetTrigger("out");
                    break;
            }
        }
    }
}
