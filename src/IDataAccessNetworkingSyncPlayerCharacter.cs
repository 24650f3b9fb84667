/*
 * Declares disposable access to the synced player characters. It covers per-entry input and fixed
 * updates, CPU input, team and lobby role changes, customize changes, and world snapshots that the
 * server collects and clients apply. ActionStart receives the event hub and the entity. Three
 * settable callbacks report setup and model loading.
 */
using System;
using UnityEngine;

public interface IDataAccessNetworkingSyncPlayerCharacter : IDisposable
{
    IBattlePlayerUnitRoot BattlePlayerUnitRoot { get; }

    void ActionStart(NetworkingEventHub eh, NetworkingSyncPlayerCharacterEntity entity);
    /// <summary>
    /// The target is returned through an out parameter.
    /// </summary>
    void GetTarget(int entryNumber, out GameObject target);
    void OnPlayerInputFixedUpdate(int entryNumber, NetworkingPlayerInput input, GameMainPhaseDefine.Phase phase, bool isServer);
    void OnPlayerFixedUpdate(bool isServer);
    void OnCutScene(bool enabled);
    void SpringBoneFrees(bool enabled);
    void SetCpuInput(int entryNumber, IChaseBattleNetInput cpuInput);
    /// <summary>
    /// Two server snapshot calls: one to collect into the snapshot and one after collection.
    /// </summary>
    void ServerCollectWorldSnapshot(NetworkingGameMasterWorldSnapshot ws);
    void ServerCollectedWorldSnapshot(NetworkingGameMasterWorldSnapshot ws);
    void ServerChangeTeamRole(BattleTeamStore bts);
    void ServerChangeLobbyRole(int entryNumber, ChaseGame.GameConstants.Role role);
    void ServerChangeCustomize(int entryNumber);
    void OnClientApplyWorldSnapshot(NetworkingGameMasterWorldSnapshot ws);

    Action OnSetUpped { get; set; }
    Action<int> OnLoadedCharaModelStatus { get; set; }
    Action OnLoadedMyCharaModel { get; set; }

    void DebugEveryoneGetTogether();
}
