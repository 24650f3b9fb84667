/*
 * Coordinates a networked match between an output presenter, a data access layer and several
 * entities. ActionStart must run first. It starts the game master entity and the data access,
 * makes the phase store follow the sub-phase controller, hooks the data stores' setup and dispose
 * events, and loads the matchmaking scene. Server methods change teams, roles and match-make data.
 * Debug methods act only when CanServerDebug is true. In the async region, client input goes
 * through one shared command entity. World snapshots are collected on the server (entity, data
 * access callback, entity, presenter) and applied on the client (phase hash, entity, presenter).
 */
using System.Collections.Generic;
using System.Linq;
using ChaseGame;
using UnityEngine;

using SystemGameConfigBattleItemData = UJKNET.UjkXrpcModuleTypes.SystemGameConfigBattleItemData;
using GameConstants = ChaseGame.GameConstants;

public partial class NetworkingGameMasterUseCase : IInputNetworkingGameMaster
{
    private IOutputNetworkingGameMaster _presenter;
    private IDataAccessNetworkingGameMaster _dataAccess;
    private NetworkingGameMasterEntity _gmEntity;
    private NetworkingStatisticsEntity _netStatisticsEntity;
    /// <summary>
    /// Shared buffer for client commands. Serialize writes into it, Deserialize overwrites it, and
    /// the same instance is handed to callers.
    /// </summary>
    private NetworkingGameMasterClientCommandEntity clientCommandEntity;
    /// <summary>
    /// One snapshot object is reused for every server collection and client apply.
    /// ServerSetFirstRole and ServerSetSkipDemo write into it, so those values travel with the next
    /// snapshot.
    /// </summary>
    private NetworkingGameMasterWorldSnapshotEntity worldSnapshotEntity;

    /// <summary>
    /// Guards GameIsOver so its work runs at most once per instance.
    /// </summary>
    private bool _gameIsOvered;

    public NetworkingGameMasterUseCase(IOutputNetworkingGameMaster o, IDataAccessNetworkingGameMaster da)
    {
        _presenter = o;
        _dataAccess = da;
        _gmEntity = new NetworkingGameMasterEntity();
        clientCommandEntity = new NetworkingGameMasterClientCommandEntity();
        worldSnapshotEntity = new NetworkingGameMasterWorldSnapshotEntity();
        _netStatisticsEntity = new NetworkingStatisticsEntity();
    }

    public void ActionStart(IDataAccessNetworkingModules iNetDA, IGameMainDataStores gmDS)
    {
        _gmEntity.ActionStart(gmDS);
        _dataAccess.ActionStart(iNetDA, gmDS);
        // Every state entry in the sub-phase controller is forwarded to the phase store, which
        // keeps the store's phase in step with the controller.
        _dataAccess.GameSubPhaseController.OnStateEnter += gmDS.PhaseStore.OnStateEnter;
        _dataAccess.GameMainDataStores.OnSetup += onGameMainDataStoresSetup;
        _dataAccess.GameMainDataStores.OnDispose += onGameMainDataStoresDispose;
        // Runs after the event wiring so handlers are in place before the scene starts up.
        _dataAccess.LoadMatchMakePhaseScene();
    }

    /// <summary>
    /// マスターで情報量が多くデータストアに突っ込みたい奴を突っ込む
    /// </summary>
    /// <param name="sso"></param>
    /// <param name="battleItems"></param>
    public void SetStage(ISyncStageObjects sso, List<SystemGameConfigBattleItemData.Data> battleItems)
    {
        _dataAccess.GameMainDataStores.SetStage(sso, battleItems);
    }

    public void GameIsOver()
    {
        // Later calls are no-ops, so the end callbacks fire only once even if several end triggers
        // arrive.
        if (_gameIsOvered == false)
        {
            _gameIsOvered = true;

            UnityEngine.Debug.Log($"{this.GetType()} GameIsOver!!!");

            // The phase scene is unloaded before listeners are told the battle and the game master
            // have ended.
            _dataAccess.UnloadPhaseScene();

            // Null-conditional calls, so having no listener is allowed. "Battle over" is always
            // raised before "game master end".
            _presenter.OnBattleIsOver?.Invoke();
            _presenter.OnGameMasterEnd?.Invoke();
        }
    }

