using System;
using System.Collections.Generic;
using System.Linq;
using ChaseGame;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

public partial class BattleTests
{
    public BattleTests() => Engine.Reset();

    // The networking sub-scene as UJKGameRoot adds it (wired by its scene line) and what the tests read of it.
    sealed class Match
    {
        public NetworkingEventHub Hub;
        public NetworkingModulesDataAccess NetDA;
        public NetworkingModulesUseCase NetUseCase;
        public NetworkingStage Stage;
        public IGameMainDataStores Stores;
        public IInputNetworkingGameMaster GameMasterUseCase => Hub.GameMasterController.UseCase;
        public IBattlePlayerUnit[] Units => Stores.BattlePlayerUnitRoot.BattlePlayerUnits;
        public IBattlePlayerUnit Me => Units[0];
    }

    // Steps the frame loop until done, at about eight times real time: the battle also waits on real-time delays.
    static void RunUntil(Func<bool> done, int maxFrames, bool paced = true)
    {
        for (int i = 0; i < maxFrames && !done(); i++)
        {
            Engine.Step();
            if (paced) System.Threading.Thread.Sleep(2);
        }
    }

    static Match LoadNetworking()
    {
        MasterDataManager.LoadMasterData();
        SceneLoader.LoadSceneAsync("NetworkingMLAPI", LoadSceneMode.Additive);
        RunUntil(() => UnityEngine.Object.FindObjectOfType<SelectMatchMakeModePresenter>() != null, 60);
        var hub = UnityEngine.Object.FindObjectOfType<NetworkingEventHub>();
        return new Match { Hub = hub, NetDA = hub.NetworkingModulesDataAccess, Stage = UnityEngine.Object.FindObjectOfType<NetworkingStage>(),
            Stores = hub.GameMasterDataAccessEventHub.GameMainDataStores };
    }

    // A single play as UJKGameRoot starts it: the card player (entry 0, team A) with the character it chose in customize
    // and five CPUs; on the lobby's ready screen the player touches the ready (team A chases first) or the runner's ready
    // (team A runs first); the battle then runs to its Go on the project's stage. A tower play has its floor chosen in
    // SakasamaMatchSelect first.
    static Match StartBattle(int chara = 1, bool runFirst = false, Action<Match> atLobby = null, int floor = 0)
    {
        MasterDataManager.LoadMasterData();
        ResultTests.EnterCard(floor == 0 ? GameConstants.Mode.Zenkoku : GameConstants.Mode.SAKASAMA_TOWER);
        if (floor != 0) MatchSelectTests.EnterTower(floor);
        ChaseGame.UserData.XrpcDataManager.Instance.UserCustomize.SetSelectCharacterID(chara);
        ModeSelectScene.isLocalMatch = false;
        MatchingMLAPI.MenuIsHost = false;
        var m = LoadNetworking();
        MatchingTests.Touch("SinglePlayButton");
        Func<MatchMakeReadyPresenter> ready = UnityEngine.Object.FindObjectOfType<MatchMakeReadyPresenter>;
        RunUntil(() => ready() != null && ready().transform.Find("FCanvas").GetComponent<Canvas>().enabled, 600);
        atLobby?.Invoke(m);
        ready().transform.Find(runFirst ? "FOniReady" : "FNormalReady").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        RunUntil(() => m.Stores.PhaseStore.Phase == GameMainPhaseDefine.Phase.Normal, 60 * 200, paced: false);
        return m;
    }

    static MatchingMlapiEntityDefines.NetCommandPlayerCustomData PlayerData(int i, bool human, int skill) => new MatchingMlapiEntityDefines.NetCommandPlayerCustomData
    {
        GroupId = human ? "p" : "COM", CharaId = 1 + i, Name = $"P{i}", IsHuman = human,
        USkillId = i == 0 ? skill : 1, CSkillId = 2, USkillLevel = 1, CSkillLevel = 1, Customize = new CharacterModelCustomize(),
        ChaserChatIds = new int[8], GetterChatIds = new int[8],
        MatchingRank = (GameConstants.MatchingRank)new[] { 0, 5, 0, 14, 0, 14 }[i], ComId = (ushort)(i == 5 ? 1 : 0),
    };

