/*
 * Controls a two-part tutorial info panel through three Animators: one for the whole panel and one
 * for each part. The base animator is shown, hidden, pulsed or enlarged through pairs of triggers.
 * Each method resets the opposite trigger before setting its own, so a stale, unconsumed trigger
 * cannot undo the new state. PlayPartsAnimation sets a trigger on both parts in one pass and uses
 * the BasicAnimation member names as trigger names.
 */
using UnityEngine;

namespace ChaseGame.Tutorial
{
    public class TutorialInfoLeftDevice : MonoBehaviour
    {
        /// <summary>
        /// Only info_change_btn and info_changte_center have an effect in PlayBaseAnimation; the
        /// other values are ignored there.
        /// </summary>
        public enum InfoRightAnimation
        {
            info_in,
            info_change_btn,        // ボタンを点滅させたいとき
            info_changte_center,    // もじを点滅させたいとき
            info_big,
            info_big_out,
            info_off,
        }

        /// <summary>
        /// PlayPartsAnimation loops from Move to Dash, so these two must stay first and adjacent;
        /// Non and All are selectors, not parts.
        /// </summary>
        public enum Target
        {
            Move,
            Dash,
            Non,
            All
        }

        /// <summary>
        /// Member names are passed to the Animators as trigger names, so renaming a member means
        /// renaming the trigger. non means no trigger and must stay last, because the reset loop
        /// stops before it.
        /// </summary>
        public enum BasicAnimation
        {
            on,
            toumei,
            off,
            non,
        }


        [SerializeField] private Animator baseAnimator = default;
        [SerializeField] private Animator infoMove = default;
        [SerializeField] private Animator infoDash = default;

        public void DisplayInfo()
        {
            baseAnimator.ResetTrigger("off");
            baseAnimator.SetTrigger("in");
        }

        public void HideInfo()
        {
            baseAnimator.ResetTrigger("in");
            baseAnimator.SetTrigger("off");
        }

        public void PlayBaseAnimation(InfoRightAnimation info)
        {
            switch (info)
            {
                case InfoRightAnimation.info_change_btn:
                    baseAnimator.ResetTrigger("change_center");
                    // The trigger is spelled "change_btm" and must match the Animator's parameter
                    // exactly.
                    baseAnimator.SetTrigger("change_btm");
                    break;

                case InfoRightAnimation.info_changte_center:
                    baseAnimator.ResetTrigger("change_btm");
                    baseAnimator.SetTrigger("change_center");
                    break;
            }
        }

        /// <summary>
        /// true enlarges the panel and false returns it to normal size, each clearing the other's
        /// pending trigger.
        /// </summary>
        public void SetAnimationBigLeftDevice(bool isBig)
        {
            if (isBig)
            {
                baseAnimator.ResetTrigger("big_out");
                baseAnimator.SetTrigger("big");
            }
            else
            {
                baseAnimator.ResetTrigger("big");
                baseAnimator.SetTrigger("big_out");
            }
        }

        /// <summary>
        /// Example: target Move, basic on and otherItemAnime toumei fire "on" on the move part and
        /// "toumei" on the dash part. If basic is non, the target part falls through to
        /// otherItemAnime like the other part.
        /// </summary>
        public void PlayPartsAnimation(Target target, BasicAnimation basic, BasicAnimation otherItemAnime = BasicAnimation.non)
        {
            if (target == Target.Non)
            {
                return;
            }

            // No loop index equals All, so every part takes the else branch and, through this
            // assignment, gets basic.
            if (target == Target.All)
            {
                otherItemAnime = basic;
            }

            // This start value is replaced on every pass of the loop.
            Animator animator = infoDash;
            for (Target i = Target.Move; i <= Target.Dash; i++)
            {
                switch (i)
                {
                    case Target.Move:
                        animator = infoMove;
                        break;
                    case Target.Dash:
                        animator = infoDash;
                        break;
                }

                // Clears on, toumei and off on this part, so only the trigger set below is
                // pending.
                for (BasicAnimation k = BasicAnimation.on; k < BasicAnimation.non; k++)
                {
                    animator.ResetTrigger(k.ToString());
                }

                if (i == target && basic != BasicAnimation.non)
                {
                    animator.SetTrigger(basic.ToString());
                }
                else if (otherItemAnime != BasicAnimation.non)
                {
                    animator.SetTrigger(otherItemAnime.ToString());
                }
            }
        }
    }
}