    public void Dispose()
    {
        _gmEntity.Dispose();
        // Any later call that goes through _gmEntity throws NullReferenceException.
        _gmEntity = null;
        if (_dataAccess.GameMainDataStores != null)
        {
            _dataAccess.GameMainDataStores.Dispose();
        }
        if (_netStatisticsEntity != null)
        {
            _netStatisticsEntity.Dispose();
            _netStatisticsEntity = null;
        }
    }

    public void ServerCreateComPlayer(int entryNumber)
    {
        _dataAccess.ServerCreateComPlayer(entryNumber);
    }

    /// <summary>
    /// サーバーだから仕掛けるべきプレイヤーの操作の有効無効
    /// 
    /// </summary>
    public void ChangeServerMode()
    {
        UnityEngine.Debug.Log($"{this.GetType()} ChangeServerMode");

        _gmEntity.ChangeServerMode();
        // If the data store is already set up and the controller's last phase differs from the
        // store's phase, the last phase is re-invoked so the store catches up under the new mode.
        if (_gmEntity.IsGameMainDataStoreSetup)
        {
            if (_dataAccess.GameSubPhaseController.LastPhase != _gmEntity.GameMainDataStore.PhaseStore.Phase)
            {
                _dataAccess.GameSubPhaseController.ReInvokeLastPhase();
            }
        }
    }

    public void ChangeSingleMode()
    {
        UnityEngine.Debug.Log($"{this.GetType()} ChangeSingleMode");

        _gmEntity.ChangeServerMode();
        if (_gmEntity.IsGameMainDataStoreSetup)
        {
            // The single-mode switch in data access is applied only once the game data store
            // exists.
            _dataAccess.ChangeSingleMode();

            if (_dataAccess.GameSubPhaseController.LastPhase != _gmEntity.GameMainDataStore.PhaseStore.Phase)
            {
                _dataAccess.GameSubPhaseController.ReInvokeLastPhase();
            }
        }
    }

    public void ServerSetTeam(int entryNumber, BattleTeamDefs.EntryTeam team)
    {
        _gmEntity.GameMainDataStore.BattleTeamStore.SetTeam(entryNumber, team);
    }

    public void ServerSetFirstRole(GameConstants.Role aRole, GameConstants.Role bRole)
    {
        // Index 0 holds the role given for A and index 1 the role given for B. The values reach
        // clients through the world snapshot.
        worldSnapshotEntity.WorldSnapshot.MatchMake.FirstRoles[0] = aRole;
        worldSnapshotEntity.WorldSnapshot.MatchMake.FirstRoles[1] = bRole;
    }

    public void ServerSetTeamRole(GameConstants.Role aRole, GameConstants.Role bRole)
    {
        UnityEngine.Debug.Log($"{this.GetType()} server change role {aRole} {bRole}");
        _gmEntity.GameMainDataStore.BattleTeamStore.ServerChangeRole(aRole, bRole);
        // サーバー側は直接変更
        UnityEngine.Debug.Log($"{this.GetType()} set second attack team");
        // If A's role is getter, team A becomes the second attack team; any other role makes it
        // team B.
        _gmEntity.GameMainDataStore.BattleTeamStore.ServerSetSecondAttackTeam(aRole == GameConstants.Role.getter ? BattleTeamDefs.EntryTeam.A : BattleTeamDefs.EntryTeam.B);
    }

    public void ServerSetSkipDemo(bool isSkipDemo)
    {
        // Stored in the snapshot for clients and also applied locally through data access.
        worldSnapshotEntity.WorldSnapshot.MatchMake.IsSkipDemo = isSkipDemo;

        _dataAccess.SetSkipDemo(isSkipDemo);
    }

