/*
 * Owns every player unit and finds one by entry number or returns the client's own.
 * CoGameMainDataStoreSetup is an iterator, so none of its work runs until a caller steps it, for
 * example as a Unity coroutine. OnFixedUpdate is told whether it runs on the server.
 * ServerChangeTeamRole takes the concrete BattleTeamStore, matching
 * IBattleTeamStore.OnServerChangeTeamRole.
 */
using System.Collections;
using UnityEngine;
using ChaseGame;

public interface IBattlePlayerUnitRoot
{
    IBattlePlayerUnit[] BattlePlayerUnits { get; }
    IBattlePlayerUnit BattlePlayerUnit(int entryNumber);
    IBattlePlayerUnit ClientBattlePlayerUnit();
    IEnumerator CoGameMainDataStoreSetup(IGameMainDataStores iGMDS);
    void OnFixedUpdate(bool isServer);
    void CutScene(bool enabled);
    void SpringBoneFrees(bool enabled);
    void PlayerAlign(bool enabled);
    void MatchMakeResultShow(bool show);
    void CreateName(IBattlePlayerForUIDataStore battlePlayerForUIDataStore);
    void WarpToStartPoint();
    bool CheckWarpStartPoint();
    void WarpToMatchMakePosition(int entryNumber, Transform target);
    void SetClientTarget();
    void OnRoleChangeAnimation();
    void ServerChangeTeamRole(BattleTeamStore bts);
    void ServerChangeLobbyRole(int entryNumber, GameConstants.Role role);
    void Dispose();
}
