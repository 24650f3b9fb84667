using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ChaseGame;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

public partial class BattleTests
{
    public BattleTests() => Engine.Reset();

    // The networking scene as its scene file wires it: one event hub shared by the game master,
    // the character sync and the battle. The test then plays the lobby's part through the game
    // master's own calls, and the sub-phase animator's part through GameSubPhaseController.StateEntered.
    sealed class Match
    {
        public NetworkingEventHub Hub;
        public NetworkingModulesDataAccess NetDA;
        public NetworkingModulesUseCase NetUseCase;
        public GameMasterDataAccess GmDA;
        public GameSubPhaseController SubPhase;
        public NetworkingGameMaster GameMaster;
        public NetworkingGameMasterController GmController;
        public NetworkingStage Stage;
        public GameMainDataStores Stores;
        public IInputNetworkingGameMaster GameMasterUseCase => GmController.UseCase;
    }

    static void Set(object o, string name, object value) =>
        o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(o, value);

    // The sub-phase animator controller's transitions: a parameter set by the game enters the next phase's state.
    static readonly (GameSubPhaseController.Parameters, GameMainPhaseDefine.Phase)[] Transitions =
    {
        (GameSubPhaseController.Parameters.leaveMatchMake, GameMainPhaseDefine.Phase.ExEntry),
        (GameSubPhaseController.Parameters.enterEntryDemo, GameMainPhaseDefine.Phase.ExEntryEntry),
        (GameSubPhaseController.Parameters.leaveEntryDemo, GameMainPhaseDefine.Phase.EntryDemoExit),
        (GameSubPhaseController.Parameters.enterReady, GameMainPhaseDefine.Phase.Normal),
        (GameSubPhaseController.Parameters.RoleChangeIsStartTrigger, GameMainPhaseDefine.Phase.BattleRoleChangeEnter),
        (GameSubPhaseController.Parameters.leaveRoleChangeEnter, GameMainPhaseDefine.Phase.BattleRoleChanging),
        (GameSubPhaseController.Parameters.leaveRoleChanging, GameMainPhaseDefine.Phase.BattleRoleChangeExit),
        (GameSubPhaseController.Parameters.leaveRoleChange, GameMainPhaseDefine.Phase.Normal),
        (GameSubPhaseController.Parameters.OverTime, GameMainPhaseDefine.Phase.BattleOverTime),
        (GameSubPhaseController.Parameters.leaveOverTimeFinish, GameMainPhaseDefine.Phase.OverTimeFinished),
        (GameSubPhaseController.Parameters.SuddenDeath, GameMainPhaseDefine.Phase.BattleSuddenDeath),
        (GameSubPhaseController.Parameters.BattleIsOver, GameMainPhaseDefine.Phase.GameEnd),
        (GameSubPhaseController.Parameters.BattleResult, GameMainPhaseDefine.Phase.ExBattleResult),
    };

    static void StepSubPhases(GameSubPhaseController sub)
    {
        var anim = sub.GetComponent<Animator>();
        foreach (var (param, phase) in Transitions)
            if (anim.GetBool(param.ToString()))
            {
                anim.SetBool(param.ToString(), false);
                sub.StateEntered(phase, (int)phase + 1);
            }
    }

    static Match current;

    // Steps the frame loop until done, at about eight times real time: the battle also waits on real-time delays.
    static void RunUntil(Func<bool> done, int maxFrames, bool paced = true)
    {
        for (int i = 0; i < maxFrames && !done(); i++)
        {
            Engine.Step();
            if (current != null) StepSubPhases(current.SubPhase);
            if (paced) System.Threading.Thread.Sleep(2);
        }
    }

    static Match StartMatch(NetworkingModulesDataAccess.Mode mode)
    {
        var m = current = new Match();
        var go = new GameObject("NetworkingMLAPI");
        go.SetActive(false);
        m.Hub = go.AddComponent<NetworkingEventHub>();
        m.NetDA = go.AddComponent<NetworkingModulesDataAccess>();
        m.GmDA = go.AddComponent<GameMasterDataAccess>();
        m.SubPhase = go.AddComponent<GameSubPhaseController>();
        var anim = go.AddComponent<Animator>();
        var syncDA = go.AddComponent<NetworkingSyncPlayerCharacterDataAccess>();
        var syncRoot = go.AddComponent<SyncPlayerCharacterRoot>();
        m.GmController = go.AddComponent<NetworkingGameMasterController>();
        m.GameMaster = go.AddComponent<NetworkingGameMaster>();
        m.Stage = go.AddComponent<NetworkingStage>();
        Set(m.Hub, "FNetworkingModulesDataAccess", m.NetDA);
        Set(m.Hub, "FGameMasterController", m.GmController);
        Set(m.Hub, "FGameMasterDataAccess", m.GmDA);
        Set(m.Hub, "FGameSubPhaseController", m.SubPhase);
        Set(m.Hub, "FNetworkingSyncPlayerCharacterDataAccess", syncDA);
        Set(m.SubPhase, "FGameSubPhase", anim);
        Set(m.GmDA, "FGameSubPhaseController", m.SubPhase);
        Set(m.GmDA, "BattleSceneName", "BattleMlapi");
        Set(m.GmDA, "MatchMakeSceneName", "");
        Set(m.GameMaster, "FEventHub", m.Hub);
        Set(m.GameMaster, "FController", m.GmController);
        Set(syncRoot, "FDataAccess", syncDA);
        Set(syncRoot, "FController", go.AddComponent<NetworkingSyncPlayerCharacterController>());
        Set(syncRoot, "FPresenter", go.AddComponent<NetworkingSyncPlayerCharacterPresenter>());
        var cam = new GameObject("FollowCamera");
        cam.SetActive(false);
        var follow = cam.AddComponent<FollowCamera>();
        Set(follow, "FEventHub", m.Hub);
        Set(follow, "FMainCamera", cam.AddComponent<CameraHVBase>());
        go.SetActive(true);
        cam.SetActive(true);

        m.Stores = new GameMainDataStores();
        syncRoot.ActionStart(m.Hub, m.Stores);
        m.NetUseCase = new NetworkingModulesUseCase(m.Hub.NetworkingModulesPresenterEventHub, m.NetDA);
        go.AddComponent<NetworkingModulesControler>().SetUseCase(m.Hub.NetworkingModulesControlEventHub, m.NetUseCase);
        m.GameMaster.ActionStart(m.NetUseCase, m.NetDA, m.Hub.NetworkingModulesPresenterEventHub, m.Stores);
        m.NetUseCase.Start(mode, mode == NetworkingModulesDataAccess.Mode.Client ? NetworkingsCommandLineArgs.ServerAddress : null);
        return m;
    }

