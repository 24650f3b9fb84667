/*
 * Plays system sound effects in reaction to customize-scene UI events: a cursor sound when data is
 * stored for a specific setting mode, and separate sounds on role change and on leaving
 * customization. SetEvent subscribes the three handlers, and OnDisable removes them and drops the
 * event object.
 */
using ChaseGame.UserData;
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame.Customize
{
    /// <summary>
    /// カスタマイズシーン
    /// SE演出用クラス
    /// </summary>
    public class CustomizeSubUISoundEffect : CustomizeUIBase
    {
        public override void SetEvent(UiUpdateEvent e)
        {
            m_uiUpdateEvent = e;
            m_uiUpdateEvent.DataStoredLocal += OnPushButton;
            m_uiUpdateEvent.ChangeRole += ChangeRole;
            m_uiUpdateEvent.MatchingCustomizeExit += OnExitCustomize;
        }

        protected override void OnDisable()
        {
            m_uiUpdateEvent.DataStoredLocal -= OnPushButton;
            m_uiUpdateEvent.ChangeRole -= ChangeRole;
            m_uiUpdateEvent.MatchingCustomizeExit -= OnExitCustomize;
            m_uiUpdateEvent = null;
        }

        private void OnPushButton(CharaCustomizeData caharaData, UserPossessionData possessionData, CustomizeConstants.SettingMode mode)
        {
            // ALL and NON stores are silent; every other mode plays the cursor sound.
            if (mode != CustomizeConstants.SettingMode.ALL && mode != CustomizeConstants.SettingMode.NON)
                UJKAudio.PlaySfx("SFX_SYS_CURSOR1");
        }

        private void ChangeRole()
        {
            UJKAudio.PlaySfx("SFX_SYS_INPUT5");
        }

        private void OnExitCustomize()
        {
            UJKAudio.PlaySfx("SFX_SYS_INPUT1");
        }
    }
}
