/*
 * Drives the tutorial's success indicator: Display either plays a sound effect with the in
 * animation trigger or hides the indicator by deactivating its object.
 */
using UnityEngine;

namespace ChaseGame.Tutorial
{
    public class tutorialInfoGood : MonoBehaviour
    {
        [SerializeField] private Animator animator;
        [SerializeField] private GameObject goodObj;
        public enum Animation
        {
            ANIME_IN,
            HIDE
        }

        public void Display(Animation animation)
        {
            switch (animation)
            {
                case Animation.ANIME_IN:
                    UJKAudio.PlaySfx("SFX_BTL_TUTORIAL2");
                    animator.SetTrigger("in");
                    break;
                case Animation.HIDE:
                    goodObj.SetActive(false);
                    break;
            }
        }
    }
}