    // Skill pools a test adds to the next stage's content.
    static Action stageSkills;

    // The stage scene's content the battle reads beyond what the stage loader and the battle scene give: the CPU manager,
    // the item and skill pools, the escape button.
    static void BuildStage()
    {
        stageSkills?.Invoke();
        stageSkills = null;
        var agent = new GameObject("CpuAgent");
        agent.AddComponent<UnityEngine.AI.NavMeshAgent>();
        Set(new GameObject("CpuManager").AddComponent<CpuManager>(), "cpuAgentPrefabs", agent.AddComponent<CpuNavMeshAgent>());
        BuildItemObjects();
        BuildPineBombs();
        BuildTsubakiInvide();
        BuildLandMines();
        var gate = new GameObject("EscapeButton");
        gate.transform.position = new Vector3(40, 0, 40);
        gate.AddComponent<BoxCollider>().isTrigger = true;
        gate.AddComponent<EscapeButton>();
    }

    static MatchingMlapiEntityDefines.NetCommandPlayerCustomData PlayerData(int i, bool human) => new MatchingMlapiEntityDefines.NetCommandPlayerCustomData
    {
        GroupId = human ? "p" : "COM", CharaId = 1 + i, Name = $"P{i}", IsHuman = human,
        USkillId = 1, CSkillId = 2, USkillLevel = 1, CSkillLevel = 1, Customize = new CharacterModelCustomize(),
        ChaserChatIds = new int[8], GetterChatIds = new int[8],
        MatchingRank = (GameConstants.MatchingRank)new[] { 0, 5, 0, 14, 0, 14 }[i], ComId = (ushort)(i == 5 ? 1 : 0),
    };

    // Sets a prefab's fields before it wakes, as its prefab file would have.
    static T Prefab<T>(string name, params (string field, Component value)[] fields) where T : Component
    {
        var go = new GameObject(name);
        go.SetActive(false);
        var c = go.AddComponent<T>();
        foreach (var (field, value) in fields)
        {
            value.transform.SetParent(go.transform, false);
            Set(c, field, value);
        }
        go.SetActive(true);
        return c;
    }

    static T Part<T>(string name) where T : Component => new GameObject(name).AddComponent<T>();

    // The stage's item objects: one manager each for the smoke balls and the walls under the sync object.
    static void BuildItemObjects()
    {
        var wall = Prefab<ItemWallObject>("ItemWall", ("hitCollider", Part<BoxCollider>("hit")), ("destrucibleCollider", Part<BoxCollider>("destructible")));
        var smoke = Prefab<ItemSmokeObject>("ItemSmoke", ("bootParticle", Part<ParticleSystem>("boot")), ("smokeParticle1", Part<ParticleSystem>("smoke1")),
            ("smokeParticle2", Part<ParticleSystem>("smoke2")), ("colliderForCpu", Part<BoxCollider>("cpu")));
        var sync = new GameObject("SyncBattleItemObject").AddComponent<SyncBattleItemObject>();
        var walls = new GameObject("Walls").AddComponent<ItemWallObjectManager>();
        Set(walls, "itemWallPrefab", wall);
        walls.transform.SetParent(sync.transform, false);
        var smokes = new GameObject("Smokes").AddComponent<ItemSmokeObjectManager>();
        Set(smokes, "itemSmokePrefab", smoke);
        smokes.transform.SetParent(sync.transform, false);
    }

    // The pine bomb skill's pool: bombs tagged "Bomb" and blasts whose trigger reaches 3.5 m around them.
    static void BuildPineBombs()
    {
        var bomb = Prefab<PineBomb>("PineBomb");
        bomb.gameObject.tag = "Bomb";
        bomb.gameObject.AddComponent<BoxCollider>().isTrigger = true;
        var sphere = Part<BoxCollider>("sphereCol");
        sphere.isTrigger = true;
        sphere.size = Vector3.one * 7f;
        var blast = Prefab<PineBombBlast>("PineBombBlast", ("effect", Part<ParticleSystem>("effect")));
        sphere.transform.SetParent(blast.transform, false);
        Set(blast, "sphereCol", sphere.gameObject);
        blast.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        bomb.gameObject.SetActive(false);
        sphere.gameObject.SetActive(false);
        var store = new GameObject("PineBombDataStore");
        store.SetActive(false);
        var ds = store.AddComponent<PineBombDataStore>();
        Set(ds, "PineBomb", bomb);
        Set(ds, "PineBombBlast", blast);
        store.SetActive(true);
    }

