/*
 * Runs the PIN step of entry: it builds a PIN authentication dialog, waits for the dialog to leave
 * the Processing state, and records the outcome in the shared EntrySceneData. On success it copies
 * the card pass, checks in with XrpcDataManager, loads the player's entry data and may reset the
 * selected character. Failures become BreakEntry codes, which the calling scene reads after this
 * scene unloads. Start must finish building the dialog before CoMain or CoOut use m_dialog.
 */
using ChaseGame.Auth;
using ChaseGame.UserData;
using System.Collections;
using UnityEngine;

namespace ChaseGame.Entry
{
    public class EntryPINCheck : AEntryPartsBase
    {
        [SerializeField] Transform m_mainMonitorParent;
        [SerializeField] Transform m_subMonitorParent;

        AuthDialog m_dialog = null;

        protected override IEnumerator Start()
        {
            AuthDialogCreator.Create(AuthDialogCreator.DialogAuthType.PIN, m_mainMonitorParent, EntrySceneData.SubCanvas);
            // m_dialog is read only after this wait returns, so the dialog exists before the base
            // Start is entered.
            yield return AuthDialogCreator.CoWaitSettingAuthDialogComponet();
            m_dialog = AuthDialogCreator.AuthDialogComponent;
            m_dialog.SetTimerSystem(EntrySceneData.TimerSystem);

            yield return base.Start();
        }

        protected override IEnumerator CoMain()
        {
            yield return CoWaitCheck();
            // Only a finished dialog continues. Break was already turned into BAUTH by
            // CoWaitCheck, and any other status leaves BreakEntry unchanged.
            if (m_dialog.DialogStatus == AuthDialog.Status.Finish)
            {
                yield return CoGetUserData();
                // A load failure from CoGetUserData takes precedence over the version check, so
                // E_LOAD is never replaced by BOLD_VERSION.
                if (EntrySceneData.BreakEntry != EntrySceneData.BREAK_ENTEY.NON)
                {
                    yield break;
                }
                if (XrpcDataManager.Instance.IsOlderVersion)
                {
                    EntrySceneData.BreakEntry = EntrySceneData.BREAK_ENTEY.BOLD_VERSION;
                }
            }
        }

        private IEnumerator CoWaitCheck()
        {
            // Polls once per frame until the dialog reports a result.
            while(m_dialog.DialogStatus == AuthDialog.Status.Processing)
            {
                yield return null;
            }
            if (m_dialog.DialogStatus == AuthDialog.Status.Break)
            {
                EntrySceneData.BreakEntry = EntrySceneData.BREAK_ENTEY.BAUTH;
            }
            else if (m_dialog.DialogStatus == AuthDialog.Status.Finish)
            {
                EntrySceneData.CardPass = m_dialog.CardPass;
            }
        }

        private IEnumerator CoGetUserData()
        {
            yield return XrpcDataManager.Instance.CoCheckIn();
            if (XrpcDataManager.Instance.ErrorType == XrpcMethodErrorType.None)
            {
                // With an expired session the load and the character check are skipped. Because
                // check-in reported no error, no break is set either.
                if (UJKPlaySession.Instance.expired == false)
                {
                    var _rankingData = SystemDataManager.Instance.OpenRanking;
                    // A missing open ranking sends an empty ranking ID, and the avoid list is null
                    // when no gacha config exists.
                    string rankingID = _rankingData?.ranking_id ?? "";
                    var _gachaData = SystemDataManager.Instance.GachaConfig;
                    var avoidList = _gachaData?.avoid_list;
                    yield return XrpcDataManager.Instance.LoadInEntry(rankingID, avoidList);
                    var userCustomize = XrpcDataManager.Instance.UserCustomize;
                    var charaCustomize = XrpcDataManager.Instance.CharaCustomize;
                    var enableChara = SystemDataManager.Instance.EnableCharacter;
                    bool isLock = charaCustomize.GetUnlock(userCustomize.SelectCharacterID);
                    // The selection falls back to the Deppa ID when GetUnlock returns false for it
                    // and the enabled list does not contain it. A null EnableCharacter counts as
                    // not containing it, so a selected ID with no unlock and no enable data is
                    // replaced.
                    if (!isLock && !(enableChara?.enable_chara_list.Contains(userCustomize.SelectCharacterID) ?? false))
                    {
                        userCustomize.SetSelectCharacterID(GameConstants.GetCharacterID(GameConstants.Character.Deppa));
                    }
                }
                // Http404 is tolerated here; any other error left by the check-in or the load
                // becomes E_LOAD.
                if (XrpcDataManager.Instance.ErrorType != XrpcMethodErrorType.None &&
                    XrpcDataManager.Instance.ErrorType != XrpcMethodErrorType.Http404)
                {
                    EntrySceneData.BreakEntry = EntrySceneData.BREAK_ENTEY.E_LOAD;
                }
            }
            else
            {
                EntrySceneData.BreakEntry = EntrySceneData.BREAK_ENTEY.E_LOAD;
            }
        }

        protected override IEnumerator CoOut()
        {
            // The dialog is destroyed before the base exit steps run.
            m_dialog.Destroy();

            yield return base.CoOut();
        }
    }
}
