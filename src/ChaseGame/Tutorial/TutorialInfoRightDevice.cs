/*
 * Controls a four-part tutorial info panel with one base Animator for showing, hiding and pulsing,
 * plus one Animator each for the ball, jump, slide and action parts. Base methods reset the
 * opposite trigger before setting their own. PlayPartsAnimation sets triggers on all four parts in
 * one pass, with the action part as the special case. That part never has "on" reset, and when it
 * is the target it gets "on_atk" whatever basic is.
 */
using UnityEngine;

namespace ChaseGame.Tutorial
{
    public class TutorialInfoRightDevice : MonoBehaviour
    {
        public enum InfoRightAnimation
        {
            info_in,
            info_change_btn,        // ボタンを点滅させたいとき
            info_changte_center,    // もじを点滅させたいとき
            info_off
        }

        /// <summary> 対象物 </summary>
        public enum Target
        {
            /// <summary>
            /// PlayPartsAnimation walks TrackBall to AttackButton in declaration order, so these
            /// four must stay first and in a row.
            /// </summary>
            TrackBall,
            JumpButton,
            SlideButton,
            AttackButton,
            Non,
            All
        }


        /// <summary>
        /// Names double as Animator trigger names; non ends the reset loop and means no trigger.
        /// </summary>
        public enum BasicAnimation
        {
            on,
            toumei,
            off,
            non,
        }

        /// <summary>
        /// on_atk matches the trigger PlayPartsAnimation sets on the action part.
        /// </summary>
        public enum ActionButtonAnimation
        {
            on_atk,
            on_recover,
            on_no,
            non
        }

        [SerializeField] private Animator baseAnimator = default;
        [SerializeField] private Animator infoBall = default;
        [SerializeField] private Animator infoJump = default;
        [SerializeField] private Animator infoSlide = default;
        [SerializeField] private Animator infoAction = default;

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

        /// <summary>
        /// Other InfoRightAnimation values do nothing here.
        /// </summary>
        public void PlayBaseAnimation(InfoRightAnimation info)
        {
            switch (info)
            {
                case InfoRightAnimation.info_change_btn:
                    baseAnimator.ResetTrigger("change_center");
                    baseAnimator.SetTrigger("change_btm");
                    break;

                case InfoRightAnimation.info_changte_center:
                    baseAnimator.ResetTrigger("change_btm");
                    baseAnimator.SetTrigger("change_center");
                    break;
            }
        }
        
        /// <summary>
        /// Example: target JumpButton, basic on and otherItemAnime off fire "on" on the jump part
        /// and "off" on the ball, slide and action parts. With target AttackButton and basic off,
        /// the action part still gets "on_atk", since basic only has to differ from non.
        /// </summary>
        public void PlayPartsAnimation(Target target, BasicAnimation basic, 
            BasicAnimation otherItemAnime = BasicAnimation.non, ActionButtonAnimation action = ActionButtonAnimation.non)
        {
            if (target == Target.Non)
            {
                return;
            }

            // No index equals All, so every part, the action part included, takes basic through
            // the else branch and never gets on_atk this way.
            if (target == Target.All)
            {
                otherItemAnime = basic;
            }

            Animator animator = infoJump;
            for (Target i = Target.TrackBall; i <= Target.AttackButton; i++)
            {
                bool isNoneAnimationInfoButtonAttack = false;
                switch (i)
                {
                    case Target.AttackButton:
                        isNoneAnimationInfoButtonAttack = true;
                        animator = infoAction;
                        break;
                    case Target.JumpButton:
                        animator = infoJump;
                        break;
                    case Target.SlideButton:
                        animator = infoSlide;
                        break;
                    case Target.TrackBall:
                        animator = infoBall;
                        break;
                }

                for (BasicAnimation k = BasicAnimation.on; k < BasicAnimation.non; k++)
                {
                    // On the action part only toumei and off are cleared; its "on" trigger is left
                    // as it is.
                    if (isNoneAnimationInfoButtonAttack && k == BasicAnimation.on)
                    {
                        continue;
                    }
                    animator.ResetTrigger(k.ToString());
                }

                if (i == target && basic != BasicAnimation.non)
                {
                    if (target == Target.AttackButton)
                    {
                        animator.SetTrigger("on_atk");
                    }
                    else if (basic != BasicAnimation.non)
                    {
                        animator.SetTrigger(basic.ToString());
                    }
                }
                else if (otherItemAnime != BasicAnimation.non)
                {
                    animator.SetTrigger(otherItemAnime.ToString());
                }
            }
        }
    }
}