    // Tsubaki's invide pool: an omen, then a 3 m hit area, on a kinematic body.
    static void BuildTsubakiInvide()
    {
        var hit = Part<BoxCollider>("ColObj");
        hit.isTrigger = true;
        hit.size = Vector3.one * 3f;
        var area = Prefab<TsubakiInvide>("TsubakiInvide", ("ColObj", hit), ("CpuControl", Part<BoxCollider>("CpuControl")), ("actParticle", Part<ParticleSystem>("act")));
        var omen = new GameObject("Omen");
        omen.transform.SetParent(area.transform, false);
        Set(area, "OmenObj", omen);
        area.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        var store = new GameObject("TsubakiInvideDataStore").AddComponent<TsubakiInvideDataStore>();
        Set(store, "tsubakiInvidePrefab", area);
    }

    // The watermelon land mines: a mine whose breakable part is armed once nobody stands on it, and a 3 m blast.
    static void BuildLandMines()
    {
        var attackable = Part<WaterMelonAttackableCollider>("attackable");
        attackable.gameObject.AddComponent<BoxCollider>().isTrigger = true;
        var body = Part<BoxCollider>("objCol");
        var mine = Prefab<WaterMelonLandMine>("LandMine", ("attackableCol", attackable), ("objCol", body));
        mine.gameObject.AddComponent<BoxCollider>().isTrigger = true;
        mine.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        var hit = Part<BoxCollider>("ColObj");
        hit.isTrigger = true;
        hit.size = Vector3.one * 6f;
        var blast = Prefab<WaterMelonLandMineBlast>("LandMineBlast", ("ColObj", hit), ("actParticle", Part<ParticleSystem>("act")));
        blast.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        hit.gameObject.SetActive(false);
        mine.gameObject.SetActive(false);
        var store = new GameObject("WaterMelonLandMineDataStore");
        store.SetActive(false);
        var ds = store.AddComponent<WaterMelonLandMineDataStore>();
        Set(ds, "waterMelonLandMinePrefab", mine);
        Set(ds, "waterMelonLandMineBlastPrefab", blast);
        store.SetActive(true);
    }

    // What the lobby hands the game master: each player's data, teams, roles, the client's entry, the stage, then CPUs.
    static void Lobby(Match m, int[] humans, GameConstants.Role clientTeamRole)
    {
        var gm = m.GameMasterUseCase;
        for (int i = 0; i < GameConstants.MaxPlayerNum; i++)
        {
            gm.SetPlayerCustomize(i, PlayerData(i, humans.Contains(i)));
            gm.ServerSetTeam(i, i % 2 == 0 ? BattleTeamDefs.EntryTeam.TeamA : BattleTeamDefs.EntryTeam.TeamB);
        }
        gm.ClientPlayerEntryNumber(0);
        var otherRole = clientTeamRole == GameConstants.Role.Oni ? GameConstants.Role.Hito : GameConstants.Role.Oni;
        gm.ServerSetTeamRole(clientTeamRole, otherRole);
        gm.MatchMakeFix(1, "Shibuya01", 1, clientTeamRole, otherRole);
        gm.SetStage(m.Stage, new List<UJKNET.UjkXrpcModuleTypes.SystemGameConfigBattleItemData.Data>());
        RunUntil(() => m.Stores.BattlePlayerUnitRoot != null, 600, paced: false);
        Engine.Run(10);
        for (int i = 0; i < GameConstants.MaxPlayerNum; i++) gm.SetPlayerCustomize(i, PlayerData(i, humans.Contains(i)));
        RunUntil(() => m.Stores.BattlePlayerUnitRoot.BattlePlayerUnits.All(u => u.Player != null), 600, paced: false);
        for (int i = 0; i < GameConstants.MaxPlayerNum; i++) if (!humans.Contains(i)) gm.ServerCreateComPlayer(i);
    }

    // Loads the stage, plays the lobby's part, leaves the match making and steps until the battle reaches its Go.
    static Match StartBattle(Action<Match> beforeBattle = null) => StartBattle(NetworkingModulesDataAccess.Mode.Single, new[] { 0 }, beforeBattle);

    static Match StartBattle(NetworkingModulesDataAccess.Mode mode, int[] humans, Action<Match> beforeBattle = null,
        GameConstants.Role clientTeamRole = GameConstants.Role.Oni)
    {
        var m = StartMatch(mode);
        foreach (var h in humans.Where(h => h != 0))
        {
            m.NetDA.Connect(h);
            m.Hub.NetworkingModulesPresenterEventHub.OnClientConnected?.Invoke((ulong)h, h);
        }
        BuildStage();
        Engine.Run(2);
        m.Stage.LoadStage("Shibuya01");
        RunUntil(() => m.Stage.IsLoaded, 600, paced: false);
        Lobby(m, humans, clientTeamRole);
        beforeBattle?.Invoke(m);
        m.SubPhase.SetParameter(GameSubPhaseController.Parameters.leaveMatchMake);
        RunUntil(() => m.Stores.PhaseStore.Phase == GameMainPhaseDefine.Phase.Normal, 60 * 200, paced: false);
        return m;
    }

    // The networking sub-scene as UJKGameRoot adds it, a single play touched on the lobby's mode screen and the lobby
    // left ready: steps to the battle's Go.
    static NetworkingEventHub PlaySingleToGo()
    {
        current = null;
        ModeSelectScene.isLocalMatch = false;
        MatchingMLAPI.MenuIsHost = false;
        SceneLoader.LoadSceneAsync("NetworkingMLAPI", LoadSceneMode.Additive);
        RunUntil(() => UnityEngine.Object.FindObjectOfType<SelectMatchMakeModePresenter>() != null, 60);
        var hub = UnityEngine.Object.FindObjectOfType<NetworkingEventHub>();
        var phase = hub.GameMasterDataAccessEventHub.GameMainDataStores.PhaseStore;
        MatchingTests.Touch("SinglePlayButton");
        RunUntil(() => phase.Phase == GameMainPhaseDefine.Phase.Lobby, 600);
        MatchingTests.Touch("FNormalReady");
        RunUntil(() => phase.Phase == GameMainPhaseDefine.Phase.Normal, 60 * 200, paced: false);
        return hub;
    }

