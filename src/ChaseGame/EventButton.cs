using System;
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame
{
    /// <summary>
    /// A UI button that can also be pressed with the cabinet's decide input, and that lights the
    /// title logo lamp while it is active.
    /// </summary>
    internal class EventButton : MonoBehaviour
    {
        [SerializeField] Button button;
        [SerializeField] Animator buttonStatus;

        private bool _IsActive;
        /// <summary>
        /// Accepts presses only after SetPlay and while the button is unlocked.
        /// </summary>
        public bool IsActive => _IsActive && button.interactable;
        public Action OnPress;

        public void SetLock(bool isLock)
        {
            button.interactable = !isLock;
        }

        private void Update()
        {
            if (IsActive && UJKIO.IsDecideTrigger())
            {
                Press();
            }
        }

        private void OnDisable()
        {
            // Disabling the button drops its handler and turns the lamp off, so the lamp is not
            // left lit.
            OnPress = null;
            _IsActive = false;
            SpecialButtonLampOff();
        }

        public void SetPlay(bool isPlay)
        {
            buttonStatus.SetBool("play", isPlay);
            _IsActive = true;
            // Any call to SetPlay activates the button and lights the lamp, whatever value isPlay
            // has.
            SpecialButtonLampOn();
        }

        public void Finish()
        {
            SetLock(true);
            OnPress = null;
            _IsActive = false;
            SpecialButtonLampOff();
        }

        public void Press()
        {
            CallExitSE();
            // OnPress must be set before the button becomes active, because it is invoked without
            // a null check.
            OnPress();
        }

        public void CallExitSE()
        {
            UJKAudio.PlaySfx("SFX_SYS_INPUT1");
        }

        private void SpecialButtonLampOn()
        {
            UJKIO.SetBoolean(BooleanOutputType.Led_TitleLogo, true);
        }

        private void SpecialButtonLampOff()
        {
            UJKIO.SetBoolean(BooleanOutputType.Led_TitleLogo, false);
        }
    }

}