    public void ServerSwapTeamRole()
    {
        UnityEngine.Debug.Log($"{this.GetType()} ServerSwapTeamRole");
        // Respawn state is reset before the roles swap, and players warp to start points after the
        // swap.
        _gmEntity.GameMainDataStore.RuleJudgements.Respawn.Reset();
        _gmEntity.GameMainDataStore.BattleTeamStore.ServerSwapRole();
        _gmEntity.GameMainDataStore.BattlePlayerUnitRoot.WarpToStartPoint();

        // チェックポイントのクリアは
        // 鬼人交替のタイミングは、チェックポイントクリアまでの時間をどっちのプレイヤーにも持たせているため
        // 鬼人交替の前につける必要があります
        // 鬼人交替した次のフレームに確認するためには
        // ここても処理しなければいけません
        _dataAccess.GameMainDataStores.CheckPointStore.ServerAllClearOrChecked(true);
    }

    public void ServerChangeLobbyRole(int entryNumber)
    {
        _gmEntity.GameMainDataStore.BattleTeamStore.ServerChangeLobbyRole(entryNumber);
    }

    public void ServerEntryPlayer(int entryNumber)
    {
        // Forwards the entry to whatever handlers are registered. With none, nothing happens.
        _dataAccess.GameMainDataStores.MatchingStore.OnEntryPlayer?.Invoke(entryNumber);
    }

    public void OnServerFixedUpdate()
    {
        _gmEntity.OnServerFixedUpdate();
    }

    public void OnServerDebugDownMe()
    {
        if (_dataAccess.CanServerDebug)
        {
            IGameMainDataStores gMDataStores = _gmEntity.GameMainDataStore;
            IBattleTeamStore bTStore = gMDataStores.BattleTeamStore;

            int myEN = bTStore.ClientPlayerEntryNumber;

            // Does nothing when there is no client entry, when the client is a getter, or when the
            // client is already down.
            if (myEN < 0)
                return;

            IBattleTeamMember myMemmber = bTStore.Members[myEN];

            if (myMemmber.Role == GameConstants.Role.getter)
                return;

            if (myMemmber.IsDown)
                return;

            IBattlePlayerUnit myBattlePlayerUnit = gMDataStores.BattlePlayerUnitRoot.BattlePlayerUnit(myEN);

            // The attacker is the first member, in entry order, whose role differs from the
            // client's. If there is none, First throws InvalidOperationException.
            int otherRoleEntryNumber = bTStore.Members.Select((m, i) => (m, i)).First(item => item.Item1.Role != myMemmber.Role).i;

            _gmEntity.DownPlayerByAttack(myBattlePlayerUnit, otherRoleEntryNumber);
        }
    }

    public void OnServerDebugDownOther()
    {
        if (_dataAccess.CanServerDebug)
        {
            IGameMainDataStores gMDataStores = _gmEntity.GameMainDataStore;
            IBattleTeamStore bTStore = gMDataStores.BattleTeamStore;

            int myEN = bTStore.ClientPlayerEntryNumber;

            int getterEntryNumber = int.MinValue;
            int chaserEntryNumber = int.MinValue;

            // Reads members from the last entry toward the first. It keeps the first getter found
            // and the first chaser that is not down, and stops once it has both. Example with 4
            // members: i = 0 reads member 3.
            for (int i = 0; i < bTStore.Members.Length; ++i)
            {
                if (i != myEN)
                {
                    IBattleTeamMember bTM = bTStore.Member(bTStore.Members.Length - 1 - i);
                    if (getterEntryNumber < 0)
                    {
                        if (bTM.Role == GameConstants.Role.getter)
                        {
                            getterEntryNumber = bTM.EntryNumber;
                        }
                    }
                    if (chaserEntryNumber < 0)
                    {
                        if (bTM.Role == GameConstants.Role.chaser)
                        {
                            if (bTM.IsDown == false)
                            {
                                chaserEntryNumber = bTM.EntryNumber;
                            }
                        }
                    }
                    if (0 <= getterEntryNumber && 0 <= chaserEntryNumber)
                        break;
                }
            }

            IBattlePlayerUnit chaserBattlePlayerUnit = gMDataStores.BattlePlayerUnitRoot.BattlePlayerUnit(chaserEntryNumber);

            _gmEntity.DownPlayerByAttack(chaserBattlePlayerUnit, getterEntryNumber);
        }
    }

