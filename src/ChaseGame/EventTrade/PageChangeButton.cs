/*
 * Drives a pair of next and previous paging arrows. Per-direction enable flags choose each arrow's
 * "loop" or "no" animation, and a lock flag fed by TradeEvent.UILock blocks presses. An accepted
 * press plays "move", a sound and the matching OnNextPress or OnPrevPress callback, while SetPage
 * shows the current and total page numbers.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame.EventTrade
{
    internal class PageChangeButton : MonoBehaviour
    {
        [SerializeField] private TradeEvent TradeEvent;
        [SerializeField] private Image NextImg;
        [SerializeField] private Image PrevImg;
        [SerializeField] private Animator NextAnim;
        [SerializeField] private Animator PrevAnim;

        [SerializeField]
        private TextMeshProUGUI nowPage;
        [SerializeField]
        private TextMeshProUGUI totalPage;

        /// <summary>
        /// Both direction flags start false, so neither arrow accepts a press until SetNextEnable
        /// or SetPrevEnable turns it on.
        /// </summary>
        bool IsNextEnable = false;
        bool IsPrevEnable = false;

        bool IsLock = false;

        public global::System.Action OnNextPress, OnPrevPress;

        public void SetNextEnable(bool isEnable)
        {
            IsNextEnable = isEnable;
            if (isEnable)
            {
                // Clear the opposite trigger first so a pending "no" cannot fire after "loop" and
                // leave the arrow looking disabled.
                NextAnim.ResetTrigger("no");
                NextAnim.SetTrigger("loop");
            }
            else
            {
                NextAnim.ResetTrigger("loop");
                NextAnim.SetTrigger("no");
            }
        }

        public void SetPrevEnable(bool isEnable)
        {
            IsPrevEnable = isEnable;
            if (isEnable)
            {
                PrevAnim.ResetTrigger("no");
                PrevAnim.SetTrigger("loop");
            }
            else
            {
                PrevAnim.ResetTrigger("loop");
                PrevAnim.SetTrigger("no");
            }
        }

        public void SetPage(int now, int total)
        {
            nowPage.text = now.ToString().ConvertFullWidthChar();
            totalPage.text = total.ToString().ConvertFullWidthChar();
        }

        /// <summary>
        /// IsLock follows the argument, so UILock blocks paging while it is set.
        /// </summary>
        public void SetLock(bool isLock)
        {
            IsLock = isLock;
        }

        private void OnEnable()
        {
            // The handler is added here and removed in OnDisable, so a disabled button receives no
            // lock updates.
            TradeEvent.UILock += SetLock;

            // Both arrows restart their "loop" animation on enable; IsNextEnable and IsPrevEnable
            // keep whatever values they had.
            NextAnim.ResetTrigger("no");
            PrevAnim.ResetTrigger("no");
            NextAnim.SetTrigger("loop");
            PrevAnim.SetTrigger("loop");
        }

        private void OnDisable()
        {
            TradeEvent.UILock -= SetLock;
        }

        public void NextPress()
        {
            // While locked, or while this direction is disabled, no animation, sound or callback
            // runs.
            if (IsLock || !IsNextEnable)
            {
                return;
            }

            NextAnim.SetTrigger("move");

            CallPageChangeSE();

            // OnNextPress is invoked directly, so it must be assigned before a press can pass the
            // guard.
            OnNextPress();
        }

        public void NextPush()
        {
            if (!IsLock && IsNextEnable)
            {

            }
        }

        public void PrevPress()
        {
            if (IsLock || !IsPrevEnable)
            {
                return;
            }

            PrevAnim.SetTrigger("move");

            CallPageChangeSE();

            OnPrevPress();
        }

        public void PrevPush()
        {
            if (!IsLock && IsPrevEnable)
            {

            }
        }

        public void CallPageChangeSE()
        {
            OBLAZAAudio.PlaySfx("SFX_SYS_INPUT6");
        }
    }
}