    // J13: a single play (a card player, five CPUs) in the networking sub-scene as UJKGameRoot adds it: the lobby fixes the
    // match, the game master loads BattleMlapi, the sub-phase animator runs its start sequence to Go and, the client's team
    // ahead when time runs out, to a fixed result with a winner handed on as UJKGameRoot waits for it, the win ending played
    // and the battle scene unloaded.
    [Fact]
    public void SingleBattleRunsToResultWithWinner()
    {
        MasterDataManager.LoadMasterData();
        ResultTests.EnterCard(GameConstants.Mode.Zenkoku);
        var hub = PlaySingleToGo();
        var stores = hub.GameMasterDataAccessEventHub.GameMainDataStores;
        IResultInfo result = null;
        bool ended = false;
        hub.GameMasterPresenterEventHub.OnSyncResult += ri => result = ri;
        hub.GameMasterPresenterEventHub.OnGameMasterEnd += () => ended = true;

        Assert.Contains("BattleMlapi", LoadedScenes());
        Assert.Equal(GameMainPhaseDefine.Phase.Normal, stores.PhaseStore.Phase);
        Assert.True(stores.BattleTimerStore.TimeLeft > 170);
        Assert.Equal(0, stores.BattleTeamStore.ClientPlayerEntryNumber);
        Assert.Equal(5, stores.BattlePlayerUnitRoot.BattlePlayerUnits.Count(u => u.IsCpu));
        var hud = UnityEngine.Object.FindObjectOfType<GameUIEventReceiver>();
        Assert.Equal(stores.BattleTimerStore.TimeLeft, hud.TimeLeft);

        var team = stores.BattleTeamStore.Member(0).Team;
        hub.GameMasterController.UseCase.OnServerDebugScore(team == BattleTeamDefs.EntryTeam.TeamA ? 600 : 300, team == BattleTeamDefs.EntryTeam.TeamA ? 300 : 600);
        hub.GameMasterController.UseCase.OnServerDebugBattleIsOver();
        RunUntil(() => ended, 60 * 30);

        Assert.True(ended);
        Assert.NotNull(result);
        Assert.False(result.IsDraw);
        Assert.Equal(BattleSettlement.WIN, result.GetBattleSettlement(team == BattleTeamDefs.EntryTeam.TeamA ? GameConstants.Team.A : GameConstants.Team.B));
        Assert.Equal(GameConstants.WINTYPE.WIN, hud.EndWinType);
        Assert.Equal(GameConstants.SETTLETYPE.TIMEUP, hud.EndSettleType);
        Engine.Run(5);
        Assert.Equal(GameMainPhaseDefine.Phase.ExBattleResult, stores.PhaseStore.Phase);
        Assert.DoesNotContain("BattleMlapi", LoadedScenes());
    }

    // J16: floor 102 chosen in SakasamaMatchSelect, the single play through the lobby as UJKGameRoot starts it: the
    // battle's store holds the floor's rules, which apply at Go (rule 1 gives the opponents 0.2 x 1000 key), the CPUs
    // play at the floor's levels, and the result carries the floor's result; the Result scene saves the floor lost
    // (left uncleared) when time runs out with the opponents ahead.
    [Fact]
    public void TowerFloorPlaysThroughToItsSavedResult()
    {
        MasterDataManager.LoadMasterData();
        ResultTests.EnterCard(GameConstants.Mode.SAKASAMA_TOWER);
        MatchSelectTests.EnterTower(102);
        var hub = PlaySingleToGo();
        var stores = hub.GameMasterDataAccessEventHub.GameMainDataStores;
        IResultInfo result = null;
        hub.GameMasterPresenterEventHub.OnSyncResult += ri => result = ri;

        var sakasama = stores.SakasamaDataStore;
        Assert.Equal((1, 0.2f, 2, 0.5f), (sakasama.GetRuleID(0), sakasama.GetRuleRate(0), sakasama.GetRuleID(1), sakasama.GetRuleRate(1)));
        Assert.Equal(ISakasamaDataStore.RULE_STATUS.WORKING, sakasama.GetRuleStatus(0));
        var team = stores.BattleTeamStore.Member(0).Team;
        Assert.Equal(200, stores.MasterKeyStore.MasterKeyPower(team == BattleTeamDefs.EntryTeam.TeamA ? BattleTeamDefs.EntryTeam.TeamB : BattleTeamDefs.EntryTeam.TeamA));
        var coms = MasterDataManager.GetInstance().ComParameter.param;
        Assert.All(stores.MatchingStore.Players.Skip(1), p => Assert.Equal(2, coms.Single(c => c.id == p.PlayerData.ComId).thinkLevel));

        RunUntil(() => result != null, 60 * 60 * 5, paced: false);
        Assert.Equal(102, result.SakasamaResult.FloorID);
        Assert.NotNull(ResultTests.RunResult(result));
        Assert.Equal(GameConstants.SakasamaFloorStatus.CANCHALLENGE, ChaseGame.UserData.XrpcDataManager.Instance.UserPlay.GetSakasamaFloorStatus(102));
    }