    public void OnServerDebugAllDown(bool isIgnoreClientMe)
    {
        if (_dataAccess.CanServerDebug)
        {
            IGameMainDataStores gMDataStores = _gmEntity.GameMainDataStore;
            IBattleTeamStore bTStore = gMDataStores.BattleTeamStore;

            // The first getter in entry order is credited as the attacker for every down below. If
            // there is no getter, First throws.
            int getterEntryNumber = bTStore.Members.Select((m, i) => (m, i)).First(item => item.Item1.Role == GameConstants.Role.getter).i;
    
            for (int i = 0; i < bTStore.Members.Length; ++i)
            {
                IBattleTeamMember bTM = bTStore.Members[i];

                // Optionally spares the client's own entry. Getters and players already down are
                // always skipped.
                if (isIgnoreClientMe && bTStore.ClientPlayerEntryNumber == i)
                {
                    continue;
                }

                if (bTM.Role == GameConstants.Role.getter)
                {
                    continue;
                }

                if (bTM.IsDown)
                {
                    continue;
                }

                IBattlePlayerUnit chaserBattlePlayerUnit = gMDataStores.BattlePlayerUnitRoot.BattlePlayerUnit(i);

                _gmEntity.DownPlayerByAttack(chaserBattlePlayerUnit, getterEntryNumber);
            }
        }
    }

    /// <summary>
    /// 残り値無限にする
    /// </summary>
    /// <param name="enabled">有効無効</param>
    public void OnServerDebugInfinitTimeLeft(bool enabled)
    {
        if (_dataAccess.CanServerDebug)
        {
            _gmEntity.GameMainDataStore.BattleTimerStore.ServerDebugInfinit(enabled);
        }
    }

    public void OnServerDebugSkillGaugeSpeedUp()
    {
        if (_dataAccess.CanServerDebug)
        {
            _gmEntity.GameMainDataStore.SkillDataStore.ServerDebugSkillGaugeSpeedUp();
        }
    }

    public void OnServerDebugSkillGaugeFullCharge()
    {
        if (_dataAccess.CanServerDebug)
        {
            _gmEntity.GameMainDataStore.SkillDataStore.ServerDebugSkillGaugeFullCharge();
        }
    }

    public void OnServerDebugScore(int sA, int sB)
    {
        if (_dataAccess.CanServerDebug)    // サーバーだけ
        {
            _gmEntity.GameMainDataStore.MasterKeyStore.ServerDebugScore(sA, sB);
        }
    }

    public void OnServerDebugCheckPointOneLeft()
    {
        if (_dataAccess.CanServerDebug)
        {
            _gmEntity.GameMainDataStore.CheckPointStore.ServerDebugCheckPointOneLeft();
        }
    }

    public void OnServerDebugClearCheckPoint()
    {
        if (_dataAccess.CanServerDebug)
        {
            _gmEntity.GameMainDataStore.CheckPointStore.ServerAllCheckClear();
        }
    }

    public void OnServerDebugSadakoCurseMe()
    {
        if (_dataAccess.CanServerDebug)
        {
            _gmEntity.GameMainDataStore.SkillDataStore.SkillEnki.DebugCurseMeMode();
        }
    }

    public void OnServerDebugBattleIsOver()
    {
        if (_dataAccess.CanServerDebug)
        {
            _gmEntity.GameMainDataStore.BattleTimerStore.ServerDebugSetTimeLeft(11);
        }
    }

    public void OnServerDebugEscapeToRoleChange()
    {
        if (_dataAccess.CanServerDebug)
        {
            IGameMainDataStores gMDataStores = _gmEntity.GameMainDataStore;
        }
    }

    public void RenewTeamFriends()
    {
        // Team friends are renewed before team ranking is set up.
        _gmEntity.GameMainDataStore.BattleTeamStore.RenewTeamFriends();

        _gmEntity.GameMainDataStore.RespawnPositionStore.SetupTeamRanking();
    }