    // A match whose lobby's part the test plays through the game master's own calls, as the lobby root plays it: the
    // networking modules started in the given mode, the stage loaded, each seat's player data (the humans given, with no
    // input but the client's cabinet; CPUs elsewhere; entry 0 with the given unique skill), teams A and B alternating with
    // team A in the given role, the client at entry 0; the match is left and the battle runs to its Go.
    static Match StartMatch(NetworkingModulesDataAccess.Mode mode, int[] humans, int skill = 1, GameConstants.Role teamARole = GameConstants.Role.Oni,
        Action<Match> beforeBattle = null)
    {
        var m = LoadNetworking();
        m.NetUseCase = UnityEngine.Object.FindObjectOfType<NetworkingModulesControler>().UseCase;
        m.NetUseCase.Start(mode, mode == NetworkingModulesDataAccess.Mode.Single ? null : NetworkingsCommandLineArgs.ServerAddress);
        if (mode == NetworkingModulesDataAccess.Mode.Client) return m;
        foreach (var h in humans.Where(h => h != 0 && mode == NetworkingModulesDataAccess.Mode.Host))
        {
            m.NetDA.Connect(h);
            m.Hub.NetworkingModulesPresenterEventHub.OnClientConnected?.Invoke((ulong)h, h);
        }
        m.Hub.GameSubPhaseController.SetParameter(GameSubPhaseController.Parameters.MatchMakeStartTrigger);
        Lobby(m, humans, teamARole, skill);
        beforeBattle?.Invoke(m);
        m.Hub.GameSubPhaseController.SetParameter(GameSubPhaseController.Parameters.leaveMatchMake);
        RunUntil(() => m.Stores.PhaseStore.Phase == GameMainPhaseDefine.Phase.Normal, 60 * 200, paced: false);
        return m;
    }

    // A tower floor's battle: the floor chosen in SakasamaMatchSelect, then the match with the given human seats.
    static Match Floor(int floor, int[] humans, GameConstants.Role teamARole = GameConstants.Role.Oni)
    {
        MasterDataManager.LoadMasterData();
        MatchSelectTests.EnterTower(floor);
        return StartMatch(NetworkingModulesDataAccess.Mode.Single, humans, teamARole: teamARole);
    }

    static void Lobby(Match m, int[] humans, GameConstants.Role teamARole, int skill = 1)
    {
        m.Stage.LoadStage("GameStageShibuya01");
        RunUntil(() => m.Stage.IsLoaded, 600, paced: false);
        var gm = m.GameMasterUseCase;
        for (int i = 0; i < GameConstants.MaxPlayerNum; i++)
        {
            gm.SetPlayerCustomize(i, PlayerData(i, humans.Contains(i), skill));
            gm.ServerSetTeam(i, i % 2 == 0 ? BattleTeamDefs.EntryTeam.TeamA : BattleTeamDefs.EntryTeam.TeamB);
        }
        gm.ClientPlayerEntryNumber(0);
        var otherRole = teamARole == GameConstants.Role.Oni ? GameConstants.Role.Hito : GameConstants.Role.Oni;
        gm.ServerSetTeamRole(teamARole, otherRole);
        gm.MatchMakeFix(1, "Shibuya01", 1, teamARole, otherRole);
        gm.SetStage(m.Stage, new List<UJKNET.UjkXrpcModuleTypes.SystemGameConfigBattleItemData.Data>());
        RunUntil(() => m.Stores.BattlePlayerUnitRoot != null, 600, paced: false);
        Engine.Run(10);
        for (int i = 0; i < GameConstants.MaxPlayerNum; i++) gm.SetPlayerCustomize(i, PlayerData(i, humans.Contains(i), skill));
        RunUntil(() => m.Stores.BattlePlayerUnitRoot.BattlePlayerUnits.All(u => u.Player != null), 600, paced: false);
        for (int i = 0; i < GameConstants.MaxPlayerNum; i++) if (!humans.Contains(i)) gm.ServerCreateComPlayer(i);
    }

    // A battle of six human seats where only the client's cabinet moves a unit: the client (entry 0, a chaser) holds the
    // given skill; once its gauge is full it stands `ahead` units before the runner of entry 1 (at its start), facing it.
    static Match StartSkillBattle(int skill, float ahead)
    {
        var m = StartMatch(NetworkingModulesDataAccess.Mode.Single, Enumerable.Range(0, 6).ToArray(), skill);
        var at = m.Units[1].Rigidbody.position;
        SteerTo(m, () => at - Vector3.forward * ahead, 0.02f, 60 * 20);
        Face(Vector3.forward);
        WaitForFullGauge(m);
        return m;
    }

    // The clock runs for a full charge of a skill gauge.
    static void WaitForFullGauge(Match m)
    {
        int start = m.Stores.BattleTimerStore.TimeLeft;
        RunUntil(() => m.Stores.BattleTimerStore.TimeLeft < start - SkillDataStore.GaugeMax / SkillDataStore.ChargePerSecond, 60 * 30, paced: false);
    }

    // A touch of the stick turns the unit that way.
    static void Face(Vector3 d)
    {
        Stick(d.normalized * 0.1f);
        Engine.Run(3);
        Stick(Vector3.zero);
        Engine.Run(3);
    }

    // The cabinet's stick: toward a direction on the ground (full tilt for a longer one), or let go.
    static void Stick(Vector3 d) => IOBehaviour.Main.SetInput(Vector2InputType.Move, d.sqrMagnitude <= 1f ? new Vector2(d.x, d.z) : new Vector2(d.x, d.z) / new Vector3(d.x, 0, d.z).magnitude);

    static void Press(BooleanInputType button)
    {
        IOBehaviour.Main.SetInput(button, true);
        Engine.Step();
        IOBehaviour.Main.SetInput(button, false);
    }