    // J16: a tower floor's rules attach at the battle start: on floor 202, rule 4 adds rate x 1000 to the opponents' key
    // on each second of the clock, and rule 2 reports (RESULTED) once the opponents' key passes its rate x 1000.
    [Fact]
    public void TowerRulesChangeKeyPerTickAndReportStatus()
    {
        MasterDataManager.LoadMasterData();
        MatchSelectTests.EnterTower(202);
        var m = StartBattle();
        var keys = m.Stores.MasterKeyStore;
        var sakasama = m.Stores.SakasamaDataStore;
        Assert.Equal(GameMainPhaseDefine.Phase.Normal, m.Stores.PhaseStore.Phase);
        int own = keys.MasterKeyPower(BattleTeamDefs.EntryTeam.TeamA);
        int time = m.Stores.BattleTimerStore.TimeLeft, enemy = keys.MasterKeyPower(BattleTeamDefs.EntryTeam.TeamB);
        Assert.Equal((180 - time) * 50, enemy);
        Assert.Equal(ISakasamaDataStore.RULE_STATUS.WORKING, sakasama.GetRuleStatus(0));
        Assert.Equal(ISakasamaDataStore.RULE_STATUS.WORKING, sakasama.GetRuleStatus(1));

        RunUntil(() => m.Stores.BattleTimerStore.TimeLeft == time - 3, 60 * 5);
        Assert.Equal(enemy + 150, keys.MasterKeyPower(BattleTeamDefs.EntryTeam.TeamB));
        Assert.Equal(own, keys.MasterKeyPower(BattleTeamDefs.EntryTeam.TeamA));
        RunUntil(() => keys.MasterKeyPower(BattleTeamDefs.EntryTeam.TeamB) > 400, 60 * 10);
        Assert.Equal(ISakasamaDataStore.RULE_STATUS.RESULTED, sakasama.GetRuleStatus(1));
        Assert.Equal(ISakasamaDataStore.RULE_STATUS.WORKING, sakasama.GetRuleStatus(0));
    }

    // Role change: the runners' last down readies the change; the sub-phases run through the shutter, the roles swap,
    // downs reset, every unit is back at a start point of its new role, and the battle goes on in Normal.
    [Fact]
    public void RunnersDownedSwapRolesAndRespawn()
    {
        var m = StartBattle();
        var team = m.Stores.BattleTeamStore;
        var units = m.Stores.BattlePlayerUnitRoot.BattlePlayerUnits;
        Assert.Equal(GameConstants.Role.Oni, team.Member(0).Role);
        Assert.Equal(GameConstants.Role.Hito, team.Member(1).Role);
        var phases = new List<GameMainPhaseDefine.Phase>();
        m.Stores.PhaseStore.OnChange += (_, to) => phases.Add(to);
        foreach (var runner in new[] { 1, 3, 5 })
        {
            ((ServerAttackJudgement)m.Stores.RuleJudgements.Attack).ServerAttack(units[0], (BattlePlayerUnit)units[runner]);
            Engine.Run(3);
        }
        Assert.Equal(0, team.DownRemain);
        RunUntil(() => phases.Contains(GameMainPhaseDefine.Phase.Normal), 60 * 180);

        Assert.Equal(new[] { GameMainPhaseDefine.Phase.BattleRoleChangeEnter, GameMainPhaseDefine.Phase.BattleRoleChanging,
            GameMainPhaseDefine.Phase.BattleRoleChangeExit, GameMainPhaseDefine.Phase.Normal }, phases);
        for (int i = 0; i < units.Length; i++)
        {
            Assert.Equal(i % 2 == 0 ? GameConstants.Role.Hito : GameConstants.Role.Oni, team.Member(i).Role);
            Assert.False(team.Member(i).IsDown);
            var points = i % 2 == 0 ? m.Stage.GetterRespawnTransformList : m.Stage.ChaserRespawnTransformList;
            Assert.Contains(points, p => (p.position - units[i].Rigidbody.position).sqrMagnitude < 1f);
        }
        Assert.Equal(BattleTeamStore.DownCountMax, team.DownRemain);
        Assert.Equal(1, m.Stores.ResultInfoStore.RoleChangeCount);
    }

    // A tie when time runs out goes to overtime with its own clock; a tie after overtime goes to sudden death; a lead
    // when sudden death runs out settles the battle, here a loss for the client's team, settled by sudden death.
    [Fact]
    public void TieGoesToOvertimeThenSuddenDeathThenSettles()
    {
        var m = StartBattle();
        IResultInfo result = null;
        m.Hub.GameMasterPresenterEventHub.OnSyncResult += ri => result = ri;
        var hud = UnityEngine.Object.FindObjectOfType<GameUIEventReceiver>();
        var phase = m.Stores.PhaseStore;
        var gm = m.GameMasterUseCase;
        gm.OnServerDebugScore(200, 200);
        gm.OnServerDebugBattleIsOver();
        RunUntil(() => phase.Phase == GameMainPhaseDefine.Phase.BattleOverTime && m.Stores.BattleTimerStore.TimeLeft > 20, 60 * 60 * 30, paced: false);
        Assert.Equal(GameMainPhaseDefine.Phase.BattleOverTime, phase.Phase);
        Assert.Equal(BattleTimerStore.OverTime, m.Stores.BattleTimerStore.TimeLeft);

        gm.OnServerDebugBattleIsOver();
        RunUntil(() => phase.Phase == GameMainPhaseDefine.Phase.BattleSuddenDeath, 60 * 60, paced: false);
        Assert.Equal(GameMainPhaseDefine.Phase.BattleSuddenDeath, phase.Phase);
        Assert.Equal(BattleTimerStore.SuddenDeathTime, m.Stores.BattleTimerStore.TimeLeft);
        Assert.Null(result);

        gm.OnServerDebugScore(200, 300);
        gm.OnServerDebugBattleIsOver();
        RunUntil(() => phase.Phase == GameMainPhaseDefine.Phase.ExBattleResult, 60 * 60 * 30, paced: false);
        Assert.NotNull(result);
        Assert.Equal(BattleSettlement.LOSE, result.GetBattleSettlement(GameConstants.Team.A));
        Assert.Equal(GameConstants.WINTYPE.LOSE, hud.EndWinType);
    }