    //
    //
    // ここからはClientもServerも呼ばれる氷
    // NetworkingGameMasterEntityでNetworkingModuleのサーバーとの通信が無い部分
    // そのため、Clientの制御はClientのフレームに依存している
    // Serverの制御はServerのフレームに依存している
    //
    //    
    public void OnCommonFixedUpdate()
    {
        // Runs on both client and server, each on its own frame, with no server traffic involved.
        _gmEntity.OnCommonFixedUpdate();
    }

    public void ClientConnected(ulong netId, int entryNumber)
    {
        UnityEngine.Debug.Log($"{this.GetType()} Client Connected {entryNumber}");

        // Negative entry numbers (no seat) are ignored.
        if (0 <= entryNumber)
        {
            _gmEntity.GameMainDataStore.BattleTeamStore.Members[entryNumber].IsPlayer = true;
        }
    }

    public void ClientDisconnected(ulong netId, int entryNumber)
    {
        UnityEngine.Debug.Log($"{this.GetType()} Client Disconnected {entryNumber}");

        if (0 <= entryNumber)
        {
            // A disconnected seat is handed to the CPU and its member is no longer marked as a
            // player.
            _gmEntity.GameMainDataStore.BattlePlayerUnitRoot.BattlePlayerUnit(entryNumber).IsCpu = true;
            _gmEntity.GameMainDataStore.BattleTeamStore.Members[entryNumber].IsPlayer = false;
        }
    }

    /// <summary>
    ///
    /// フュージョンの導入時にEX命名する遷移ごとの処理追加用メソッド
    ///
    /// </summary>
    /// <param name="fromP"></param>
    /// <param name="toP"></param>
    private void onChangePhase(GameMainPhaseDefine.Phase fromP, GameMainPhaseDefine.Phase toP)
    {
        // Runs the work for entering specific phases, switching on the destination phase only.
        // Phases not listed do nothing here.
        UnityEngine.Debug.Log($"{this.GetType()} {fromP} => {toP}");

        switch (toP)
        {
            case GameMainPhaseDefine.Phase.ExMatchingInit:
                _dataAccess.GameMainDataStores.ItemDataStore.ResetItem();
                break;
            case GameMainPhaseDefine.Phase.ExMatching:
                _dataAccess.GameMainDataStores.ItemDataStore.ResetItem();
                break;
            case GameMainPhaseDefine.Phase.ExEntry:
                _dataAccess.GameSubPhaseController.SetParameter(GameSubPhaseController.Parameters.enterEntryDemo);
                break;
            case GameMainPhaseDefine.Phase.ExEntryEntry:
                _dataAccess.LoadEntryDemoEnterPhaseScene();
                // Sets the game start item list with argument 4, then resets the items and the
                // master key score.
                _dataAccess.GameMainDataStores.ItemDataStore.SetGameStartItemList(4);
                _dataAccess.GameMainDataStores.ItemDataStore.ResetItem();
                _dataAccess.GameMainDataStores.MasterKeyStore.Reset();
                break;
            case GameMainPhaseDefine.Phase.DemoArrest:
                // Clears checkpoints, then syncs the turned stage objects and the result info to
                // the current role change count, without incrementing it, and clears the latency
                // statistics.
                _dataAccess.GameMainDataStores.CheckPointStore.ServerAllClearOrChecked(true);
                _dataAccess.GameMainDataStores.SyncStageObjects.TurnedGameObjectRoot.ChangeTurn(_gmEntity.RoleChangeCount);
                _dataAccess.GameMainDataStores.ResultInfoStore.RoleChangeCount = _gmEntity.RoleChangeCount;
                _netStatisticsEntity.ClearLatency();
                break;
            case GameMainPhaseDefine.Phase.RoleChange:
                // バトルが始まる予感
                _gmEntity.RoleChangeCount++;
                RenewRespawnPoint(); // 鬼交代毎にうレイヤーのランクを計算し直しスポーン地点を更新

                _dataAccess.GameMainDataStores.SyncStageObjects.TurnedGameObjectRoot.ChangeTurn(_gmEntity.RoleChangeCount);
                _dataAccess.GameMainDataStores.ResultInfoStore.RoleChangeCount = _gmEntity.RoleChangeCount;
                break;
            case GameMainPhaseDefine.Phase.ExEntryEntryEntry:
                _dataAccess.GameMainDataStores.ItemDataStore.ResetItemBox();
                break;
            case GameMainPhaseDefine.Phase.ExBattleResult:
                _dataAccess.GameMainDataStores.ItemDataStore.ResetItem();
                break;
        }
    }

