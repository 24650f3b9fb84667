/*
 * Holds two use cases for a synchronised player character. The first adapts an IBattlePlayerUnit
 * to IBattlePlayerUnitUseCase: it keeps its own input and audio and forwards every other property
 * and the update result to the wrapped unit. The second routes snapshot, input and physics
 * callbacks to the data access and attaches data-access handlers to the team and warp stores once
 * the stores are set up. When the local model loads, it passes the local player's unit and danger
 * status to the output; Dispose undoes these subscriptions and releases the data access.
 */
using System;
using UnityEngine;

public class NetworkingSyncPlayerCharacterBattlePlayerUnitUseCase : IBattlePlayerUnitUseCase
{
    public IChaseBattleInput ChaseBattleInput { get; set; }
    public IChasePlayerAudio Audio { get; set; }
    private IBattlePlayerUnit battlePlayerUnit;

    public NetworkingSyncPlayerCharacterBattlePlayerUnitUseCase(IBattlePlayerUnit unit)
    {
        battlePlayerUnit = unit;
    }
    /// <summary>
    /// Input comes from the ChaseBattleInput property set on this adapter and the body from the
    /// wrapped unit; input is null until that property is assigned.
    /// </summary>
    public void GetInput(out IChaseBattleInput input, out IChaseCharaBody body)
    {
        input = ChaseBattleInput;
        body = battlePlayerUnit.ChaseCharaBody;
    }
    public IChasePlayerAudio GetAudio()
    {
        return Audio;
    }
    public void ChangeAudio(IChasePlayerAudio iAudio)
    {
        Audio = iAudio;
    }

    public IPlayerSpeedRate SpeedRate
    {
        get { return battlePlayerUnit.SpeedRate; }
        set { battlePlayerUnit.SpeedRate = value; }
    }
    public IPlayerDash Dash
    {
        get { return battlePlayerUnit.Dash; }
        set { battlePlayerUnit.Dash = value; }
    }
    public IPlayerSkillUseCase PlayerSkill
    {
        get { return battlePlayerUnit.PlayerSkill; }
        set { battlePlayerUnit.PlayerSkill = value; }
    }
    public PlayerSkill006 PlayerSkill006
    {
        get { return battlePlayerUnit.PlayerSkill006; }
        set { battlePlayerUnit.PlayerSkill006 = value; }
    }
    public IPlayerAbilityUseCase PlayerAbility
    {
        get { return battlePlayerUnit.PlayerAbility; }
        set { battlePlayerUnit.PlayerAbility = value; }
    }
    public IPlayerItemUseCase PlayerItem
    {
        get { return battlePlayerUnit.PlayerItem; }
        set { battlePlayerUnit.PlayerItem = value; }
    }
    public IPlayerKeyPowerChargeUseCase KeyPowerCharge
    {
        get { return battlePlayerUnit.KeyPowerCharge; }
        set { battlePlayerUnit.KeyPowerCharge = value; }
    }
    /// <summary>
    /// Writes straight into the wrapped unit's Result object, so readers of the unit see the values
    /// without going through this adapter.
    /// </summary>
    public void SetUpdateResult(int stateNumber, int stateSequenceNumber, int emoteId, Vector3 velocity, Quaternion rotation, float run, float height, bool hide)
    {
        battlePlayerUnit.Result.SetUpdateResult(stateNumber, stateSequenceNumber, emoteId, velocity, rotation, run, height, hide);
    }

    public Action<int, int, int> SyncStateChange { get; set; }
}
public class NetworkingSyncPlayerCharacterUseCase : IInputNetworkingSyncPlayerCharacter, IDisposable
{
    private IOutputNetworkingSyncPlayerCharacter output;
    private IDataAccessNetworkingSyncPlayerCharacter dataAccess;
    /// <summary>
    /// Built from the stores passed to the constructor; later handlers read the current phase,
    /// server flag and player data through it.
    /// </summary>
    private NetworkingSyncPlayerCharacterEntity entity;
    private IGameMainDataStores gameMainDataStores;