    // In overtime the runners' last down finishes the overtime and the battle goes to its result; the roles do not change.
    [Fact]
    public void LastDownInOvertimeEndsTheBattleWithoutRoleChange()
    {
        var m = StartBattle();
        IResultInfo result = null;
        m.Hub.GameMasterPresenterEventHub.OnSyncResult += ri => result = ri;
        var phase = m.Stores.PhaseStore;
        m.GameMasterUseCase.OnServerDebugScore(200, 200);
        m.GameMasterUseCase.OnServerDebugBattleIsOver();
        RunUntil(() => phase.Phase == GameMainPhaseDefine.Phase.BattleOverTime && m.Stores.BattleTimerStore.TimeLeft > 20, 60 * 60 * 30, paced: false);
        var phases = new List<GameMainPhaseDefine.Phase>();
        phase.OnChange += (_, to) => phases.Add(to);
        var units = m.Stores.BattlePlayerUnitRoot.BattlePlayerUnits;
        foreach (var runner in new[] { 1, 3, 5 })
        {
            ((ServerAttackJudgement)m.Stores.RuleJudgements.Attack).ServerAttack(units[0], (BattlePlayerUnit)units[runner]);
            Engine.Run(3);
        }
        RunUntil(() => result != null, 60 * 30);

        Assert.NotNull(result);
        Assert.Equal(GameMainPhaseDefine.Phase.OverTimeFinished, phases.First());
        Assert.DoesNotContain(GameMainPhaseDefine.Phase.BattleRoleChangeEnter, phases);
        Assert.Equal(GameConstants.Role.Oni, m.Stores.BattleTeamStore.Member(0).Role);
    }

    // A client leaving the host's battle hands its unit to its CPU agent: the unit becomes CPU, its input is the agent's
    // and the agent thinks; the battle goes on to Go without waiting for the lost client at its barriers.
    [Fact]
    public void DisconnectedClientBecomesCpu()
    {
        bool wasPlayer = false;
        var m = StartBattle(NetworkingModulesDataAccess.Mode.Host, new[] { 0, 3 }, x => x.Stores.PhaseStore.OnChange += (_, to) =>
        {
            if (to != GameMainPhaseDefine.Phase.EntryDemoExit) return;
            wasPlayer = !x.Stores.BattlePlayerUnitRoot.BattlePlayerUnit(3).IsCpu && x.Stores.BattleTeamStore.Member(3).IsPlayer;
            x.NetDA.DisconnectClient(3);
            x.Hub.NetworkingModulesPresenterEventHub.OnClientDisconnected?.Invoke(3UL, 3);
        });
        var unit = m.Stores.BattlePlayerUnitRoot.BattlePlayerUnit(3);
        Assert.True(wasPlayer);
        Assert.Equal(GameMainPhaseDefine.Phase.Normal, m.Stores.PhaseStore.Phase);
        Assert.True(unit.IsCpu);
        Assert.False(m.Stores.BattleTeamStore.Member(3).IsPlayer);
        var agent = m.Stores.SyncStageObjects.CpuManager.CpuAgents[3];
        Assert.True(agent.CpuAgentBrain.IsEnable);
        Assert.Same(agent.CpuInput, unit.SyncUseCase.ChaseBattleInput);
    }

    // J14: the CPU chasers path to the client's runner, who stands still, reach it and down it.
    [Fact]
    public void CpuChaserRunsDownRunner()
    {
        var m = StartBattle(NetworkingModulesDataAccess.Mode.Single, new[] { 0 }, null, GameConstants.Role.Hito);
        var team = m.Stores.BattleTeamStore;
        var units = m.Stores.BattlePlayerUnitRoot.BattlePlayerUnits;
        Assert.Equal(GameConstants.Role.Hito, team.Member(0).Role);
        Assert.True(units[1].IsCpu);
        Assert.Equal(GameConstants.Role.Oni, team.Member(1).Role);
        var me = units[0].Rigidbody.position;
        float start = Enumerable.Range(0, 6).Where(i => i % 2 == 1).Min(i => (units[i].Rigidbody.position - me).magnitude);
        Assert.True(start > 10f);
        int downedBy = -1;
        team.OnDown += (killer, target, _) => { if (target == 0) downedBy = killer; };

        RunUntil(() => downedBy >= 0, 60 * 20);

        Assert.True(team.Member(0).IsDown);
        Assert.Equal(1, downedBy % 2);
        Assert.True(units[downedBy].IsCpu);
        Assert.True((units[downedBy].Rigidbody.position - me).magnitude <= BattlePlayerUnitRoot.CatchDistance + 0.5f);
    }

    // A CPU's think level comes from its master ComParameter row when its ComId has one, else from its matching rank
    // (ceil(rank / 13 x 9), within 1..9); it rises by one for every 30 s of the playing phase.
    [Fact]
    public void CpuThinkLevelFromMasterOrRankRisesWithPhaseTime()
    {
        var m = StartBattle();
        var agents = m.Stores.SyncStageObjects.CpuManager.CpuAgents;
        int start = m.Stores.BattleTimerStore.TimeLeft;
        RunUntil(() => m.Stores.BattleTimerStore.TimeLeft == start - 1, 120);
        int[] levels() => agents.Select(a => a.CpuAgentBrain.ThinkLevel).ToArray();
        var master = MasterDataManager.GetInstance().ComParameter.param.First(p => p.id == 1).thinkLevel;
        Assert.Equal(new[] { 4, 1, 9, 1, master }, levels().Skip(1));

        RunUntil(() => m.Stores.BattleTimerStore.TimeLeft == start - 31, 60 * 40, paced: false);
        Assert.Equal(new[] { 5, 2, 9, 2, master + 1 }, levels().Skip(1));
    }