    // Steers the client's unit toward a point, dashing as its gauge allows, until it is within reach (or the frame limit).
    static void SteerTo(Match m, Func<Vector3> goal, float reach, int maxFrames)
    {
        int frame = 0;
        RunUntil(() =>
        {
            var d = goal() - m.Me.Rigidbody.position;
            d.y = 0f;
            bool there = d.magnitude <= reach;
            Stick(there ? Vector3.zero : d);
            IOBehaviour.Main.SetInput(BooleanInputType.BoostButton, !there && frame++ % 30 == 0);
            return there;
        }, maxFrames, paced: false);
        Stick(Vector3.zero);
        IOBehaviour.Main.SetInput(BooleanInputType.BoostButton, false);
    }

    static IBattlePlayerUnit Nearest(Match m, bool enemy) => m.Units.Where(u => u != m.Me && !u.TeamMember.IsDown && (u.TeamMember.Team != m.Me.TeamMember.Team) == enemy)
        .OrderBy(u => (u.Rigidbody.position - m.Me.Rigidbody.position).sqrMagnitude).First();

    // The client's chaser runs down the nearest runners with the stick and dash until the runners' downs are used up; while
    // it may not down one, it keeps four units behind.
    static void Hunt(Match m, int maxFrames, Func<bool> mayDown = null)
    {
        int frame = 0;
        RunUntil(() =>
        {
            if (m.Stores.BattleTeamStore.DownRemain == 0 || m.Stores.RuleJudgements.Phase.IsOverBattle) return true;
            var d = Nearest(m, true).Rigidbody.position - m.Me.Rigidbody.position;
            bool down = mayDown?.Invoke() ?? true;
            Stick(down || d.magnitude > 4f ? d : -d);
            IOBehaviour.Main.SetInput(BooleanInputType.BoostButton, down && frame++ % 30 == 0);
            return false;
        }, maxFrames, paced: false);
        Stick(Vector3.zero);
    }

    // What a run prints as errors: the engine prints a script's exception and goes on.
    static string ErrorsOf(Action run)
    {
        var errors = new System.IO.StringWriter();
        var stderr = Console.Error;
        Console.SetError(errors);
        try { run(); }
        finally { Console.SetError(stderr); }
        return errors.ToString();
    }

    static Transform Point(Match m, ChargePoint.ChargeSpeed speed) =>
        m.Stage.ChargePoints.Select(p => p.Transform).First(t => t.GetComponent<ChargePoint>().Speed == new[] { 0.05f, 0.1f, 0.2f }[(int)speed]);

    // A single play in the networking sub-scene as UJKGameRoot adds it, on cabinet inputs alone: the client's runner
    // steers onto the stage's fast charge point under a signboard (hidden from the CPU chasers) and raises its team's key;
    // the full key opens the escape gate, the runner reaches it and escapes: the battle ends with its team the winner, the
    // win ending played, the result handed on as UJKGameRoot waits for it and the battle scene unloaded; no exception.
    [Fact]
    public void SingleBattleRunsToResultWithWinner()
    {
        Assert.Equal("", ErrorsOf(() =>
        {
            var m = StartBattle(runFirst: true);
            IResultInfo result = null;
            bool ended = false;
            m.Hub.GameMasterPresenterEventHub.OnSyncResult += ri => result = ri;
            m.Hub.GameMasterPresenterEventHub.OnGameMasterEnd += () => ended = true;
            Assert.Contains("BattleMlapi", LoadedScenes());
            Assert.Equal(5, m.Units.Count(u => u.IsCpu));
            Assert.Equal(GameConstants.Role.Hito, m.Me.TeamMember.Role);
            var hud = UnityEngine.Object.FindObjectOfType<GameUIEventReceiver>();
            // The HUD's characters are the lobby's members: the player's own and the CPUs'.
            Assert.All(m.Stores.MatchingStore.Players.Select((p, i) => $"character {i} {p.PlayerData.CharaId} {p.PlayerData.Name} {MasterDataManager.GetInstance().Shogo.GetShogoData(p.PlayerData.TitleId).name}"),
                c => Assert.Contains(c, hud.Log));
            var keys = m.Stores.MasterKeyStore;
            var gate = m.Stage.EscapeButton;
            var point = Point(m, ChargePoint.ChargeSpeed.Fast);

            SteerTo(m, () => point.position, 0.1f, 60 * 20);
            RunUntil(() => keys.MasterKeyPower(BattleTeamDefs.EntryTeam.TeamA) > 0, 60);
            Assert.True(m.Stores.PlayerKeyPowerStore.IsCharging(0));
            Assert.False(((EscapeButton)gate).IsEnable);
            RunUntil(() => keys.IsFull(BattleTeamDefs.EntryTeam.TeamA), 60 * 60, paced: false);
            Assert.True(((EscapeButton)gate).IsEnable);
            Assert.False(m.Me.TeamMember.IsDown);
            SteerTo(m, () => gate.Transform.position, 0.5f, 60 * 20);
            RunUntil(() => ended, 60 * 30);

            Assert.Equal(0, ((EscapeButtonStore)m.Stores.EscapeButtonStore).ServerGetFirstEscapeEntryNumber());
            Assert.True(ended);
            Assert.False(result.IsDraw);
            Assert.Equal(BattleSettlement.WIN, result.GetBattleSettlement(GameConstants.Team.A));
            Assert.Equal(GameConstants.WINTYPE.WIN, hud.EndWinType);
            Engine.Run(5);
            Assert.Equal(GameMainPhaseDefine.Phase.ExBattleResult, m.Stores.PhaseStore.Phase);
            Assert.DoesNotContain("BattleMlapi", LoadedScenes());
        }));
    }