    public NetworkingSyncPlayerCharacterUseCase(IOutputNetworkingSyncPlayerCharacter o, IDataAccessNetworkingSyncPlayerCharacter da, IGameMainDataStores iGMDS)
    {
        output = o;
        dataAccess = da;
        entity = new NetworkingSyncPlayerCharacterEntity(iGMDS);
        gameMainDataStores = iGMDS;

        dataAccess.OnLoadedMyCharaModel += onLoadedMyCharaModel;

        // Subscriptions to the team and warp stores wait for OnSetup, because those stores can be
        // null when the use case is built.
        gameMainDataStores.OnSetup += onGameMainDataStoreSetup;
    }
    public void Dispose()
    {
        gameMainDataStores.OnSetup -= onGameMainDataStoreSetup;

        // Each store is checked for null because OnSetup may never have run, and in that case
        // nothing was attached to it.
        if (gameMainDataStores.BattleTeamStore != null)
        {
            var btstore = gameMainDataStores.BattleTeamStore;
            btstore.OnServerChangeTeamRole -= dataAccess.ServerChangeTeamRole;
            btstore.OnServerChangeLobbyRole -= dataAccess.ServerChangeLobbyRole;
            btstore.OnServerChangeCustomize -= dataAccess.ServerChangeCustomize;
        }
        if (gameMainDataStores.WarpPointMlapiStore != null)
        {
            var wpstore = gameMainDataStores.WarpPointMlapiStore;
            wpstore.OnChangePlayerWarpState -= onChangePlayerWarpState;
        }
        dataAccess.OnLoadedMyCharaModel -= onLoadedMyCharaModel;


        // After this every field is null, so Dispose must be the last call.
        // SyncPlayerCharacterRoot detaches the event handlers that reference this object before
        // calling it.
        dataAccess.Dispose();

        output = null;
        dataAccess = null;
        entity = null;
        gameMainDataStores = null;
    }
    public void ActionStart(NetworkingEventHub eh)
    {
        dataAccess.ActionStart(eh, entity);
    }
    // サーバー側で行うワールドスナップショットの取得
    public void ServerCollectWorldSnapshot(NetworkingGameMasterWorldSnapshot ws)
    {
        dataAccess.ServerCollectWorldSnapshot(ws);
    }
    // サーバー側で行うクライアントから来たワールドスナップショットを取得
    public void ServerCollectedWorldSnapshot(NetworkingGameMasterWorldSnapshot ws)
    {
        dataAccess.ServerCollectedWorldSnapshot(ws);
    }
    // クライアント側でサーバーのワールドスナップショットの結果を反映する
    public void OnClientApplyWorldSnapshot(NetworkingGameMasterWorldSnapshot ws)
    {
        dataAccess.OnClientApplyWorldSnapshot(ws);
    }
    // プレイヤーの入力通知を受け取る
    public void OnPlayerInputFixedUpdate(int entryNumber, NetworkingPlayerInput input)
    {
        // Phase and server flag are read on each call rather than cached, so each input is handled
        // under the phase current for that fixed step.
        dataAccess.OnPlayerInputFixedUpdate(entryNumber, input, entity.gameMainDataStores.PhaseStore.Phase, entity.gameMainDataStores.IsServer);
    }
    // プレイヤーの物理更新を受け取る
    public void OnPlayerFixedUpdate(bool isServer)
    {
        dataAccess.OnPlayerFixedUpdate(isServer);
    }
    private void onGameMainDataStoreSetup()
    {
        var btstore = gameMainDataStores.BattleTeamStore;
        btstore.OnServerChangeTeamRole += dataAccess.ServerChangeTeamRole;
        btstore.OnServerChangeLobbyRole += dataAccess.ServerChangeLobbyRole;
        btstore.OnServerChangeCustomize += dataAccess.ServerChangeCustomize;

        var wpstore = gameMainDataStores.WarpPointMlapiStore;
        wpstore.OnChangePlayerWarpState += onChangePlayerWarpState;

    }
    private void onLoadedMyCharaModel()
    {
        // モデルのロードが終わり
        // 接続先を決定する
        var localtarget = entity.gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber;
        Debug.Log($"{this.GetType()} onLoadedMyCharaModel {localtarget}");
        var battlechara = entity.gameMainDataStores.BattlePlayerUnitRoot.ClientBattlePlayerUnit();
        var ki = entity.gameMainDataStores.RuleJudgements.ClientDanger;
        dataAccess.GetTarget(localtarget, out var target);
        // Passes the local entry number, the client's battle unit and its danger status; the
        // output gets these only once the local model has loaded.
        output.SetTarget(localtarget, battlechara, ki);
    }
    private void onChangePlayerWarpState(int entryNumber, IWarpPointPlayer.State state)
    {
        output.OnCameraLookForwardReset(entryNumber, state);
    }
}