    // J15 items: a used wall is spawned by the server behind its user and broadcast, one point of damage breaks it and
    // its removal is broadcast; a used smoke ball spawns ahead of its user and expires after 3 s.
    [Fact]
    public void ItemsSpawnOnUseAndExpire()
    {
        var m = StartBattle();
        var items = (ItemDataStore)m.Stores.ItemDataStore;
        var body = m.Stores.BattlePlayerUnitRoot.BattlePlayerUnit(0).Rigidbody;
        var walls = UnityEngine.Object.FindObjectOfType<ItemWallObjectManager>().GetComponentsInChildren<ItemWallObject>();
        var smokes = UnityEngine.Object.FindObjectOfType<ItemSmokeObjectManager>().GetComponentsInChildren<ItemSmokeObject>();
        Assert.Equal(6, walls.Length);
        Assert.DoesNotContain(walls, w => w.IsActive);

        items.SetPlayerPossessItem(0, (int)GameConstants.ItemType.ITEM_WALL + 1);
        m.Stores.RuleJudgements.ItemJudgement.UseItem(0);
        var wall = Assert.Single(walls, w => w.IsActive);
        Assert.Equal(0, items.PossessItem(0));
        Assert.True((wall.transform.position - (body.position - body.transform.forward * 0.5f)).sqrMagnitude < 0.01f);
        Engine.Run(60);
        Assert.True(wall.IsActive);
        wall.Damage(1);
        Engine.Run(2);
        Assert.False(wall.IsActive);

        items.SetPlayerPossessItem(0, (int)GameConstants.ItemType.SMOKE_BALL + 1);
        m.Stores.RuleJudgements.ItemJudgement.UseItem(0);
        var smoke = Assert.Single(smokes, x => x.IsActive);
        Assert.True((smoke.transform.position - (body.position + body.transform.forward)).sqrMagnitude < 0.01f);
        Engine.Run(170);
        Assert.True(smoke.IsActive);
        Engine.Run(15);
        Assert.False(smoke.IsActive);
    }

