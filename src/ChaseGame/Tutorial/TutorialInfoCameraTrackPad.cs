/*
 * Shows or hides a tutorial panel by firing "in" or "out" on its Animator, and plays a sound
 * effect only when the panel comes in.
 */
using UnityEngine;

namespace ChaseGame.Tutorial
{
    public class TutorialInfoCameraTrackPad : MonoBehaviour
    {
        public enum Animation
        {
            IN,
            OUT
        }
        [SerializeField] private Animator animator = default;

        /// <summary>
        /// Any Animation value other than IN or OUT does nothing, and neither case resets the
        /// opposite trigger first.
        /// </summary>
        public void Display(Animation animation)
        {
            switch (animation)
            {
                case Animation.IN:
                    OBLAZAAudio.PlaySfx("SFX_BTL_CURE1");
                    animator.SetTrigger("in");
                    break;
                case Animation.OUT:
                    animator.SetTrigger("out");
                    break;
            }
        }
    }
}
