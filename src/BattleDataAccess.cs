/*
 * Runs a battle's cutscenes, switches players between CPU and human input, and keeps every peer at
 * the same game phase over the network. It caches the networking event hub, the shared game-main
 * data stores and the scene objects when SetEventHub runs, so that call comes before the others,
 * and LoadedUI must precede any cutscene since it finds the cutscene manager. Each cutscene runs
 * as a coroutine that an awaitable task waits on through a TaskCompletionSource. For phase sync,
 * peers send a command byte and a phase byte; the server counts them per entry number in
 * countNetSync and, once every connected client has reported, broadcasts the phase, which clients
 * count in serverLastNetSync. Both tables reset when NetSync finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using ChaseGame;
using ChaseGame.Layout;
using GameMasterDataAccessing;
using GameMasterDataAccessing.Store.Battle;
using GameMasterDataAccessing.Store.Escape;
using MLAPI.Serialization.Pooled;
using UJKNET.UjkXrpcModuleTypes;
using OBLAZAResourceManager;
using GameMasterDataAccessing.Store.Result;
using GameMasterDataAccessing.Store.RuleJudgements;
using GameMasterDataAccessing.Store.Sakasama;
using GameMasterDataAccessing.Store.Battle.Audio;
using GameMasterDataAccessing.Store.Battle.Wipe;
using UnityEngine.Playables;
using UniRx;
using System.Text;
using GameMasterDataAccessing.Store.Stage;

public class BattleDataAccess : MonoBehaviour, IDataAccessBattle, IDisposable
{
    /// <summary>
    /// Found in LoadedUI; every cutscene method plays through it, and Dispose terminates and clears
    /// it.
    /// </summary>
    private CutSceneMng cutSceneMng;
    private NetworkingModulesControlEvent networkingModulesControlEvent; //!< ネットワーク通信モジュールのイベントハブ
    private IDataAccessNetworkingModules networkingModulesDataAccess;    //!< ネットワーク通信モジュールのデータアクセス
    private IOutputNetworkingModules networkingModulesOutput;
    private NetworkingEventHub eventHub;

    /// <summary>
    /// Start shows it with no result; OnChangePlayResult refreshes it with the local player's
    /// result.
    /// </summary>
    [SerializeField] private BattleStatusView battleStatusView;

    /// <summary>
    /// Server side: per phase, how many sync messages each entry number (0 to 5) has sent. Keys
    /// exist only for netSyncPhases, and onServerRecvStream disconnects a sender that names any
    /// other phase.
    /// </summary>
    private Dictionary<GameMainPhaseDefine.Phase, Dictionary<int, int>> countNetSync = new Dictionary<GameMainPhaseDefine.Phase, Dictionary<int, int>>();
    /// <summary>
    /// Client side: per phase, how many "proceed" broadcasts have arrived from the server;
    /// waitNetSyncLast ends once the phase's count is above zero.
    /// </summary>
    private Dictionary<GameMainPhaseDefine.Phase, int> serverLastNetSync = new Dictionary<GameMainPhaseDefine.Phase, int>();
    /// <summary>
    /// The phases OnEnable builds counter entries for; NetSync and its waits index both tables by
    /// the phase directly, so a sync phase must come from this list.
    /// </summary>
    private GameMainPhaseDefine.Phase[] netSyncPhases = new GameMainPhaseDefine.Phase[] { GameMainPhaseDefine.Phase.WairMemberMatching, GameMainPhaseDefine.Phase.WairCalibrateOni, GameMainPhaseDefine.Phase.WairCalibrateHito, GameMainPhaseDefine.Phase.WairDemoState, GameMainPhaseDefine.Phase.EntryDemoExit, GameMainPhaseDefine.Phase.BattleRoleChangeEnter, GameMainPhaseDefine.Phase.BattleRoleChanging, GameMainPhaseDefine.Phase.BattleRoleChangeExit };

    /// <summary>
    /// NetSync sets this together with waitPhaseEnd, and onPhaseChange raises the flag when the
    /// phase store reaches this phase.
    /// </summary>
    private GameMainPhaseDefine.Phase waitPhase;
    private bool waitPhaseEnd = false;
    public IGameMainDataStores GameMainDataStores { get; private set; } //!< ゲームメイン共通データストレージ
    private IDataAccessNetworkingSyncPlayerCharacter DataAccessNetworkingSyncPlayerCharacter { get; set; }

    /// <summary>
    /// Receives every server-stream command other than the sync one, with the reader placed just
    /// after the command byte; the handler has to read that command's whole payload, or
    /// onServerRecvStream will read the next payload byte as a command.
    /// </summary>
    public Action<int, NetworkingModulesControlEvent.netCommand, PooledNetworkReader> OnServerRecvCmdStream { get; set; }

    private GameSubPhaseController GameSubPhaseController { get; set; }
    /// <summary>
    /// Maps a cutscene actor slot to a battle entry number for PlayerEvent. Each cutscene coroutine
    /// replaces it through an out parameter before playing.
    /// </summary>
    int[] demoCharaIndex = new int[6];

    public GameMainPhaseDefine.Phase LastPhase
    {
        get { return GameMainDataStores.PhaseStore.Phase; }
    }

    //------------------------------------------------------------
    //!< このクラスの使用が終了する場合に呼ばれる
    public void Dispose()
    {
        Debug.Log($"{GetType()} Dispose()");

        if (cutSceneMng != null)
        {
            cutSceneMng.Terminate();
            cutSceneMng = null;
        }

        // The CPU manager is reached through the data stores, so it has to be finalized before
        // GameMainDataStores is cleared below.
        GameMainDataStores.SyncStageObjects.CpuManager.FinalizeMng();

        if (GameMainDataStores != null)
        {
            GameMainDataStores.ResultInfoStore.OnUpdateResultInfo -= OnChangePlayResult;
            GameMainDataStores = null;
        }

        if (eventHub != null)
        {
            eventHub = null;
        }

        if (networkingModulesOutput != null)
        {
            // Removes the same two handlers SetEventHub added, so the networking presenter stops
            // calling into this instance.
            networkingModulesOutput.OnClientRecvStream -= onReceiveNetSyncLast;
            networkingModulesOutput.RemoveServerRecvStream(onServerRecvStream);
            networkingModulesOutput = null;
        }

        DataAccessNetworkingSyncPlayerCharacter = null;
    }

    //------------------------------------------------------------
    private void Start()
    {
        BattleStatusViewSupport.Apply(battleStatusView, null);
    }

    //------------------------------------------------------------
    public void SetEventHub(NetworkingEventHub eh)
    {
        eventHub = eh;

        GameMainDataStores = eventHub.GameMasterDataAccessEventHub.GameMainDataStores;
        GameMainDataStores.ResultInfoStore.OnUpdateResultInfo += OnChangePlayResult;

        networkingModulesControlEvent = eventHub.NetworkingModulesControlEventHub;
        networkingModulesDataAccess = eventHub.NetworkingModulesDataAccess;
        networkingModulesOutput = eventHub.NetworkingModulesPresenterEventHub;
        networkingModulesOutput.AddServerRecvStream(onServerRecvStream);
        networkingModulesOutput.OnClientRecvStream += onReceiveNetSyncLast;

        NetworkingSyncPlayerCharacterDataAccess playerCharacterDataAccess = FindObjectOfType<NetworkingSyncPlayerCharacterDataAccess>();
        DataAccessNetworkingSyncPlayerCharacter = playerCharacterDataAccess;
        GameSubPhaseController = FindObjectOfType<GameSubPhaseController>();
    }

    //------------------------------------------------------------
    public void LoadedUI()
    {
        // The store comes from the same hub SetEventHub used, so this must run after it.
        IBattlePlayerForUIDataStore battlePlayerForUIDataStore = eventHub.GameMasterDataAccessEventHub.GameMainDataStores.BattlePlayerForUIDataStore;
        // プレイヤーキャラ生成（※リソース待機しかしない）
        DataAccessNetworkingSyncPlayerCharacter.BattlePlayerUnitRoot.CreateName(battlePlayerForUIDataStore);
        cutSceneMng = FindObjectOfType<CutSceneMng>();

        var bpuRoot = DataAccessNetworkingSyncPlayerCharacter.BattlePlayerUnitRoot;
        // Cutscene events name an actor slot; demoCharaIndex turns it into an entry number. For
        // example, after the end cutscene sets it to {2, 1, 3}, an event for slot 0 drives entry
        // 2's player.
        cutSceneMng.PlayerEvent += (_idx, _flag, _eventName) =>
        {
            var actorIndex = demoCharaIndex[_idx];
            Debug.Log($"{GetType()} PlayerEvent {_idx}=>{actorIndex} {_flag} {_eventName}");
            bpuRoot.BattlePlayerUnit(actorIndex).Player.DemoAction(_flag, _eventName);
        };

        cutSceneMng.Init();
    }

    //------------------------------------------------------------
    public void StartCpu()
    {
        // Binds every CPU-flagged unit to its CPU agent. The PC and EC matching modes pass
        // evenElection as true to the manager's Initialize.
        Debug.Log($"{GetType()} enter StartCpu");
        
        ICpuManager cpuMng = GameMainDataStores.SyncStageObjects.CpuManager;
        IBattlePlayerUnitRoot bpur = GameMainDataStores.BattlePlayerUnitRoot;
        MatchingConfig.MatchingMode mode = MatchingConfig.GetMatchingMode();
        bool evenElection =
            mode is MatchingConfig.MatchingMode.PC || mode is MatchingConfig.MatchingMode.EC;

        cpuMng.Initialize(GameMainDataStores, bpur, evenElection);
        Debug.Log($"{GetType()} CpuManager inited bpuUnits:{bpur.BattlePlayerUnits.Length} cpuAgents:{cpuMng.CpuAgents.Length}");

        IDataAccessNetworkingSyncPlayerCharacter nspcda = eventHub.NetworkingSyncPlayerCharacterDataAccess;

        // Agents are matched to units by position, so agent i drives unit i; human units are left
        // unchanged.
        for (int i = 0, iMax = bpur.BattlePlayerUnits.Length; i < iMax; ++i)
        {
            IBattlePlayerUnit bpu = bpur.BattlePlayerUnits[i];
            ICpuNavMeshAgent agt = cpuMng.CpuAgents[i];
            Debug.Log($"{GetType()} CpuManager cpuInput [{bpu}]:{bpu.IsCpu} [{agt}] {System.Threading.Thread.CurrentThread.ManagedThreadId}");
            
            if (bpu.IsCpu)
            {
                agt.CpuAgentBrain.IsEnable = true;
                nspcda.SetCpuInput(i, agt.CpuInput);
            }
        }

        Debug.Log($"{GetType()} leave StartCpu");
    }

    /// <summary>
    /// Gives one entry's control to its CPU agent by binding the agent's input and then enabling
    /// its brain.
    /// </summary>
    public void ChangeCpu(int entryNumber)
    {
        var cpuAgent = GameMainDataStores.SyncStageObjects.CpuManager.CpuAgents[entryNumber];
        var nspcda = eventHub.NetworkingSyncPlayerCharacterDataAccess;
        nspcda.SetCpuInput(entryNumber, cpuAgent.CpuInput);
        cpuAgent.CpuAgentBrain.IsEnable = true;
    }

    /// <summary>
    /// A null CPU input hands the entry back to player input.
    /// </summary>
    public void ChangePlayer(int entryNumber)
    {
        var nspcda = eventHub.NetworkingSyncPlayerCharacterDataAccess;
        nspcda.SetCpuInput(entryNumber, null);
    }

    /// <summary>
    /// Picks the local player's models for a one-actor cutscene. A negative client entry number, as
    /// when there is no local player, falls back to entry 0; the callback is empty because nothing
    /// needs doing while the models are gathered.
    /// </summary>
    private void getClientCutSceneModel(out GameObject modelGO, out GameObject modelGO2, out Transform rbTransform, out GameObject petModel, out int[] playerIndex)
    {
        int clientPlayer = GameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber;

        if (clientPlayer < 0)
            clientPlayer = 0;

        getCutSceneModel(clientPlayer, out modelGO, out modelGO2, out rbTransform, out petModel, (_en, _charaModel, _model, _model2, _rbTrans, _pet) => { });

        playerIndex = new int[] { clientPlayer };
    }

    /// <summary>
    /// Fills up to three actor slots with the friendly team's models for the end cutscene, the goal
    /// scorer first, and calls resultCallback once per slot while that model's renderer is switched
    /// on.
    /// </summary>
    private void getGameEndWinCutSceneModel(out GameObject[] modelGO, out int[] playerIndex, Action<int, GameObject> resultCallback)
    {
        int entryNumberGoal = GameMainDataStores.EscapeButtonStore.ServerGetFirstEscapeEntryNumber();
        modelGO = new GameObject[3];
        playerIndex = new int[3];

        //ゴールしたプレイヤーが先頭に来るようソート
        IBattlePlayerForUI[] narabikae = GameMainDataStores.BattlePlayerForUIDataStore.Friends.OrderBy(_item => _item.EntryNumber == entryNumberGoal ? 0 : 1).ToArray();

        for (int idx = 0; idx < narabikae.Length; idx++)
        {
            GameObject modelGO2;
            Transform rbTransform;
            GameObject petModel;

            // getCutSceneModel calls this callback before it returns, so idx still holds the
            // current slot when it is captured.
            getCutSceneModel(narabikae[idx].EntryNumber, out modelGO[idx], out modelGO2, out rbTransform, out petModel, (_en, _charaModel, _model, _model2, _rbTransform, _pet) =>
            {
                // Compares the model against the human model to choose which renderer set to
                // switch on. The renderer is visible only while resultCallback runs and is hidden
                // again afterwards.
                if (_model == _charaModel.HitoModel)
                {
                    _charaModel.SetHitoRendererEnabled(true);
                    CallbackUtil.InvokeSafety(resultCallback, idx, _model);
                    _charaModel.SetHitoRendererEnabled(false);
                }
                else
                {
                    _charaModel.SetOniRendererEnabled(true);
                    CallbackUtil.InvokeSafety(resultCallback, idx, _model);
                    _charaModel.SetOniRendererEnabled(false);
                }
            });

            playerIndex[idx] = narabikae[idx].EntryNumber;
        }
    }

    /// <summary>
    /// Gathers an entry's active and inactive models, its rigidbody transform and its active pet.
    /// It then calls resultCallback with them at once, before the out values reach the caller.
    /// </summary>
    private void getCutSceneModel(int entryNumber, out GameObject modelGO, out GameObject modelGO2, out Transform rbTransform, out GameObject activePetModel, Action<int, CharacterModels, GameObject, GameObject, Transform, GameObject> resultCallback)
    {
        IBattlePlayerUnit bpUnit = DataAccessNetworkingSyncPlayerCharacter.BattlePlayerUnitRoot.BattlePlayerUnit(entryNumber);
        Debug.Log($"{GetType()} client {bpUnit.Player.ActiveModel.gameObject.name}:{bpUnit.Player.ActiveModel.transform.position}");
        modelGO = bpUnit.Player.ActiveModel;
        modelGO2 = bpUnit.Player.DeactiveModel;
        rbTransform = bpUnit.Rigidbody.transform;
        activePetModel = bpUnit.Player.ActivePetModel;
        CallbackUtil.InvokeSafety(resultCallback, entryNumber, bpUnit.Player.CharacterModels, modelGO, modelGO2, rbTransform, activePetModel);
    }

    /// <summary>
    /// Picks the first escaper for the goal cutscene and calls resultCallback with that player's
    /// model visible. The renderer set follows the player's current role: human or the other role.
    /// </summary>
    private void getGoalCutSceneModel(out GameObject modelGO, out int[] playerIndex, Action<GameObject, int[]> resultCallback)
    {
        int entryNumberGoal = GameMainDataStores.EscapeButtonStore.ServerGetFirstEscapeEntryNumber();
        // A battle settled on time has no escaper: the client's player is shown, as the start cutscene does.
        if (entryNumberGoal < 0)
            entryNumberGoal = Math.Max(0, GameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber);
        IBattlePlayerUnit bpUnit = DataAccessNetworkingSyncPlayerCharacter.BattlePlayerUnitRoot.BattlePlayerUnit(entryNumberGoal);
        Debug.Log($"{GetType()} client {bpUnit.Player.ActiveModel.gameObject.name}:{bpUnit.Player.ActiveModel.transform.position}");
        modelGO = bpUnit.Player.ActiveModel;
        playerIndex = new int[] { entryNumberGoal };
        if (bpUnit.Player.CurrentRole == GameConstants.Role.Hito)
        {
            bpUnit.Player.CharacterModels.SetHitoRendererEnabled(true);
            CallbackUtil.InvokeSafety(resultCallback, modelGO, playerIndex);
            bpUnit.Player.CharacterModels.SetHitoRendererEnabled(false);
        }
        else
        {
            bpUnit.Player.CharacterModels.SetOniRendererEnabled(true);
            CallbackUtil.InvokeSafety(resultCallback, modelGO, playerIndex);
            bpUnit.Player.CharacterModels.SetOniRendererEnabled(false);
        }
    }

    /// <summary>
    /// Awaits the coroutine below; the task completes when the coroutine sets the completion source
    /// at its end.
    /// </summary>
    public async Task BattleStartDemo(Action onHalftime)
    {
        Debug.Log($"{GetType()} enter BattleStartDemo");
        TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

        StartCoroutine(coBattleStartDemo(onHalftime, tcs));

        await tcs.Task;

        Debug.Log($"{GetType()} leave BattleStartDemo");
    }

    private IEnumerator coBattleStartDemo(Action onHalftime, TaskCompletionSource<bool> tcs)
    {
        // demoCharaIndex becomes {client entry}, so actor slot 0 events go to the local player.
        getClientCutSceneModel(out var modelGO, out var modelGO2, out var rbT, out var petModel, out demoCharaIndex);
        cutSceneMng.ChangeModel(modelGO, petModel, 0);
        // One frame passes after the model swap before the units are asked to start.
        yield return null;

        foreach (var units in DataAccessNetworkingSyncPlayerCharacter.BattlePlayerUnitRoot.BattlePlayerUnits)
        {
            units.Player.RequestStart();
        }

        // DontReturn is true, so characters stay in cutscene mode into the second part; IsSkipDemo
        // makes playCutScene stop this part early. rbT, the local player's rigidbody transform,
        // anchors the cutscene.
        yield return playCutScene("GameStart", eventHub.GameMasterDataAccessEventHub.IsSkipDemo, rbT, true);

        // Runs between the two parts of the start demo.
        onHalftime?.Invoke();
        int clientPlayer = GameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber;
        if (clientPlayer < 0)
            clientPlayer = 0;

        var member = GameMainDataStores.BattleTeamStore.Member(clientPlayer);

        // The second part's label depends on the local player's character id and team role, with
        // the same fallback to entry 0.
        string start2ndLabel = CutSceneMng.GetStart2ndLabel(DataAccessNetworkingSyncPlayerCharacter.BattlePlayerUnitRoot.BattlePlayerUnit(clientPlayer).CharaId, member.Role);

        // DontReturn is false here, so this part returns characters from cutscene mode once it
        // ends.
        yield return playCutScene(start2ndLabel, eventHub.GameMasterDataAccessEventHub.IsSkipDemo, rbT, false);

        tcs.TrySetResult(true);
    }

    /// <summary>
    /// ゲーム開始用ポイントに移動する
    /// </summary>
    public void WarpToStartPoint()
    {
        DataAccessNetworkingSyncPlayerCharacter.BattlePlayerUnitRoot.WarpToStartPoint();
    }

    /// <summary>
    /// Awaits the end-of-game coroutine, which finishes after the closing wipe.
    /// </summary>
    public async Task OnGameEnd(GameConstants.WINTYPE wt, GameConstants.SETTLETYPE st, IOutputBattle battleOutput)
    {
        Debug.Log($"{GetType()} enter OnGameEnd");
        TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

        StartCoroutine(coOnGameEnd(wt, st, battleOutput, tcs));

        await tcs.Task;
        Debug.Log($"{GetType()} leave OnGameEnd");
    }

    //------------------------------------------------------------
    private IEnumerator coOnGameEnd(GameConstants.WINTYPE wt, GameConstants.SETTLETYPE st, IOutputBattle battleOutput, TaskCompletionSource<bool> tcs)
    {
        // Set inside setModelWin's callback, which runs before setModelWin returns, so
        // OnGoalCutScene receives the goal player's character id.
        int winnerID = 0;

        Action setModelWin = () =>
        {
            getGoalCutSceneModel(out var modelGO, out demoCharaIndex, (_model, _index) =>
            {
                cutSceneMng.ChangeModel(_model, null, 0);
                winnerID = GameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnit(_index[0]).CharaId;
            });
        };

        Action setModelEnd = () =>
        {
            getGameEndWinCutSceneModel(out var modelGO, out demoCharaIndex, (i_index, _model) =>
            {
                // In Sakasama mode, slots at or past the joined-player count keep their current
                // model: with JoinPlayer 2, only slots 0 and 1 are swapped.
                if ((GameMainDataStores.SakasamaDataStore.IsSakasamaMode) && (i_index >= GameMainDataStores.SakasamaDataStore.JoinPlayer))
                {
                    return;
                }

                cutSceneMng.ChangeModel(_model, null, i_index);
            });
        };

        // A human or oni win plays the goal cutscene and then the win or lose one. A draw skips
        // the goal cutscene. Any other value plays nothing but still waits one frame and wipes.
        switch (wt)
        {
            case GameConstants.WINTYPE.HITO:
                battleOutput.OnBattleWin();
                setModelWin();
                battleOutput.OnGoalCutScene(wt, winnerID);
                yield return playCutScene("GameEndGoal", false, null, true);
                battleOutput.OnGameEnd(wt, st);
                setModelEnd();
                yield return playCutScene("GameEndWin", false, null, true);
                break;
            case GameConstants.WINTYPE.ONI:
                battleOutput.OnBattleLose();
                setModelWin();
                battleOutput.OnGoalCutScene(wt, winnerID);
                yield return playCutScene("GameEndGoal", false, null, true);
                battleOutput.OnGameEnd(wt, st);
                setModelEnd();
                yield return playCutScene("GameEndLose", false, null, true);
                break;
            case GameConstants.WINTYPE.DRAW:
                battleOutput.OnBattleDraw();
                battleOutput.OnGameEnd(wt, st);
                setModelEnd();
                yield return playCutScene("GameEndDraw", false, null, true);
                break;
            default:
                yield return null;
                break;
        }

        Debug.Log($"{GetType()} OnGameEnd WipeIn");
        // The sub screen fades to black, the main screen gets the None wipe, and both must finish
        // before the task completes.
        SingletonBehaviour<WipeManager>.Instance.WipeIn(WipeType.FadeBlack, WipeManager.ScreenFlag.SubScreen, false);
        SingletonBehaviour<WipeManager>.Instance.WipeIn(WipeType.None, WipeManager.ScreenFlag.MainScreen, false);
        yield return SingletonBehaviour<WipeManager>.Instance.CoWaitForWipeEnd(WipeManager.ScreenFlag.AllScreen);

        tcs.TrySetResult(true);
    }

    //------------------------------------------------------------
    public async Task CutSceneRoleChange()
    {
        Debug.Log($"{GetType()} CutSceneRoleChange enter");
        TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

        StartCoroutine(coCutSceneRoleChange(tcs));

        await tcs.Task;
        Debug.Log($"{GetType()} CutSceneRoleChange exit");
    }

    /// <summary>
    /// Puts the local player's active model in slot 0 and the inactive one in slot 1, then plays
    /// the role-change cutscene chosen by character id and role; entry 0 stands in when there is no
    /// local player.
    /// </summary>
    private IEnumerator coCutSceneRoleChange(TaskCompletionSource<bool> tcs)
    {
        getClientCutSceneModel(out var modelGO, out var modelGO2, out var rbT, out var petModel, out demoCharaIndex);
        cutSceneMng.ChangeModel(modelGO, petModel, 0);
        cutSceneMng.ChangeModel(modelGO2, null, 1);
        yield return null;

        int id = GameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber;
        var role = id >= 0 ? GameMainDataStores.BattleTeamStore.Member(id).Role : GameMainDataStores.BattleTeamStore.Member(0).Role;

        if (id < 0)
            id = 0;

        var member = GameMainDataStores.BattleTeamStore.Member(id);

        string roleChangeLabel = CutSceneMng.GetRoleChangeLabel(DataAccessNetworkingSyncPlayerCharacter.BattlePlayerUnitRoot.BattlePlayerUnit(id).CharaId, member.Role);

        // Default DontReturn is false, so characters leave cutscene mode after this one.
        yield return playCutScene(roleChangeLabel, false, rbT);

        tcs.TrySetResult(true);
    }

    /// <summary>
    /// Plays a timeline by label, with trans as an optional anchor, and yields until it ends or is
    /// skipped. Callers chain these, so when DontReturn is true the characters stay in cutscene
    /// mode for the next one.
    /// </summary>
    private IEnumerator playCutScene(string playName, bool isSkip = false, Transform trans = null, bool DontReturn = false)
    {
        IDataAccessNetworkingSyncPlayerCharacter nspcda = eventHub.NetworkingSyncPlayerCharacterDataAccess;

        nspcda.OnCutScene(true);

        PlayableDirector pd = null;
        if (trans == null)
            pd = cutSceneMng.Play(playName);
        else
            pd = cutSceneMng.Play(playName, trans);

        yield return null;

        if (isSkip)
        {
            yield return new WaitForSeconds(1.0f); // Play開始してないときに呼んでも反応がないため安全マージンとして
            pd.Stop();
        }
        else
        {
            // Ends when the manager stops or less than float.Epsilon of the timeline's duration
            // remains.
            yield return new WaitWhile(() => cutSceneMng.IsPlaying() && float.Epsilon < (pd.duration - pd.time));
        }

        if (!DontReturn)
        {
            yield return null; //PlayableからAnimatorにリセットされるまで1frame待機する。
            // Spring bones stay freed for one more frame after cutscene mode ends and are then
            // restored.
            nspcda.SpringBoneFrees(true);
            nspcda.OnCutScene(false);

            yield return null; //PlayableからAnimatorにリセットされるまで1frame待機する。
            nspcda.SpringBoneFrees(false);
        }
    }

    //------------------------------------------------------------
    private void onPhaseChange(GameMainPhaseDefine.Phase phase1, GameMainPhaseDefine.Phase phase2)
    {
        bool bef = waitPhaseEnd;
        if (phase2 == waitPhase)
        {
            waitPhaseEnd = true;
        }

        Debug.Log($"{GetType()} onPhaseChange phase:{phase1} => {phase2} waitPhaseEnd:{bef} => {waitPhaseEnd}");
    }

    //------------------------------------------------------------
    public async Task NetSync(GameMainPhaseDefine.Phase syncPhase)
    {
        Debug.Log($"{GetType()} NetSync syncPhase:{syncPhase} {NetSyncCntString(syncPhase)}");
        waitPhase = syncPhase;
        waitPhaseEnd = false;
        GameMainDataStores.PhaseStore.OnChange += onPhaseChange;

        if (networkingModulesDataAccess.IsHost)
        {
            sendNetSync(syncPhase);
        }
        else if (networkingModulesDataAccess.IsClient)
        {
            sendNetSync(syncPhase);
        }
        else if (networkingModulesDataAccess.IsServer == false && networkingModulesDataAccess.IsSingle)
        {
            sendNetSync(syncPhase); // 無駄に受信処理するのもアレかとはおもう
        }


        if (networkingModulesDataAccess.IsHost || networkingModulesDataAccess.IsServer)
        {
            Debug.Log($"{GetType()} NetSync waitNetSyncCount enter syncPhase:{syncPhase} {NetSyncCntString(syncPhase)}");
            //全員分のデータが受信されたか判定
            await ASyncExceptionCatch.Await(waitNetSyncCount(syncPhase));
            // Sent only after the count wait returns, which may follow a timeout that disconnected
            // silent clients.
            Debug.Log($"{GetType()} NetSync waitNetSyncCount leave syncPhase:{syncPhase} {NetSyncCntString(syncPhase)}");

            //他クライアントに進行して良いイベント送る
            sendNetSyncLast(syncPhase);
        }

        if (networkingModulesDataAccess.IsHost || networkingModulesDataAccess.IsClient)
        {
            Debug.Log($"{GetType()} NetSync waitNetSyncLast enter syncPhase:{syncPhase} {NetSyncCntString(syncPhase)}");
            await ASyncExceptionCatch.Await(waitNetSyncLast(syncPhase));
            Debug.Log($"{GetType()} NetSync waitNetSyncLast leave syncPhase:{syncPhase} {NetSyncCntString(syncPhase)}");
        }

        if (networkingModulesDataAccess.IsHost)
        {
            //ゲスト側は進行して良いイベント受け取ったら、送信応答しておわり。終わった感をだすため少し待つ
            await Task.Delay(66);
        }

        GameMainDataStores.PhaseStore.OnChange -= onPhaseChange;

        Debug.Log($"{GetType()} NetSync finisih syncPhase:{syncPhase} {NetSyncCntString(syncPhase)}");
        // Reset after each round so the next NetSync of the same phase starts from zero; a late
        // message for this phase counts toward the next round.
        ClearNetSyncCnt(syncPhase);
    }

    public void NextPhase(GameSubPhaseController.Parameters param)
    {
        if (networkingModulesDataAccess.IsHost || networkingModulesDataAccess.IsServer || networkingModulesDataAccess.IsSingle)
        {
            GameSubPhaseController.SetParameter(param);
        }
    }

    //------------------------------------------------------------
    private void sendNetSync(GameMainPhaseDefine.Phase phase)
    {
        // Clientデータ送信用シリアライズ
        using (PooledNetworkBuffer stream = PooledNetworkBuffer.Get())
        {
            using (PooledNetworkWriter writer = PooledNetworkWriter.Get(stream))
            {
                // Layout: command byte, then phase byte. The phase is cast to a byte, so phase
                // values above 255 would not survive the trip.
                writer.WriteByte((byte)NetworkingModulesControlEvent.netCommand.modulesClientSendNetSync);
                writer.WriteByte((byte)phase);
            }

            Debug.Log($"{GetType()} sendNetSync:{phase}");
            networkingModulesControlEvent.ClientSendStream?.Invoke(stream);
        }
    }

    private void sendNetSyncLast(GameMainPhaseDefine.Phase phase)
    {
        // Serverデータ送信用シリアライズ
        using (PooledNetworkBuffer stream = PooledNetworkBuffer.Get())
        {
            using (PooledNetworkWriter writer = PooledNetworkWriter.Get(stream))
            {
                // The broadcast carries only phase bytes; the command goes as a separate argument
                // and onReceiveNetSyncLast filters on it.
                writer.WriteByte((byte)phase);
            }

            networkingModulesControlEvent.ServerSendAllClientsStream?.Invoke(NetworkingModulesControlEvent.ServerSendStreamCommand.modulesclientSendNetSyncLast, stream);
        }
    }

    /// <summary>
    /// Reads every phase byte in the stream and adds one for each, so a stream listing a phase
    /// twice counts it twice.
    /// </summary>
    public void onReceiveNetSyncLast(NetworkingModulesControlEvent.ServerSendStreamCommand command, Stream stream)
    {
        if (command != NetworkingModulesControlEvent.ServerSendStreamCommand.modulesclientSendNetSyncLast) return;
        Debug.Log($"{GetType()} command {command} {stream.Position} {stream.Length}");

        using (PooledNetworkReader reader = PooledNetworkReader.Get(stream))
        {
            while (stream.Position < stream.Length)
            {
                GameMainPhaseDefine.Phase phase = (GameMainPhaseDefine.Phase)reader.ReadByte();
                serverLastNetSync[phase]++;
                Debug.Log($"{GetType()} {phase}+1");
            }
        }
    }

    /// <summary>
    /// A stream may hold several commands back to back and is read until its end. Sync commands
    /// update countNetSync; all other commands go to OnServerRecvCmdStream.
    /// </summary>
    private void onServerRecvStream(int entryNumber, Stream stream)
    {
        Debug.Log($"{GetType()} onServerRecvStream fromEN:{entryNumber} {stream.Position}/{stream.Length}");

        using (PooledNetworkReader reader = PooledNetworkReader.Get(stream))
        {
            while (stream.Position < stream.Length)
            {
                Debug.Log($"{GetType()} stream.Pos:{stream.Position}/{stream.Length}");
                var command = (NetworkingModulesControlEvent.netCommand)reader.ReadByte();
                if (command == NetworkingModulesControlEvent.netCommand.modulesClientSendNetSync)
                {
                    GameMainPhaseDefine.Phase phase = (GameMainPhaseDefine.Phase)reader.ReadByte();

                    Debug.Log($"{GetType()} recv en:{entryNumber} phase:{phase}");

                    if (countNetSync.ContainsKey(phase) == false)
                    {
                        Debug.LogError($"{GetType()} onServerRecvStream not contains key phase:{phase}");
                        // An unknown phase disconnects the sender, but parsing of the rest of the
                        // stream continues.
                        networkingModulesDataAccess.DisconnectClient(entryNumber);
                        continue;
                    }

                    Dictionary<int, int> dic = countNetSync[phase];

                    // An entry number outside 0 to 5 is only logged.
                    if (dic.ContainsKey(entryNumber) == false)
                    {
                        Debug.LogError($"{GetType()} onServerRecvStream not contains key entryNumber:{entryNumber}");
                        continue;
                    }

                    dic[entryNumber] += 1;

                    Debug.Log($"{GetType()} phase count:{NetSyncCntString(phase)}");
                }
                else
                {
                    CallbackUtil.InvokeSafety(OnServerRecvCmdStream, entryNumber, command, reader);
                }
            }
        }

        // The log lists each phase's six entry counts as digits, writing 0 for any missing entry.
        string msg = $"{GetType()} recv stream : ";
        foreach (var p in countNetSync)
        {
            msg += $"[{p.Key} : ";
            
            for (int i = 0; i < 6; ++i)
            {
                if (p.Value.ContainsKey(i))
                    msg += $"{p.Value[i]}";
                else
                    msg += "0";
            }

            msg += "]";
        }

        Debug.Log(msg);
    }

    /// <summary>
    /// Polls every 33 ms until at least ConnectCount connected entries have a nonzero count. With
    /// ConnectCount 3 and only entries 0 and 2 reported, 2 &lt; 3 keeps it waiting. A single-play
    /// session returns at once.
    /// </summary>
    private async Task waitNetSyncCount(GameMainPhaseDefine.Phase syncPhase)
    {
        Debug.Log($"{GetType()} waitNetSyncCount:{syncPhase}");

        Debug.Log($"{GetType()} wait NetSyncCount[{networkingModulesDataAccess.ConnectCount}]");

        var timestamp = DateTime.UtcNow;
        var callStop = false;
        int timeout = 0;
        SystemVerificationData verif = SystemDataManager.Instance.Verification;

        // The timeout is in seconds; zero or no verification data means waiting without limit.
        if (verif != null && verif.battleSyncTimeoutHost > 0)
        {
            timeout = verif.battleSyncTimeoutHost;
        }

        var receivedPreviousCount = -1;
        while (true)
        {
            int receivedCount = 0;
            if (networkingModulesDataAccess.IsSingle) break;

            Dictionary<int, int> dic = countNetSync[syncPhase];

            for (int en = 0; en < 6; en++)
            {
                if (networkingModulesDataAccess.IsConnectClient(en))
                {
                    if (0 < (dic[en]))
                    {
                        receivedCount++;
                    }
                }
            }

            if (receivedPreviousCount != receivedCount)
            {
                Debug.Log($"{GetType()} wait NetSyncCount [{receivedCount}/{networkingModulesDataAccess.ConnectCount}]");
                receivedPreviousCount = receivedCount;
            }

            //受信データカウントがセッション確立したクライアント分以上であれば終了
            if (networkingModulesDataAccess.ConnectCount <= receivedCount)
            {
                break;
            }

            var dt = DateTime.UtcNow - timestamp;
            // The timeout acts once, because callStop is then set: it disconnects every connected
            // entry that has sent nothing, then keeps polling until the count check passes.
            if (0 < timeout && callStop == false && timeout < dt.TotalSeconds)
            {
                StringBuilder sb = new StringBuilder();
                for (int en = 0; en < 6; ++en)
                {
                    sb.AppendLine($"en:{en} entry:{networkingModulesDataAccess.IsEntry(en)} connect:{networkingModulesDataAccess.IsConnectClient(en)} count:{dic[en]}");

                    if (networkingModulesDataAccess.IsConnectClient(en))
                    {
                        if (dic[en] == 0)
                        {
                            networkingModulesDataAccess.DisconnectClient(en);
                        }
                    }
                }

                Debug.LogError($"{GetType()} waitNetSyncCount({syncPhase}) タイムアウト {timeout} \n{sb.ToString()}");
                callStop = true;
            }

            await Task.Delay(33);
        }

        Debug.Log($"{GetType()} waitNetSyncCount finish");
    }

    /// <summary>
    /// Polls every 33 ms until the server's go-ahead for this phase is counted, or at once in
    /// single play.
    /// </summary>
    private async Task waitNetSyncLast(GameMainPhaseDefine.Phase syncPhase)
    {

        Debug.Log($"{GetType()} waitNetSyncLast:{syncPhase}");

        var timestamp = DateTime.UtcNow;
        var callStop = false;
        int timeout = 0;
        SystemVerificationData verif = SystemDataManager.Instance.Verification;

        if (verif != null && verif.battleSyncTimeoutClient > 0)
        {
            timeout = verif.battleSyncTimeoutClient;
        }

        while (true)
        {
            //シングル動作 または Serverからメッセージを受信したら終了
            if (networkingModulesDataAccess.IsSingle || 0 < serverLastNetSync[syncPhase])
                break;

            var dt = DateTime.UtcNow - timestamp;
            if (0 < timeout && callStop == false && timeout < dt.TotalSeconds)
            {
                string msgName = networkingModulesDataAccess.IsClient ? "client" : "host";

                Debug.LogError($"{GetType()} waitNetSyncLast({syncPhase}) タイムアウト {msgName} {timeout}");
                // On timeout the host stops waiting, while a client disconnects from the server
                // once and keeps polling.
                if (networkingModulesDataAccess.IsHost)
                {
                    break; // hostは反応なくても戻る
                }
                else if (networkingModulesDataAccess.IsClient)
                {
                    networkingModulesDataAccess.DisconnectFromServer();
                }
                callStop = true;
            }

            await Task.Delay(33);
        }

        Debug.Log($"{GetType()} waitNetSyncLast finish");
    }

    //------------------------------------------------------------
    private void OnEnable()
    {
        for (int i = 0; i < netSyncPhases.Length; i++)
        {
            GameMainPhaseDefine.Phase phase = netSyncPhases[i];
            Dictionary<int, int> dic = new Dictionary<int, int>();
            countNetSync.Add(phase, dic);

            for (int en = 0; en < /* バトルの参加可能人数 */6; en++)
            {
                dic.Add(en, 0);
            }

            serverLastNetSync.Add(phase, 0);
        }
    }
    /// <summary>
    /// Zeroes the phase's six entry counts and its broadcast count.
    /// </summary>
    private void ClearNetSyncCnt(GameMainPhaseDefine.Phase phase)
    {
        var dic = countNetSync[phase];

        for (int en = 0; en < /* バトルの参加可能人数 */6; en++)
        {
            dic[en] = 0;
        }

        serverLastNetSync[phase] = 0;
    }

    /// <summary>
    /// Six entry counts followed by the broadcast count, e.g. "1 0 1 0 0 0 1 ".
    /// </summary>
    private string NetSyncCntString(GameMainPhaseDefine.Phase phase)
    {
        StringBuilder sb = new StringBuilder();

        var dic = countNetSync[phase];

        for (int en = 0; en < /* バトルの参加可能人数 */6; en++)
        {
            sb.Append($"{dic[en]} ");
        }

        sb.Append($"{serverLastNetSync[phase]} ");

        return sb.ToString();
    }

    /// <summary>
    /// Shows the local player's row of a new result. ElementAtOrDefault returns null for an index
    /// that is negative or past the list's end, so a session with no local player returns early.
    /// </summary>
    private void OnChangePlayResult(IResultInfo result)
    {
        if (result == null) return;

        int? playerEntryNumber = GameMainDataStores?.BattleTeamStore?.ClientPlayerEntryNumber;
        if (playerEntryNumber == null) return;

        IResultPlayerInfo resultInfo = result.ResultPlayerInfoList?.ElementAtOrDefault(playerEntryNumber.Value);
        if (resultInfo == null) return;

        // クライアントが持っているDangerだけ個別に反映させる
        float? dangerPoint = GameMainDataStores?.RuleJudgements?.ClientDanger?.GetDangerPoint((int)playerEntryNumber);
        // When the client has its own danger value, it replaces the one in the result row before
        // display.
        if (dangerPoint.HasValue)
        {
            resultInfo.DangerPoint = dangerPoint.Value;
        }

        BattleStatusViewSupport.Apply(battleStatusView, resultInfo);
    }
}