    // Floor 102 chosen in SakasamaMatchSelect, the single play through the lobby as UJKGameRoot starts it: the
    // battle's store holds the floor's rules, which apply at Go (rule 1 gives the opponents 0.2 x 1000 key), the CPUs
    // play at the floor's levels, and the result carries the floor's result; the Result scene returns and saves the floor
    // cleared solo when the client's runner fills its key at the fast charge point and escapes through the gate, and
    // leaves it uncleared when the client stands still and loses; no exception.
    [Fact]
    public void TowerFloorPlaysThroughToItsSavedResult()
    {
        foreach (bool win in new[] { true, false })
        {
            Engine.Reset();
            Assert.Equal("", ErrorsOf(() =>
            {
                var m = StartBattle(runFirst: win, floor: 102);
                IResultInfo result = null;
                m.Hub.GameMasterPresenterEventHub.OnSyncResult += ri => result = ri;
                var sakasama = m.Stores.SakasamaDataStore;
                var keys = m.Stores.MasterKeyStore;
                Assert.Equal((1, 0.2f, 2, 0.5f), (sakasama.GetRuleID(0), sakasama.GetRuleRate(0), sakasama.GetRuleID(1), sakasama.GetRuleRate(1)));
                Assert.Equal(ISakasamaDataStore.RULE_STATUS.WORKING, sakasama.GetRuleStatus(0));
                Assert.Equal(200, keys.MasterKeyPower(BattleTeamDefs.EntryTeam.TeamB));
                var coms = MasterDataManager.GetInstance().ComParameter.param;
                Assert.All(m.Stores.MatchingStore.Players.Skip(1), p => Assert.Equal(2, coms.Single(c => c.id == p.PlayerData.ComId).thinkLevel));
                if (win)
                {
                    var point = Point(m, ChargePoint.ChargeSpeed.Fast);
                    SteerTo(m, () => point.position, 0.1f, 60 * 20);
                    RunUntil(() => keys.IsFull(BattleTeamDefs.EntryTeam.TeamA), 60 * 60, paced: false);
                    SteerTo(m, () => m.Stage.EscapeButton.Transform.position, 0.5f, 60 * 20);
                }
                RunUntil(() => result != null, 60 * 60 * 5, paced: false);
                Assert.Equal(win, result.GetBattleSettlement(GameConstants.Team.A) == BattleSettlement.WIN);
                Assert.Equal(102, result.SakasamaResult.FloorID);
                Assert.NotNull(ResultTests.RunResult(result, onFrame: f => IOBehaviour.Main.SetInput(BooleanInputType.Decision, f % 30 == 0)));
            }));
            Assert.Equal(win ? GameConstants.SakasamaFloorStatus.Single : GameConstants.SakasamaFloorStatus.CANCHALLENGE,
                ChaseGame.UserData.XrpcDataManager.Instance.UserPlay.GetSakasamaFloorStatus(102));
        }
    }