    // リスポーン地点
    private void RenewRespawnPoint()
    {
        // For each result entry, builds a tuple of (position in list, getters killed, danger
        // point, downs). Entries that do not implement IResultPlayerNetInfo make the cast throw
        // InvalidCastException.
        var sortListArray = _dataAccess.GameMainDataStores.ResultInfoStore.GetPlayerResultList().
                Select((info, index) => (index, ((IResultPlayerNetInfo)info).KillGetterCount, info.DangerPoint, ((IResultPlayerNetInfo)info).DownCount)).ToList();
        // Ranks players with the current role change count, then recomputes the respawn positions
        // from that ranking.
        _dataAccess.GameMainDataStores.RespawnPositionStore.RenewPlayRank(sortListArray, _gmEntity.RoleChangeCount);
        _dataAccess.GameMainDataStores.RespawnPositionStore.RenewRespawnPos();
    }

    public void SetPlayerCustomize(int entryNumber, IMatchingPlayerDataStore.IMatchingPlayerData playerData)
    {
        _gmEntity.GameMainDataStore.MatchingStore.Players[entryNumber].SetPlayerData(playerData);
        _gmEntity.GameMainDataStore.SkillDataStore.SetSkill(entryNumber, playerData.USkillId, playerData.USkillLevel, playerData.CSkillId, playerData.CSkillLevel);
        _gmEntity.GameMainDataStore.AbilityDataStore.SetAbility(entryNumber, playerData.UAbilityId, playerData.CAbility1Id, playerData.CAbility2Id, playerData.UAbilityLevel, playerData.CAbility1Level, playerData.CAbility2Level);
        // Eight chat slots per player, so both chat id arrays need at least 8 entries or indexing
        // throws.
        for (int i = 0; i < 8; i++)
        {
            _gmEntity.GameMainDataStore.ChatStore.SetChatId(entryNumber, i, playerData.ChaserChatIds[i], playerData.GetterChatIds[i]);
        }

        // Refreshes the static client entry number on every customize call.
        ChatVoice.ClientEntryNumber = _gmEntity.GameMainDataStore.BattleTeamStore.ClientPlayerEntryNumber;

        // Called after matching, skill, ability and chat data are set for this entry.
        _gmEntity.GameMainDataStore.BattleTeamStore.ServerChangeCustomize(entryNumber);
    }

    public void MatchMakeFix(int matchId, string stageId, int humanCount, GameConstants.Role aRole, GameConstants.Role bRole)
    {
        _gmEntity.GameMainDataStore.MatchingStore.MatchMakeFix(matchId, stageId, humanCount, aRole, bRole);
    }

    public void PlayerAlign(bool enabled)
    {
        _gmEntity.GameMainDataStore.BattlePlayerUnitRoot.PlayerAlign(enabled);
    }

    // ここから先は 統計処理・デバッグ用の機能
    public void WorldSnapshotPacketView(EntityRecvedSnapshot snapshot)
    {
        // Accumulates latency and received size per snapshot. Nothing reaches the presenter until
        // FixNetworkingStatistics.
        _netStatisticsEntity.AddLatency(snapshot.LatencyTickTime);
        _netStatisticsEntity.AddRecvLength(snapshot.RecvLength);
    }

    public void FixNetworkingStatistics()
    {
        // Fix runs before Trafic and Latency are read, so the presenter gets the fixed values.
        _netStatisticsEntity.Fix();
        _presenter.Trafic = _netStatisticsEntity.Trafic;
        _presenter.Latency = _netStatisticsEntity.Latency;
    }

    public void ClientPlayerEntryNumber(int en)
    {
        _gmEntity.GameMainDataStore.BattleTeamStore.ClientPlayerEntryNumber = en;
    }

    public void ClientApplySkipDemo(bool isSkipDemo)
    {
        _dataAccess.SetSkipDemo(isSkipDemo);
    }