    // J15 skills, delayed blasts: a chaser's pine bomb skill fired with a full gauge drops 4 or 5 bombs ahead of it on
    // every peer; after 2 s they blow up, and a blast reaching a runner of the other team downs it, credited to the user.
    [Fact]
    public void PineBombBlastDownsRunnerAhead()
    {
        var m = StartBattle(NetworkingModulesDataAccess.Mode.Single, new[] { 0, 1 }, x => x.Stores.SkillDataStore.SetSkill(0, (int)GameConstants.SkillType.PineBomb, 1, 2, 1));
        var units = m.Stores.BattlePlayerUnitRoot.BattlePlayerUnits;
        units[0].Rigidbody.position = new Vector3(0, 0, 50);
        units[1].Rigidbody.position = new Vector3(0, 0, 51.5f);
        int downedBy = -1;
        m.Stores.BattleTeamStore.OnDown += (killer, target, _) => { if (target == 1) downedBy = killer; };
        m.GameMasterUseCase.OnServerDebugSkillGaugeFullCharge();
        var input = SpecialPress();

        m.Stores.RuleJudgements.SkillJudgement.Use(0, input);
        Engine.Run(1);
        var bombs = UnityEngine.Object.FindObjectsOfType<PineBomb>().Where(b => b.name.Contains("Clone")).ToArray();
        Assert.InRange(bombs.Length, 4, 5);
        Assert.All(bombs, b => Assert.True((b.transform.position - new Vector3(0, 0, 51.3f)).magnitude < 9f));
        Assert.Equal(-1, downedBy);
        Engine.Run(100);
        Assert.Equal(-1, downedBy);

        RunUntil(() => downedBy >= 0, 60);
        Assert.Equal(0, downedBy);
        Assert.True(m.Stores.BattleTeamStore.Member(1).IsDown);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<PineBomb>().Where(b => b.name.Contains("Clone")));
    }

    // Escape: the runners' full key opens the gate; a runner reaching it escapes first, the battle is over and the
    // runners' team wins, with the escaper in the goal cutscene.
    [Fact]
    public void RunnerThroughOpenGateWinsTheBattle()
    {
        var m = StartBattle(NetworkingModulesDataAccess.Mode.Single, new[] { 0 }, null, GameConstants.Role.Hito);
        IResultInfo result = null;
        m.Hub.GameMasterPresenterEventHub.OnSyncResult += ri => result = ri;
        var escape = (EscapeButtonStore)m.Stores.EscapeButtonStore;
        var gate = UnityEngine.Object.FindObjectOfType<EscapeButton>();
        var runner = m.Stores.BattlePlayerUnitRoot.BattlePlayerUnit(0).Rigidbody;
        runner.position = gate.transform.position + new Vector3(0, 0, 3);
        Engine.Run(2);
        Assert.False(escape.IsEscapePossible);
        Assert.False(gate.IsEnable);

        m.GameMasterUseCase.OnServerDebugScore(1000, 400);
        Assert.True(escape.IsEscapePossible);
        Assert.True(gate.IsEnable);
        runner.position = gate.transform.position;
        RunUntil(() => result != null, 60 * 20);

        Assert.Equal(0, escape.ServerGetFirstEscapeEntryNumber());
        Assert.NotNull(result);
        Assert.Equal(BattleSettlement.WIN, result.GetBattleSettlement(GameConstants.Team.A));
    }

    // J15 skills, area attacks: Tsubaki's invide picks the runner ahead, warns over it, and 0.8 s later its hit area downs
    // the runner, credited to the user.
    [Fact]
    public void TsubakiInvideDownsTheRunnerAhead()
    {
        var m = StartBattle(NetworkingModulesDataAccess.Mode.Single, new[] { 0, 1 }, x => x.Stores.SkillDataStore.SetSkill(0, (int)GameConstants.SkillType.Mei_Skill_2, 1, 2, 1));
        var units = m.Stores.BattlePlayerUnitRoot.BattlePlayerUnits;
        units[0].Rigidbody.position = new Vector3(0, 0, 50);
        units[1].Rigidbody.position = new Vector3(0, 0, 53f);
        int downedBy = -1;
        m.Stores.BattleTeamStore.OnDown += (killer, target, _) => { if (target == 1) downedBy = killer; };
        m.GameMasterUseCase.OnServerDebugSkillGaugeFullCharge();
        var input = SpecialPress();

        m.Stores.RuleJudgements.SkillJudgement.Use(0, input);
        Engine.Run(1);
        var area = Assert.Single(UnityEngine.Object.FindObjectsOfType<TsubakiInvide>(), a => a.ActivatePlayerEntryNumber == 0);
        Assert.Equal(1, area.TargetPlayerEntryNumber);
        Engine.Run(40);
        Assert.Equal(-1, downedBy);
        RunUntil(() => downedBy >= 0, 30);
        Assert.Equal(0, downedBy);
        Engine.Run(20);
        Assert.Equal(-1, area.ActivatePlayerEntryNumber);
        Assert.True(area.transform.Find("Omen").gameObject.activeSelf);
        Engine.Run(70);
        Assert.False(area.transform.Find("Omen").gameObject.activeSelf);
    }

    // Tsubaki's target: the nearest runner that is within 8 m or within 30 degrees ahead; with none such, the nearest.
    [Fact]
    public void TsubakiTargetsNearestRunnerCloseOrAhead()
    {
        var m = StartBattle(NetworkingModulesDataAccess.Mode.Single, new[] { 0, 1, 3, 5 }, x => x.Stores.SkillDataStore.SetSkill(0, (int)GameConstants.SkillType.Mei_Skill_2, 1, 2, 1));
        var units = m.Stores.BattlePlayerUnitRoot.BattlePlayerUnits;
        var input = SpecialPress();
        int target(Vector3 p1, Vector3 p3, Vector3 p5)
        {
            units[0].Rigidbody.position = new Vector3(0, 0, 50);
            units[1].Rigidbody.position = p1;
            units[3].Rigidbody.position = p3;
            units[5].Rigidbody.position = p5;
            m.GameMasterUseCase.OnServerDebugSkillGaugeFullCharge();
            m.Stores.RuleJudgements.SkillJudgement.Use(0, input);
            Engine.Run(1);
            var area = UnityEngine.Object.FindObjectsOfType<TsubakiInvide>().Single(a => a.ActivatePlayerEntryNumber == 0);
            int t = area.TargetPlayerEntryNumber;
            area.Deactivate();
            return t;
        }

        Assert.Equal(3, target(new Vector3(0, 0, 38), new Vector3(0, 0, 70), new Vector3(30, 0, 50)));
        Assert.Equal(1, target(new Vector3(0, 0, 44), new Vector3(0, 0, 70), new Vector3(30, 0, 50)));
        Assert.Equal(1, target(new Vector3(0, 0, 38), new Vector3(20, 0, 30), new Vector3(30, 0, 50)));
    }

    // Watermelon land mine: laid under its user, it arms only once the user steps off; a runner of the other team
    // touching the armed mine breaks it and the blast downs the runner, credited to the mine's owner.
    [Fact]
    public void LandMineArmsWhenSteppedOffThenBlastsRunner()
    {
        var m = StartBattle(NetworkingModulesDataAccess.Mode.Single, new[] { 0, 1 }, x => x.Stores.SkillDataStore.SetSkill(0, (int)GameConstants.SkillType.Lemon_Skill_3, 1, 2, 1));
        var units = m.Stores.BattlePlayerUnitRoot.BattlePlayerUnits;
        units[0].Rigidbody.position = new Vector3(0, 0, 50);
        units[1].Rigidbody.position = new Vector3(0, 0, 60);
        int downedBy = -1;
        m.Stores.BattleTeamStore.OnDown += (killer, target, _) => { if (target == 1) downedBy = killer; };
        m.GameMasterUseCase.OnServerDebugSkillGaugeFullCharge();
        var input = SpecialPress();

        m.Stores.RuleJudgements.SkillJudgement.Use(0, input);
        Engine.Run(2);
        var mine = Assert.Single(UnityEngine.Object.FindObjectsOfType<WaterMelonLandMine>(), x => x.ActEntryNumber == 0);
        var armed = mine.transform.Find("attackable").gameObject;
        Assert.Equal(new Vector3(0, 0, 50), mine.transform.position);
        Assert.False(armed.activeSelf);

        units[0].Rigidbody.position = new Vector3(0, 0, 40);
        Engine.Run(2);
        Assert.True(armed.activeSelf);
        Assert.Equal(-1, downedBy);

        units[1].Rigidbody.position = new Vector3(0.5f, 0, 50);
        RunUntil(() => downedBy >= 0, 30);
        Assert.Equal(0, downedBy);
        Assert.False(mine.gameObject.activeSelf);
    }

    // The special (skill) button held, as the player's input carries it in the playing phase.
    static NetworkingSyncPlayerInput SpecialPress()
    {
        var press = new NetworkingPlayerInput();
        press.IsButtonPress[3] = true;
        var input = new NetworkingSyncPlayerInput();
        input.netInputUpdate(press, GameMainPhaseDefine.Phase.Normal);
        return input;
    }

    static IEnumerable<string> LoadedScenes()
    {
        for (int i = 0; i < SceneManager.sceneCount; i++) yield return SceneManager.GetSceneAt(i).name;
    }
}