    // A tower floor's rules attach at the battle start: on floor 202, rule 4 adds rate x 1000 to the opponents' key
    // on each second of the clock, and rule 2 reports (RESULTED) once the opponents' key passes its rate x 1000.
    [Fact]
    public void TowerRulesChangeKeyPerTickAndReportStatus()
    {
        var m = Floor(202, Enumerable.Range(0, 6).ToArray());
        var keys = m.Stores.MasterKeyStore;
        var sakasama = m.Stores.SakasamaDataStore;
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

    // Role change: the client's chaser runs down the three runners with the stick and dash; the runners' last down readies
    // the change, the sub-phases run through the shutter, the roles swap, downs reset, every unit is back at a start point of
    // its new role and the battle goes on in Normal. The result info counts the change once, the downs and kills, the
    // assists of the chasers near a down, the chain of downs, each runner's survive time and each player's run distance.
    [Fact]
    public void RunnersDownedSwapRolesAndRespawn()
    {
        var m = StartBattle();
        var team = m.Stores.BattleTeamStore;
        Assert.Equal(GameConstants.Role.Oni, team.Member(0).Role);
        Assert.Equal(GameConstants.Role.Hito, team.Member(1).Role);
        var phases = new List<GameMainPhaseDefine.Phase>();
        m.Stores.PhaseStore.OnChange += (_, to) => phases.Add(to);
        Hunt(m, 60 * 60);
        Assert.Equal(0, team.DownRemain);
        RunUntil(() => phases.Contains(GameMainPhaseDefine.Phase.Normal), 60 * 180);

        Assert.Equal(new[] { GameMainPhaseDefine.Phase.RoleChange, GameMainPhaseDefine.Phase.BattleRoleChangeEnter, GameMainPhaseDefine.Phase.BattleRoleChanging,
            GameMainPhaseDefine.Phase.BattleRoleChangeExit, GameMainPhaseDefine.Phase.Normal }, phases);
        for (int i = 0; i < m.Units.Length; i++)
        {
            Assert.Equal(i % 2 == 0 ? GameConstants.Role.Hito : GameConstants.Role.Oni, team.Member(i).Role);
            Assert.False(team.Member(i).IsDown);
            var points = i % 2 == 0 ? m.Stage.GetterRespawnTransformList : m.Stage.ChaserRespawnTransformList;
            Assert.Contains(points, p => (p.position - m.Units[i].Rigidbody.position).sqrMagnitude < 1f);
        }
        Assert.Equal(BattleTeamStore.DownCountMax, team.DownRemain);
        var result = (ResultInfoStore)m.Stores.ResultInfoStore;
        Assert.Equal(1, result.RoleChangeCount);
        var players = result.ResultInfo.Players;
        Assert.Equal(3, players.Sum(p => p.KillGetterCount));
        Assert.Equal(3, players.Where((p, i) => i % 2 == 1).Sum(p => p.DownCount));
        Assert.True(players.Sum(p => p.AssistKillCount) > 0);
        Assert.True(players.Max(p => p.ChainCount) > 1);
        Assert.All(players.Where((p, i) => i % 2 == 1), p => Assert.True(p.MaxSurviveTime > 1f));
        Assert.All(players.Where((p, i) => i % 2 == 0), p => Assert.Equal(0f, p.MaxSurviveTime));
        Assert.All(players, p => Assert.True(p.RunDistance > 10));
    }

    // A tie when time runs out goes to overtime with its own clock; a tie after overtime goes to sudden death; a lead
    // when sudden death runs out settles the battle: with six players standing, only the client's runner steps onto the
    // fast charge point in sudden death, which its team then wins.
    [Fact]
    public void TieGoesToOvertimeThenSuddenDeathThenSettles()
    {
        var m = StartMatch(NetworkingModulesDataAccess.Mode.Single, Enumerable.Range(0, 6).ToArray(), teamARole: GameConstants.Role.Hito);
        IResultInfo result = null;
        m.Hub.GameMasterPresenterEventHub.OnSyncResult += ri => result = ri;
        var hud = UnityEngine.Object.FindObjectOfType<GameUIEventReceiver>();
        var phase = m.Stores.PhaseStore;
        RunUntil(() => phase.Phase == GameMainPhaseDefine.Phase.BattleOverTime && m.Stores.BattleTimerStore.TimeLeft > 20, 60 * 60 * 5, paced: false);
        Assert.Equal(BattleTimerStore.OverTime, m.Stores.BattleTimerStore.TimeLeft);

        RunUntil(() => phase.Phase == GameMainPhaseDefine.Phase.BattleSuddenDeath, 60 * 60, paced: false);
        Assert.Equal(BattleTimerStore.SuddenDeathTime, m.Stores.BattleTimerStore.TimeLeft);
        Assert.Null(result);
        Assert.Equal(0, m.Stores.MasterKeyStore.MasterKeyPower(BattleTeamDefs.EntryTeam.TeamA));

        var point = Point(m, ChargePoint.ChargeSpeed.Fast);
        SteerTo(m, () => point.position, 0.1f, 60 * 20);
        RunUntil(() => phase.Phase == GameMainPhaseDefine.Phase.ExBattleResult, 60 * 60, paced: false);
        Assert.NotNull(result);
        Assert.Equal(BattleSettlement.WIN, result.GetBattleSettlement(GameConstants.Team.A));
        Assert.Equal(GameConstants.WINTYPE.WIN, hud.EndWinType);
    }

    // In overtime the runners' last down finishes the overtime and the battle goes to its result; the roles do not change:
    // with six players standing, the client's chaser downs two runners, steps away until the tied time is up, then downs
    // the third in overtime.
    [Fact]
    public void LastDownInOvertimeEndsTheBattleWithoutRoleChange()
    {
        var m = StartMatch(NetworkingModulesDataAccess.Mode.Single, Enumerable.Range(0, 6).ToArray());
        IResultInfo result = null;
        m.Hub.GameMasterPresenterEventHub.OnSyncResult += ri => result = ri;
        var phase = m.Stores.PhaseStore;
        var team = m.Stores.BattleTeamStore;
        var phases = new List<GameMainPhaseDefine.Phase>();
        phase.OnChange += (_, to) => phases.Add(to);
        foreach (var runner in new[] { 1, 3 }) SteerTo(m, () => m.Units[runner].Rigidbody.position, 0.5f, 60 * 20);
        SteerTo(m, () => new Vector3(10, 0, -10), 0.5f, 60 * 20);
        Assert.Equal(1, team.DownRemain);
        RunUntil(() => phase.Phase == GameMainPhaseDefine.Phase.BattleOverTime, 60 * 60 * 4, paced: false);
        SteerTo(m, () => new Vector3(12, 0, 12), 0.5f, 60 * 20);
        SteerTo(m, () => m.Units[5].Rigidbody.position, 0.5f, 60 * 20);
        RunUntil(() => result != null, 60 * 30);

        Assert.NotNull(result);
        Assert.Equal(new[] { GameMainPhaseDefine.Phase.BattleOverTime, GameMainPhaseDefine.Phase.OverTimeFinished }, phases.Take(2));
        Assert.Equal(0, team.DownRemain);
        Assert.Equal(GameConstants.Role.Oni, team.Member(0).Role);
    }

    // The CPU chasers path to the client's runner, who stands still, reach it and down it.
    [Fact]
    public void CpuChaserRunsDownRunner()
    {
        var m = StartBattle(runFirst: true);
        var team = m.Stores.BattleTeamStore;
        Assert.Equal(GameConstants.Role.Hito, team.Member(0).Role);
        Assert.True(m.Units[1].IsCpu);
        Assert.Equal(GameConstants.Role.Oni, team.Member(1).Role);
        var me = m.Me.Rigidbody.position;
        Assert.True((Nearest(m, true).Rigidbody.position - me).magnitude > 10f);
        int downedBy = -1;
        team.OnDown += (killer, target, _) => { if (target == 0) downedBy = killer; };

        RunUntil(() => downedBy >= 0, 60 * 20);

        Assert.True(team.Member(0).IsDown);
        Assert.Equal(1, downedBy % 2);
        Assert.True(m.Units[downedBy].IsCpu);
        Assert.True((m.Units[downedBy].Rigidbody.position - me).magnitude <= BattlePlayerUnitRoot.CatchDistance + 0.5f);
    }

    // A CPU's think level comes from its master ComParameter row (the lobby fills the seats by ComId); it rises by one for
    // every 30 s of the playing phase.
    [Fact]
    public void CpuThinkLevelFromMasterRisesWithPhaseTime()
    {
        var m = StartBattle();
        var agents = m.Stores.SyncStageObjects.CpuManager.CpuAgents;
        int start = m.Stores.BattleTimerStore.TimeLeft;
        RunUntil(() => m.Stores.BattleTimerStore.TimeLeft == start - 1, 120);
        int[] levels() => agents.Skip(1).Select(a => a.CpuAgentBrain.ThinkLevel).ToArray();
        var master = Enumerable.Range(1, 5).Select(i => MasterDataManager.GetInstance().ComParameter.param
            .First(p => p.id == m.Stores.MatchingStore.Players[i].PlayerData.ComId).thinkLevel).ToArray();
        Assert.Equal(master, levels());

        RunUntil(() => m.Stores.BattleTimerStore.TimeLeft == start - 31, 60 * 40, paced: false);
        Assert.Equal(master.Select(l => Math.Min(l + 1, CpuPersonalityData.LevelMax)), levels());
    }

    // Items: the client's runner touches the stage's item boxes one by one; each closed box it touches with its hands
    // free gives it the box's item, and the action button uses it: a wall stands half a unit behind the runner for its
    // time, a smoke ball spawns a unit ahead of it and lasts 3 s.
    [Fact]
    public void ItemsFromBoxesUsedWithTheActionButton()
    {
        UnityEngine.Random.InitState(26);
        var m = StartBattle(runFirst: true);
        var items = (ItemDataStore)m.Stores.ItemDataStore;
        var body = m.Me.Rigidbody;
        var walls = UnityEngine.Object.FindObjectOfType<ItemWallObjectManager>().GetComponentsInChildren<ItemWallObject>();
        var smokes = UnityEngine.Object.FindObjectOfType<ItemSmokeObjectManager>().GetComponentsInChildren<ItemSmokeObject>();
        Assert.Equal(6, walls.Length);
        ItemWallObject wall = null;
        ItemSmokeObject smoke = null;
        foreach (var box in m.Stage.ItemBoxes.Select(b => b.Transform).Where(t => t.position.x > 0))
        {
            if (wall != null && smoke != null) break;
            SteerTo(m, () => box.position, 0.1f, 60 * 10);
            Engine.Step();
            var type = ServerItemJudgement.ItemTypeOf(items.PossessItem(0));
            Assert.Contains(type, new[] { GameConstants.ItemType.ITEM_WALL, GameConstants.ItemType.SMOKE_BALL });
            Press(BooleanInputType.AttackButton);
            RunUntil(() => items.PossessItem(0) == 0, 5);
            Assert.Equal(0, items.PossessItem(0));
            if (type == GameConstants.ItemType.ITEM_WALL && wall == null)
            {
                wall = Assert.Single(walls, w => w.IsActive);
                Assert.True((wall.transform.position - (body.position - body.transform.forward * 0.5f)).sqrMagnitude < 0.01f);
            }
            else if (type == GameConstants.ItemType.SMOKE_BALL && smoke == null)
            {
                smoke = Assert.Single(smokes, x => x.IsActive);
                Assert.True((smoke.transform.position - (body.position + body.transform.forward)).sqrMagnitude < 0.01f);
                Engine.Run(170);
                Assert.True(smoke.IsActive);
                Engine.Run(15);
                Assert.False(smoke.IsActive);
            }
        }
        Assert.NotNull(wall);
        Assert.NotNull(smoke);
        Assert.True(wall.IsActive);
        RunUntil(() => !wall.IsActive, 60 * 16, paced: false);
        Assert.False(wall.IsActive);
    }

    // A client leaving the host's battle hands its unit to its CPU agent: the unit becomes CPU, its input is the agent's
    // and the agent thinks; the battle goes on to Go without waiting for the lost client at its barriers.
    [Fact]
    public void DisconnectedClientBecomesCpu()
    {
        bool wasPlayer = false;
        var m = StartMatch(NetworkingModulesDataAccess.Mode.Host, new[] { 0, 3 }, beforeBattle: x => x.Stores.PhaseStore.OnChange += (_, to) =>
        {
            if (to != GameMainPhaseDefine.Phase.EntryDemoExit) return;
            wasPlayer = !x.Units[3].IsCpu && x.Stores.BattleTeamStore.Member(3).IsPlayer;
            x.NetDA.DisconnectClient(3);
            x.Hub.NetworkingModulesPresenterEventHub.OnClientDisconnected?.Invoke(3UL, 3);
        });
        var unit = m.Units[3];
        Assert.True(wasPlayer);
        Assert.Equal(GameMainPhaseDefine.Phase.Normal, m.Stores.PhaseStore.Phase);
        Assert.True(unit.IsCpu);
        Assert.False(m.Stores.BattleTeamStore.Member(3).IsPlayer);
        var agent = m.Stores.SyncStageObjects.CpuManager.CpuAgents[3];
        Assert.True(agent.CpuAgentBrain.IsEnable);
        Assert.Same(agent.CpuInput, unit.SyncUseCase.ChaseBattleInput);
        m.NetUseCase.Shutdown();
    }

    // A member who hides the name shows on the HUD to the others as its entry, with the first title; the client sees its own.
    [Fact]
    public void HudHidesTheNamesMembersHideFromTheOthers()
    {
        var m = StartMatch(NetworkingModulesDataAccess.Mode.Host, new[] { 0, 1 }, beforeBattle: x =>
        {
            foreach (var i in new[] { 0, 1 })
            {
                var data = PlayerData(i, true, 1);
                data.HideName = true;
                data.TitleId = 2;
                x.GameMasterUseCase.SetPlayerCustomize(i, data);
            }
        });
        var log = UnityEngine.Object.FindObjectOfType<GameUIEventReceiver>().Log;
        var titles = MasterDataManager.GetInstance().Shogo;
        Assert.Contains($"character 0 1 P0 {titles.GetShogoData(2).name}", log);
        Assert.Contains($"character 1 2 プレーヤー２ {titles.GetShogoData(1).name}", log);
        m.NetUseCase.Shutdown();
    }

    // The client's runner runs (dashing first) from the CPU chasers until its skill gauge is full, then turns back to meet the
    // nearest chaser and stands facing it once it is within reach.
    static IBattlePlayerUnit MeetChaser(Match m, float reach)
    {
        Stick(Vector3.right);
        Press(BooleanInputType.BoostButton);
        WaitForFullGauge(m);
        SteerTo(m, () => Nearest(m, true).Rigidbody.position, reach, 60 * 30);
        var chaser = Nearest(m, true);
        Face(chaser.Rigidbody.position - m.Me.Rigidbody.position);
        return chaser;
    }

    // Skills, delayed blasts: the pine bomb skill (character 3's own), pressed by the client's runner facing a CPU
    // chaser coming for it, drops 4 or 5 bombs ahead of it on every peer; the runner dashes away, and 2 s later the bombs
    // blow up: the blast reaching the chaser on the runner's heels downs it, credited to the user.
    [Fact]
    public void PineBombBlastDownsChaserAhead()
    {
        var m = StartBattle(chara: 3, runFirst: true);
        int downedBy = -1;
        var chaser = MeetChaser(m, 12f);
        m.Stores.BattleTeamStore.OnDown += (killer, target, _) => { if (target == chaser.EntryNumber) downedBy = killer; };
        Press(BooleanInputType.SkillButton);
        Engine.Run(2);
        var bombs = UnityEngine.Object.FindObjectsOfType<PineBomb>().Where(b => b.ActEntryNumber == 0).ToArray();
        Assert.InRange(bombs.Length, 4, 5);
        Assert.All(bombs, b => Assert.True((b.transform.position - m.Me.Rigidbody.position).magnitude < 9f));
        Stick(m.Me.Rigidbody.position - chaser.Rigidbody.position);
        Press(BooleanInputType.BoostButton);
        Engine.Run(100);
        Assert.Equal(-1, downedBy);

        RunUntil(() => downedBy >= 0, 60);
        Assert.Equal(0, downedBy);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<PineBomb>());
    }

