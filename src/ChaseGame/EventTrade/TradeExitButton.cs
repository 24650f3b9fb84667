/*
 * The exit button, which can be pressed by a click or by UJKIO.IsDecideTrigger(), polled each
 * frame. The polled path works only after SetPlay has been called and while UILock leaves the
 * button interactable. The button also switches a lamp on and off through UJKIO.SetBoolean.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame.EventTrade
{
    internal class TradeExitButton : MonoBehaviour
    {
        [SerializeField] private TradeEvent TradeEvent;
        [SerializeField] private Button button;
        [SerializeField] private Animator buttonStatus;
        bool _IsActive = false;
        public global::System.Action OnPress;

        public bool IsActive
        {
            get
            {
                // This needs both a SetPlay call since the last disable and an unlocked button.
                return _IsActive && button.interactable;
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

        private void Update()
        {
            if (IsActive &&
                UJKIO.IsDecideTrigger())
            {
                Press();
            }
        }

        private void OnDisable()
        {
            // Disabling resets the active flag, so SetPlay must be called again after re-enabling;
            // it also turns the lamp off.
            _IsActive = false;
            TradeEvent.UILock -= SetLock;
            SpecialButtonLampOff();
        }

        public void SetPlay(bool isPlay)
        {
            buttonStatus.SetBool("play", isPlay);
            // A SetPlay call with either true or false turns on polling and the lamp.
            _IsActive = true;
            SpecialButtonLampOn();
        }

        public void Press()
        {

            CallTradeExitSE();
            OnPress();
        }

        public void CallTradeExitSE()
        {
            OBLAZAAudio.PlaySfx("SFX_SYS_INPUT1");
        }

        void SpecialButtonLampOn()
        {
            UJKIO.SetBoolean(BooleanOutputType.SHOP_SHOPSPECIALBTN, true);
        }

        void SpecialButtonLampOff()
        {
            UJKIO.SetBoolean(BooleanOutputType.SHOP_SHOPSPECIALBTN, false);
        }
    }
}
