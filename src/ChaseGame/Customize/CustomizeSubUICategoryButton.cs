/*
 * Switches the customize screen to this button's serialized setting mode through the UI event
 * given by SetEvent, and forgets that event once disabled.
 */
using UnityEngine;

namespace ChaseGame.Customize
{
    public class CustomizeSubUICategoryButton : MonoBehaviour
    {
        [SerializeField] private CustomizeConstants.SettingMode mode;

        private UiUpdateEvent m_uiUpdateEvent;

        public void SetEvent(UiUpdateEvent e)
        {
            m_uiUpdateEvent = e;
        }

        private void OnDisable()
        {
            m_uiUpdateEvent = null;
        }

        public void OnButtonClick()
        {
            UJKAudio.PlaySfx("SFX_SYS_INPUT2");
            m_uiUpdateEvent.ChangeSettingMode?.Invoke(mode);
        }
    }
}