    // Skills, area attacks: Tsubaki's invide picks the runner ahead, warns over it, and 0.8 s later its hit area downs
    // the runner, credited to the user.
    [Fact]
    public void TsubakiInvideDownsTheRunnerAhead()
    {
        var m = StartSkillBattle((int)GameConstants.SkillType.Mei_Skill_2, 3f);
        int downedBy = -1;
        m.Stores.BattleTeamStore.OnDown += (killer, target, _) => { if (target == 1) downedBy = killer; };

        Press(BooleanInputType.SkillButton);
        Engine.Run(2);
        var area = Assert.Single(UnityEngine.Object.FindObjectsOfType<TsubakiInvide>(), a => a.ActivatePlayerEntryNumber == 0);
        Assert.Equal(1, area.TargetPlayerEntryNumber);
        Engine.Run(40);
        Assert.Equal(-1, downedBy);
        RunUntil(() => downedBy >= 0, 30);
        Assert.Equal(0, downedBy);
        Engine.Run(20);
        Assert.Equal(-1, area.ActivatePlayerEntryNumber);
        Assert.True(area.transform.Find("OmenObj").gameObject.activeSelf);
        Engine.Run(70);
        Assert.False(area.transform.Find("OmenObj").gameObject.activeSelf);
    }

    // Tsubaki's target: the nearest runner that is within 8 m or within 30 degrees ahead; with none such, the nearest. The
    // runners stand at their starts (20, 0, 0), (20, 0, 3) and (20, 0, 6); the client steers round them and casts from where
    // it stands, facing the way it turned, each time its gauge is full again.
    [Fact]
    public void TsubakiTargetsNearestRunnerCloseOrAhead()
    {
        var m = StartMatch(NetworkingModulesDataAccess.Mode.Single, Enumerable.Range(0, 6).ToArray(), (int)GameConstants.SkillType.Mei_Skill_2);
        int target(Vector3 at, Vector3 facing)
        {
            SteerTo(m, () => at, 0.02f, 60 * 20);
            Face(facing);
            WaitForFullGauge(m);
            Press(BooleanInputType.SkillButton);
            TsubakiInvide area() => UnityEngine.Object.FindObjectsOfType<TsubakiInvide>().SingleOrDefault(a => a.ActivatePlayerEntryNumber == 0);
            RunUntil(() => area() != null, 10);
            return area().TargetPlayerEntryNumber;
        }

        SteerTo(m, () => new Vector3(29, 0, -10), 0.5f, 60 * 20);
        Assert.Equal(1, target(new Vector3(29, 0, 3), new Vector3(-9, 0, -6)));
        Assert.Equal(3, target(new Vector3(29, 0, 3), Vector3.right));
        Assert.Equal(5, target(new Vector3(20, 0, 12), Vector3.forward));
    }

