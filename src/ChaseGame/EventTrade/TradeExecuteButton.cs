/*
 * The trade confirm button. SetEnable shows or hides an optional disabled overlay and sets an
 * optional animator's "enable" bool, and TradeEvent.UILock toggles whether the button can be
 * clicked. Press plays a sound and a voice before calling OnPress.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame.EventTrade
{
    internal class TradeExecuteButton : MonoBehaviour
    {
        [SerializeField] private TradeEvent TradeEvent;
        [SerializeField] private Button button;
        [SerializeField] private Animator buttonStatus;
        [SerializeField] private Animator buttonStatusBool;
        [SerializeField] private GameObject disableButton;
        public global::System.Action OnPress;

        /// <summary>
        /// SetEnable leaves button.interactable unchanged; only SetLock sets it.
        /// </summary>
        public void SetEnable(bool isEnable)
        {
            // Both targets are optional, and an unassigned one is skipped.
            if (disableButton != null)
            {
                disableButton.SetActive(!isEnable);
            }
            if (buttonStatusBool != null)
            {
                buttonStatusBool.SetBool("enable", isEnable);
            }
        }

        public void SetLock(bool isLock)
        {
            button.interactable = !isLock;
        }

        private void OnEnable()
        {
            TradeEvent.UILock += SetLock;
        }

        private void OnDisable()
        {
            TradeEvent.UILock -= SetLock;
        }

        public void Press()
        {
            CallTradeExecuteSE();

            CallTradeExecuteVoice();

            OnPress();
        }

        /// <summary>
        /// These methods are virtual, so a subclass can change the sound or voice that Press plays.
        /// </summary>
        public virtual void CallTradeExecuteSE()
        {
            OBLAZAAudio.PlaySfx("SFX_SYS_INPUT3");
        }

        public virtual void CallTradeExecuteVoice()
        {
            OBLAZAAudio.PlaySysVox("W_SHOP2");
        }
    }
}
