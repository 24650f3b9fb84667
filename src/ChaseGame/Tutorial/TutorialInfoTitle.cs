/*
 * Switches a tutorial title among three animations by trigger name, ignoring non and any request
 * for the title already shown, and plays a sound effect on request.
 */
using UnityEngine;

namespace ChaseGame.Tutorial
{
    public class TutorialInfoTitle : MonoBehaviour
    {
        public enum Animationtype
        {
            title1,
            title2,
            title3,
            non
        }

        [SerializeField] private Animator animator = default;

        /// <summary>
        /// Last title triggered. It starts at non and is never reset, so asking for the same title
        /// again fires nothing.
        /// </summary>
        private Animationtype currentAnmation = Animationtype.non;

        public void Display(Animationtype animation)
        {
            if (animation != Animationtype.non)
            {
                if (currentAnmation != animation)
                {
                    currentAnmation = animation;
                    animator.SetTrigger(animation.ToString());
                }
            }
        }

        public void PlaySound()
        {
            OBLAZAAudio.PlaySfx("SFX_BTL_TUTORIAL1");
        }
    }
}