    // Watermelon land mine: laid under its user (a runner, its own skill here) facing a CPU chaser coming for it, it arms once
    // the user has stepped back off it; the chaser touches the armed mine, breaks it and the blast downs the chaser,
    // credited to the mine's owner.
    [Fact]
    public void LandMineArmsWhenSteppedOffThenBlastsChaser()
    {
        var m = StartMatch(NetworkingModulesDataAccess.Mode.Single, new[] { 0 }, (int)GameConstants.SkillType.Lemon_Skill_3, GameConstants.Role.Hito);
        int downedBy = -1;
        var chaser = MeetChaser(m, 10f);
        m.Stores.BattleTeamStore.OnDown += (killer, target, _) => { if (target == chaser.EntryNumber) downedBy = killer; };
        var at = m.Me.Rigidbody.position;
        Press(BooleanInputType.SkillButton);
        Engine.Run(2);
        var mine = Assert.Single(UnityEngine.Object.FindObjectsOfType<WaterMelonLandMine>(), x => x.ActEntryNumber == 0);
        var armed = mine.transform.Find("attackableCol").gameObject;
        Assert.True((mine.transform.position - at).magnitude < 0.5f);
        Assert.False(armed.activeSelf);
        SteerTo(m, () => at + (at - chaser.Rigidbody.position).normalized * 2f, 0.1f, 60);
        Assert.True(armed.activeSelf);
        Assert.Equal(-1, downedBy);

        RunUntil(() => downedBy >= 0, 60 * 5);
        Assert.Equal(0, downedBy);
        Assert.False(mine.gameObject.activeSelf);
    }

    static IEnumerable<string> LoadedScenes()
    {
        for (int i = 0; i < SceneManager.sceneCount; i++) yield return SceneManager.GetSceneAt(i).name;
    }
}
