/*
 * Declares the networking game master's use case. It covers setup through ActionStart and
 * SetStage, and server-side team, role and skip-demo control. It also has fixed-update hooks for
 * the server and for both sides, client connect and disconnect, player customize and match-make
 * results, and serialization of client commands and world snapshots. A group of server debug calls
 * force outcomes such as downs, scores, remaining time and check points.
 */
using System;
using System.Collections.Generic;
using GameConstants = ChaseGame.GameConstants;

public interface IInputNetworkingGameMaster : IDisposable
{
    void ActionStart(IDataAccessNetworkingModules iNetDA, IGameMainDataStores gmDS);
    /// <summary>
    /// The battle item list may be left out, in which case it defaults to null.
    /// </summary>
    void SetStage(ISyncStageObjects sso, List<UJKNET.UjkXrpcModuleTypes.SystemGameConfigBattleItemData.Data> battleItems = null);
    void GameIsOver();
    void ServerCreateComPlayer(int entryNumber);
    void ChangeServerMode();
    void ChangeSingleMode();
    void ServerSetTeam(int entryNumber, BattleTeamDefs.EntryTeam team);
    /// <summary>
    /// First role and team role each take one role for side a and one for side b.
    /// </summary>
    void ServerSetFirstRole(GameConstants.Role aRole, GameConstants.Role bRole);
    void ServerSetTeamRole(GameConstants.Role aRole, GameConstants.Role bRole);
    void ServerSetSkipDemo(bool isSkipDemo);
    void ServerSwapTeamRole();
    void ServerChangeLobbyRole(int entryNumber);
    void ServerEntryPlayer(int entryNumber);
    void OnServerFixedUpdate();
    void OnServerDebugDownMe();
    void OnServerDebugDownOther();
    void OnServerDebugAllDown(bool isIgnoreClientMe);
    void OnServerDebugInfinitTimeLeft(bool enabled);
    void OnServerDebugSkillGaugeSpeedUp();
    void OnServerDebugSkillGaugeFullCharge();
    void OnServerDebugScore(int sA, int sB);
    void OnServerDebugCheckPointOneLeft();
    void OnServerDebugClearCheckPoint();
    void OnServerDebugSadakoCurseMe();
    void OnServerDebugBattleIsOver();
    void OnServerDebugEscapeToRoleChange();
    void OnCommonFixedUpdate();
    void ClientConnected(ulong netId, int entryNumber);
    void ClientDisconnected(ulong netId, int entryNumber);
    void RenewTeamFriends();
    void SetPlayerCustomize(int entryNumber, IMatchingPlayerDataStore.IMatchingPlayerData playerData);
    /// <summary>
    /// Carries the match id, the stage id, the human count and both roles in one call.
    /// </summary>
    void MatchMakeFix(int matchId, string stageId, int humanCount, GameConstants.Role aRole, GameConstants.Role bRole);
    void PlayerAlign(bool enabled);
    void WorldSnapshotPacketView(EntityRecvedSnapshot snapshot);
    void FixNetworkingStatistics();
    void ClientPlayerEntryNumber(int en);
    void ClientApplySkipDemo(bool isSkipDemo);
    void SerializeClientCommand(IInputNetworkingModules useCase, NetworkingPlayerInput npInput);
    /// <summary>
    /// Deserialization returns its entity through an out parameter, and the next method fills the
    /// player input by ref.
    /// </summary>
    void DeserializeClientCommand(ClientUserCommandData ccData, out NetworkingGameMasterClientCommandEntity ccEntity);
    void ClientCommandEntityToNetworkingInput(ref NetworkingPlayerInput npInput);
    void ServerCollectWorldSnapshot();
    void SerializeWorldSnapshot(IInputNetworkingModules useCase);
    void DeserializeWorldSnapshot(WorldSnapshotData wsData);
}
