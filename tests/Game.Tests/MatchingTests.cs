using System;
using System.Linq;
using ChaseGame;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class MatchingTests
{
    public MatchingTests()
    {
        Engine.Reset();
        UJKAudio.UnloadAll(null);
        MasterDataManager.LoadMasterData();
        SystemDataManager.Instance.GetSystemData(null);
        // As the mode select leaves them for a nationwide play on a cabinet not hosting local matches.
        ModeSelectScene.isLocalMatch = false;
        MatchingMLAPI.MenuIsHost = false;
        ChaseGame.UserData.XrpcDataManager.Instance.UserCustomize.SetSelectMode(GameConstants.Mode.Zenkoku);
    }

    // Single play up to the match fix, by touches on the mode screen's single button and the ready screen's button; the stage
    // fixed and the stores.
    static (string stage, IGameMainDataStores stores) FixSingleMatch()
    {
        SceneLoader.LoadSceneAsync("NetworkingMLAPI", LoadSceneMode.Additive);
        Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<SelectMatchMakeModePresenter>() != null, 60));
        var stores = UnityEngine.Object.FindObjectOfType<NetworkingEventHub>().GameMasterDataAccessEventHub.GameMainDataStores;
        string fixedStage = null;
        stores.MatchingStore.OnMatchMakeFix += (id, stage, human, a, b) => fixedStage = stage;
        Touch("SinglePlayButton");
        Assert.True(RunUntil(() => stores.PhaseStore.Phase == GameMainPhaseDefine.Phase.Lobby, 600));
        Touch("FNormalReady");
        Assert.True(RunUntil(() => fixedStage != null, 8000));
        return (fixedStage, stores);
    }

    // Of the stages, only the one played has its battle music loaded.
    static void AssertOwnMusic(string stage) => Assert.All(MasterDataManager.GetInstance().StageData.param,
        s => Assert.Equal(s.stageName == stage, UJKAudio.IsLoaded(s.hitoBgmLabel) && UJKAudio.IsLoaded(s.oniBgmLabel)));

    // A touch on a button the scene shows, found by its object's name.
    internal static void Touch(string button)
    {
        var b = UnityEngine.Object.FindObjectsOfType<Button>().Single(x => x.name == button);
        Assert.True(b.interactable);
        b.onClick.Invoke();
    }

    static bool RunUntil(Func<bool> done, int frames)
    {
        for (int i = 0; i < frames && !done(); i++)
        {
            Engine.Step();
            System.Threading.Thread.Sleep(1);
        }
        return done();
    }

    // The player touches "single" on the mode screen, changes role in the lobby and touches ready; the lobby root fills
    // the empty seats with CPUs, makes the teams, chooses one of the play stages, loads that stage's own music, fixes the
    // match and shows both teams on the VS panels.
    [Fact]
    public void SinglePlayLobbyFillsWithCpusAndFixesTheMatch()
    {
        SceneLoader.LoadSceneAsync("NetworkingMLAPI", LoadSceneMode.Additive);
        Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<SelectMatchMakeModePresenter>() != null, 60));
        var hub = UnityEngine.Object.FindObjectOfType<NetworkingEventHub>();
        var stores = hub.GameMasterDataAccessEventHub.GameMainDataStores;
        string fixedStage = null; int humans = -1;
        stores.MatchingStore.OnMatchMakeFix += (id, stage, human, a, b) => { fixedStage = stage; humans = human; };
        Touch("SinglePlayButton");
        Assert.True(RunUntil(() => stores.PhaseStore.Phase == GameMainPhaseDefine.Phase.Lobby, 600));
        Assert.True(hub.NetworkingModulesDataAccess.IsSingle);

        // In the lobby the player changes role, through the server.
        var role = stores.BattleTeamStore.Member(0).Role;
        Touch("FChangeRoleButton");
        Assert.True(RunUntil(() => stores.BattleTeamStore.Member(0).Role != role, 10));

        Touch("FNormalReady");
        Assert.True(RunUntil(() => fixedStage != null, 8000));
        Assert.Contains(fixedStage, SystemDataManager.Instance.PlayStage.stage_data.Select(s => s.stage_id));
        AssertOwnMusic(fixedStage);
        Assert.Equal(1, humans);
        var players = stores.MatchingStore.Players.Select(p => p.PlayerData).ToArray();
        Assert.True(players[0].IsHuman);
        Assert.All(players.Skip(1), p => Assert.Equal("COM", p.GroupId));
        // The CPUs come from the candidates within one rank of the player's, never with the player's own character.
        Assert.All(players.Skip(1), p => Assert.InRange((int)p.MatchingRank, (int)players[0].MatchingRank - 1, (int)players[0].MatchingRank + 1));
        Assert.All(players.Skip(1), p => Assert.NotEqual(players[0].CharaId, p.CharaId));
        var teams = Enumerable.Range(0, 6).Select(i => stores.BattleTeamStore.Member(i).Team).ToArray();
        Assert.Equal(3, teams.Count(t => t == BattleTeamDefs.EntryTeam.A));
        Assert.Equal(3, teams.Count(t => t == BattleTeamDefs.EntryTeam.B));

        // The VS panels of both teams show their members.
        var panels = UnityEngine.Object.FindObjectsOfType<MatchingMLAPIViewVsMember>();
        Assert.Equal(6, panels.Length);
        Assert.True(RunUntil(() => panels.All(v => v.GetComponent<Animator>().GetBool("in")), 600));
        // Each panel shows its member's name, title and skills, the CPUs' included.
        string Shown(MatchingMLAPIViewVsMember v, string field) => ((TMPro.TMP_Text)typeof(MatchingMLAPIViewVsMember)
            .GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(v)).text;
        var master = MasterDataManager.GetInstance();
        Assert.Equal(players.Select(p => $"{p.Name}/{master.Shogo.GetShogoData(p.TitleId).name}/{master.SkillData.GetSkillData(p.USkillId).name}/{master.SkillData.GetSkillData(p.CSkillId).name}").OrderBy(x => x),
            panels.Select(v => $"{Shown(v, "m_NameText")}/{Shown(v, "m_TitleText")}/{Shown(v, "m_Skill1")}/{Shown(v, "m_Skill2")}").OrderBy(x => x));
    }

    // Started with the server flag, the root loads the master data and runs local match rounds with no client: the lobby
    // fills with CPUs, the match is fixed, the battle loads and plays among the CPUs to its result, and the loop starts the
    // next round.
    [Fact]
    public void HeadlessServerFillsTheLobbyWithCpusAndStartsTheRound()
    {
        CommandLineArgument.Args = new[] { "player", "-server" };
        try
        {
            new GameObject("UJKGameRoot").AddComponent<UJKGameRoot>();
            NetworkingEventHub hub = null;
            Assert.True(RunUntil(() => (hub = UnityEngine.Object.FindObjectOfType<NetworkingEventHub>())?.GameMasterDataAccessEventHub?.GameMainDataStores != null, 120));
            var stores = hub.GameMasterDataAccessEventHub.GameMainDataStores;
            string fixedStage = null; int humans = -1;
            stores.MatchingStore.OnMatchMakeFix += (id, stage, human, a, b) => { fixedStage = stage; humans = human; };
            IResultInfo result = null;
            hub.GameMasterPresenterEventHub.OnSyncResult += ri => result = ri;
            Assert.True(RunUntil(() => SceneManager.GetSceneByName("BattleMlapi").isLoaded, 8000));
            Assert.True(hub.NetworkingModulesDataAccess.IsServer);
            Assert.Equal((0, "Shibuya01"), (humans, fixedStage));
            Assert.All(stores.MatchingStore.Players, p => Assert.Equal("COM", p.PlayerData.GroupId));

            Assert.True(RunUntil(() => stores.PhaseStore.Phase == GameMainPhaseDefine.Phase.Normal, 600));
            Assert.All(stores.BattlePlayerUnitRoot.BattlePlayerUnits, u => Assert.True(u.IsCpu));
            // The CPUs play the round out, through overtime and sudden death on a tie.
            Assert.True(RunUntil(() => result != null, 60 * 60 * 10));

            // The round ends: the networking sub-scene goes, and the next round's comes with new stores.
            Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<NetworkingEventHub>() is var next && next != null && next != hub
                && next.GameMasterDataAccessEventHub.GameMainDataStores is { } s && s != stores && s.PhaseStore.Phase >= GameMainPhaseDefine.Phase.ExMatchingInit, 60 * 30));
            Assert.False(SceneManager.GetSceneByName("BattleMlapi").isLoaded);
        }
        finally
        {
            CommandLineArgument.Args = Environment.GetCommandLineArgs();
        }
    }

    // The mode screen's global button joins, as a client, the host listening at the address the setting names.
    [Fact]
    public void GlobalMatchJoinsTheHostAtTheAddressSetting()
    {
        var host = new NetworkingModulesUseCase(new NetworkingModulesPresenterEvent(), new GameObject("host").AddComponent<NetworkingModulesDataAccess>());
        host.Start(NetworkingModulesDataAccess.Mode.Host, NetworkingsCommandLineArgs.ServerAddress);
        SceneLoader.LoadSceneAsync("NetworkingMLAPI", LoadSceneMode.Additive);
        Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<SelectMatchMakeModePresenter>() != null, 60));
        var net = UnityEngine.Object.FindObjectOfType<NetworkingEventHub>().NetworkingModulesDataAccess;
        Touch("GlobalMatchButton");
        Assert.True(RunUntil(() => net.IsClient, 60));
        Assert.Equal(1, net.MyEntryNumber);
        host.Shutdown();
    }

    static BattleTeamDefs.EntryTeam[] MakeUp(params (string group, int power)[] entries)
    {
        var g = new MatchingMlapiMatchingGroup();
        for (int i = 0; i < entries.Length; i++) g.SetSetting(i, entries[i].group, entries[i].power);
        g.MakeUp();
        return g.Teams;
    }

    // Team making keeps a group together on one team, spills a group of more than three onto the other team, and never puts more
    // than three on a team.
    [Fact]
    public void MakeUpKeepsGroupsTogetherWithAtMostThreeATeam()
    {
        var teams = MakeUp(("none", 100), ("circle1", 100), ("COM", 100), ("circle1", 100), ("COM", 100), ("none", 100));
        Assert.Equal(teams[1], teams[3]);
        Assert.Equal(3, teams.Count(t => t == BattleTeamDefs.EntryTeam.A));

        teams = MakeUp(("circle2", 100), ("circle2", 100), ("circle2", 100), ("circle2", 100), ("COM", 100), ("COM", 100));
        Assert.Equal(3, teams.Take(4).Count(t => t == teams[0]));
        Assert.Equal(3, teams.Count(t => t == BattleTeamDefs.EntryTeam.B));
    }

    // With more than three players outside "COM" the ungrouped ones are balanced by power: the strongest and the weakest
    // play together against the two in between.
    [Fact]
    public void MakeUpBalancesUngroupedPlayersByPower()
    {
        var teams = MakeUp(("none", 400), ("none", 300), ("none", 200), ("none", 100), ("COM", 0), ("COM", 0));
        Assert.Equal(teams[0], teams[3]);
        Assert.Equal(teams[1], teams[2]);
        Assert.NotEqual(teams[0], teams[1]);
        Assert.Equal(3, teams.Count(t => t == BattleTeamDefs.EntryTeam.A));
    }

    // Practice: the stage chosen for it is played, with its own music (one the practice list lacks falls back to Shibuya01),
    // and the CPUs think at the level chosen for it.
    [Fact]
    public void PracticePlaysTheChosenStageAndCpuLevelOrFallsBackToAKnownStage()
    {
        foreach (var (chosen, played) in new[] { ("Harbor01", "Harbor01"), ("Nowhere01", "Shibuya01") })
        {
            Engine.Reset();
            UJKAudio.UnloadAll(null);
            ChaseGame.UserData.XrpcDataManager.Instance.UserCustomize.SetSelectMode(GameConstants.Mode.Practice);
            UJKGameRoot.AddPracticeSettings();
            Engine.Step();
            var settings = UnityEngine.Object.FindObjectOfType<PracticeSettings>();
            settings.CPULv = 3;
            settings.StageID = chosen;
            var (stage, stores) = FixSingleMatch();
            Assert.Equal(played, stage);
            AssertOwnMusic(stage);
            var comParams = MasterDataManager.GetInstance().ComParameter.param;
            Assert.All(stores.MatchingStore.Players.Skip(1), p => Assert.Equal(3, comParams.First(c => c.id == p.PlayerData.ComId).thinkLevel));
        }
    }
}
