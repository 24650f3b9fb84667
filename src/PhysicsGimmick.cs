/*
 * Plays cabinet gimmick patterns and shutter sounds for the local client player, driven by game
 * state. Start waits until the game master's data stores exist and then listens for their setup.
 * On setup it subscribes to phase changes, downs and danger. On dispose it removes those
 * subscriptions and clears its data access reference. Each handler picks a pattern: preparation,
 * role change, danger, down or normal. The normal pattern depends on the client's current role and
 * on whether less than 60 remains on the battle timer. The phase and normal handlers do nothing
 * when there is no client player, which shows as a negative entry number.
 */
using System.Collections;
using UnityEngine;
using ChaseGame.System;
using ChaseGame.Utility;
using Win10 = LogWin10.LogRequester;

public class PhysicsGimmick : MonoBehaviour
{
    [SerializeField] NetworkingEventHub EventHub;
    IDataAccessNetworkingGameMaster gmDataAccess;

    void Awake() {
        gmDataAccess = EventHub.GameMasterDataAccessEventHub;
    }
    IEnumerator Start() {
        // Checks once per frame until the stores object is assigned, because subscribing to
        // OnSetup before then would dereference null.
        yield return new WaitWhile(() => { return gmDataAccess.GameMainDataStores == null; });
        gmDataAccess.GameMainDataStores.OnSetup += onGameMainDataStoreSetup;
    }

    void onGameMainDataStoreSetup() {
        Debug.Log($"{GetType()} onEnabled");
        gmDataAccess.GameMainDataStores.PhaseStore.OnChange += onChangePhase;
        gmDataAccess.GameMainDataStores.BattleTeamStore.OnDown += onDown;
        gmDataAccess.GameMainDataStores.RuleJudgements.ClientDanger.OnClientDanger += onDanger;
        // Registering for OnDispose inside setup pairs every setup subscription with its removal.
        gmDataAccess.GameMainDataStores.OnDispose += onGameMainDataStoreDispose;
    }
    void onGameMainDataStoreDispose() {
        gmDataAccess.GameMainDataStores.PhaseStore.OnChange -= onChangePhase;
        gmDataAccess.GameMainDataStores.BattleTeamStore.OnDown -= onDown;
        gmDataAccess.GameMainDataStores.RuleJudgements.ClientDanger.OnClientDanger -= onDanger;
        gmDataAccess.GameMainDataStores.OnDispose -= onGameMainDataStoreDispose;
        gmDataAccess = null;
    }

    void onChangePhase(GameMainPhaseDefine.Phase fromP, GameMainPhaseDefine.Phase toP) {
        Debug.Log($"{GetType()} onChagePhase:{fromP}->{toP}");
        var clientEntryNumber = gmDataAccess.GameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber;
        // A negative entry number means there is no local client player, so no pattern is played.
        if (clientEntryNumber < 0) return;
        var member = gmDataAccess.GameMainDataStores.BattleTeamStore.Member(clientEntryNumber);
        switch (toP) {
        case GameMainPhaseDefine.Phase.WaitForReturn: GimmickManager.Instance.PlayGimmick(GimmickPattern.LR_PrepareRideH); break;
        case GameMainPhaseDefine.Phase.OniReady: GimmickManager.Instance.PlayGimmick(GimmickPattern.LR_PrepareRideO); break;
        // LayOff starts the delayed role-change shutter. RunningOni plays nothing. RunningHum and
        // RunningAow show the normal pattern together with its shutter sound.
        case GameMainPhaseDefine.Phase.LayOff: StartCoroutine(coRoleChangeEnter(clientEntryNumber, member)); break;
        case GameMainPhaseDefine.Phase.RunningOni: break;
        case GameMainPhaseDefine.Phase.RunningHum:
        case GameMainPhaseDefine.Phase.RunningAow:
            onNormal(true);
            break;
        }
    }
    void onDown(int killerEntryNumber, int targetEntryNumber, int downCountLeft) {
        // Reacts only when the downed player is the local client. The callback passed to
        // PlayGimmick switches back to the normal pattern.
        if (gmDataAccess.GameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber == targetEntryNumber)
        { GimmickManager.Instance.PlayGimmick(GimmickPattern.LR_RideDown, () => { onNormal(); }); }
    }
    void onFevering(bool enabled) {
        // Turning fever on plays the fever pattern; turning it off returns to the normal pattern,
        // without sound.
        if (enabled) { GimmickManager.Instance.PlayGimmick(GimmickPattern.LR_FeverA); }
        else { onNormal(); }
    }
    void onDanger(bool isDanger) {
        // While in danger, the danger pattern plays; when danger ends, the normal pattern is
        // restored.
        if (isDanger) { GimmickManager.Instance.PlayGimmick(GimmickPattern.LR_RideDanger); }
        else { onNormal(); }
    }
    IEnumerator coRoleChangeEnter(int clientEntryNumber, IBattleTeamMember member) {
        yield return new WaitForSeconds(3.5f);
        // After a 3.5 second delay, the shutter is chosen by the member's next role, not the
        // current one. The first shutter sound plays at once; the second plays from the callback
        // passed to PlayGimmick.
        if (member.NextRole == ChaseGame.GameConstants.Role.Oni)
        {
            GimmickManager.Instance.PlayGimmick(GimmickPattern.LR_ReadyO1, () => { UJKAudio.PlaySfx("SFX_BTL_O_SHUTTER2"); });
            UJKAudio.PlaySfx("SFX_BTL_O_SHUTTER1");
        }
        else
        {
            GimmickManager.Instance.PlayGimmick(GimmickPattern.LR_ReadyH1, () => { UJKAudio.PlaySfx("SFX_BTL_H_SHUTTER2"); });
            UJKAudio.PlaySfx("SFX_BTL_H_SHUTTER1");
        }
    }
    void onNormal(bool withSound = false) {
        var clientEntryNumber = gmDataAccess.GameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber;
        if (clientEntryNumber < 0) return;
        var member = gmDataAccess.GameMainDataStores.BattleTeamStore.Member(clientEntryNumber);
        // With less than 60 left on the timer, the fever variants are used. For example, TimeLeft
        // 45 with role Oni gives LR_FeverAO, and TimeLeft 90 with any other role gives LR_RideH.
        // The shutter sound plays only when withSound is true, which only the running-phase path
        // passes.
        if (gmDataAccess.GameMainDataStores.BattleTimerStore.TimeLeft < 60) {
            if (member.Role == ChaseGame.GameConstants.Role.Oni) {
                GimmickManager.Instance.PlayGimmick(GimmickPattern.LR_FeverAO);
                if (withSound) { UJKAudio.PlaySfx("SFX_BTL_O_SHUTTER3"); }
            }
            else {
                GimmickManager.Instance.PlayGimmick(GimmickPattern.LR_FeverAH);
                if (withSound) { UJKAudio.PlaySfx("SFX_BTL_H_SHUTTER3"); }
            }
        }
        else {
            if (member.Role == ChaseGame.GameConstants.Role.Oni) {
                GimmickManager.Instance.PlayGimmick(GimmickPattern.LR_RideO);
                if (withSound) { UJKAudio.PlaySfx("SFX_BTL_O_SHUTTER3"); }
            } else {
                GimmickManager.Instance.PlayGimmick(GimmickPattern.LR_RideH);
                if (withSound) { UJKAudio.PlaySfx("SFX_BTL_H_SHUTTER3"); }
            }
        }
    }
}