    //
    // 以下非同期通信用
    //
    // ネットワークモジュールにあるクラスで、非同期通信している
    // ここからデータを取り出してマスターレポジトリにぶち込み
    //
#region 非同期通信用
    public void SerializeClientCommand(IInputNetworkingModules useCase, NetworkingPlayerInput npInput)
    {
        // Gets the next outgoing command buffer. A null buffer means none is available, so the
        // input is dropped for this call.
        useCase.GetClientCommandNextData(out ClientUserCommandData ccData);
        if (ccData == null)
            return;

        // Copies the current input masks and lever axes into the shared entity, then writes the
        // entity into the buffer.
        clientCommandEntity.ButtonMask = npInput.ButtonMask();
        clientCommandEntity.PressButtonMask = npInput.PressButtonMask();
        clientCommandEntity.ChatMask = npInput.ChatMask();
        clientCommandEntity.LeverH = npInput.H;
        clientCommandEntity.LeverV = npInput.V;
        clientCommandEntity.ClientCommandBufferWrite(ccData);
    }

    public void DeserializeClientCommand(ClientUserCommandData ccData, out NetworkingGameMasterClientCommandEntity ccEntity)
    {
        // Overwrites the shared entity. The caller receives that same instance, so the next
        // Deserialize changes what it holds.
        clientCommandEntity.ClientCommandBufferRead(ccData);
        ccEntity = clientCommandEntity;
    }

    public void ClientCommandEntityToNetworkingInput(ref NetworkingPlayerInput npInput)
    {
        // Rebuilds the input from the last deserialized command: the masks are unmasked back into
        // buttons, presses and chat, and the lever axes are copied.
        npInput.ButtonUnMask(clientCommandEntity.ButtonMask);
        npInput.PressButtonUnMask(clientCommandEntity.PressButtonMask);
        npInput.ChatUnMask(clientCommandEntity.ChatMask);
        npInput.H = clientCommandEntity.LeverH;
        npInput.V = clientCommandEntity.LeverV;
    }

    /// <summary>
    /// サーバーが全体情報の入ったデータを渡してきて、それをすくい取る
    /// </summary>
    /// <param name="nmUseCase"></param>
    public void SerializeWorldSnapshot(IInputNetworkingModules nmUseCase)
    {
        // Same pattern as the client command: with no buffer available, nothing is written.
        nmUseCase.GetWorldSnapshotNextData(out WorldSnapshotData wsData);
        if (wsData == null)
            return;
        worldSnapshotEntity.WorldSnapshotBufferWrite(wsData);
    }

    /// <summary>
    /// サーバーからのゲカム全体情報が来たので反映させる
    /// </summary>
    /// <param name="wsData"></param>
    public void DeserializeWorldSnapshot(WorldSnapshotData wsData)
    {
        // Reads the buffer into the shared snapshot. The phase hash goes to the controller before
        // the entity and the presenter apply the rest.
        worldSnapshotEntity.WorldSnapshotBufferRead(wsData);
        NetworkingGameMasterWorldSnapshot wsx = worldSnapshotEntity.WorldSnapshot;

        _dataAccess.GameSubPhaseController.PhaseHash(wsx.PhaseHash);

        _gmEntity.OnClientApplyWorldSnapshot(wsx);
        _presenter.ClientApplyWorldSnapshot(wsx);
    }

    /// <summary>
    /// Conversion当時CallInterface版
    /// </summary>
    public void ServerCollectWorldSnapshot()
    {
        // Order matters here. The entity fills the shared snapshot, the optional data access
        // callback adds to it, the entity runs its post-collect step, and only then does the
        // presenter see the finished data.
        NetworkingGameMasterWorldSnapshot dataBufferWS = worldSnapshotEntity.WorldSnapshot;
        _gmEntity.ServerCollectWorldSnapshot(dataBufferWS);
        _dataAccess.ServerCollectWorldSnapshot?.Invoke(dataBufferWS);
        _gmEntity.ServerCollectedWorldSnapshot(dataBufferWS);
        _presenter.ServerCollectedWorldSnapshot(dataBufferWS);
    }
#endregion
}
