using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ChaseGame;
using ChaseGame.UserData;
using GameServer;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class ResultTests
{
    public ResultTests()
    {
        Engine.Reset();
        UnityEngine.SceneManagement.SceneManager.ReferencedAsset = MasterTable;
    }

    // A scene's reference to a master model resolves to the loaded master table, as the player points it.
    internal static object MasterTable(System.Type t) =>
        typeof(MasterDataManager).GetFields().FirstOrDefault(f => !f.IsStatic && f.FieldType == t)?.GetValue(MasterDataManager.GetInstance());

    // Runs a coroutine on a helper object until it ends (or the frame limit).
    internal static void RunCo(IEnumerator co, int maxFrames = 60 * 10)
    {
        var done = false;
        var host = new GameObject("co").AddComponent<SceneStackBase>();
        host.StartCoroutine(Wrap(co, () => done = true));
        for (int i = 0; i < maxFrames && !done; i++) Engine.Step();
        Assert.True(done);
        Object.Destroy(host.gameObject);
    }

    static IEnumerator Wrap(IEnumerator co, System.Action end) { yield return co; end(); }

    // The state the entry leaves: a registered card checked in on the server stand-in, the system data loaded,
    // a new player's user data, and the mode chosen in mode select.
    internal static void EnterCard(GameConstants.Mode mode, string card = "E004010000000777")
    {
        XrpcServer.Reset();
        var rec = XrpcServer.Register(card, "1357");
        UJKPlaySession.Startup(new CardUid(CardUid.CardType.FeliCa, card));
        UJKPlaySession.Instance.SetEntryResult(UJKPlaySession.Instance.cardUid, false, true, rec.refid, rec.dataid, false);
        var got = false;
        SystemDataManager.Instance.GetSystemData(_ => got = true);
        for (int i = 0; i < 60 && !got; i++) Engine.Step();
        RunCo(XrpcDataManager.Instance.CoCheckIn());
        XrpcDataManager.Instance.SetNewData();
        XrpcDataManager.Instance.UserCustomize.SetSelectMode(mode);
    }

    // A 3-on-3 battle's result as the battle's result info store fixes it: the client player is entry 0 on team A.
    internal static ResultInfo MakeBattle(int keysA, int keysB, params (int kills, int chain, int keyPower)[] players)
    {
        var stores = new GameMainDataStores();
        stores.MatchingStore.MatchMakeFix(7, "Shibuya01", 2, GameConstants.Role.Hito, GameConstants.Role.Oni);
        for (int i = 0; i < 6; i++) stores.BattleTeamStore.SetTeam(i, i < 3 ? BattleTeamDefs.EntryTeam.TeamA : BattleTeamDefs.EntryTeam.TeamB);
        stores.BattleTeamStore.ServerChangeRole(GameConstants.Role.Hito, GameConstants.Role.Oni);
        stores.MasterKeyStore.DirectChargePower(BattleTeamDefs.EntryTeam.TeamA, keysA);
        stores.MasterKeyStore.DirectChargePower(BattleTeamDefs.EntryTeam.TeamB, keysB);
        var store = (ResultInfoStore)stores.ResultInfoStore;
        store.OnServerFixedUpdate();
        for (int i = 0; i < 6; i++)
        {
            var p = store.ResultInfo.Players[i];
            var (kills, chain, key) = i < players.Length ? players[i] : (0, 0, 0);
            p.Name = "P" + i; p.CharacterId = 1; p.IsCom = i > 1;
            p.KillGetterCount = kills; p.ChainCount = chain; p.ChargedKeyPower = key;
        }
        store.FixResult();
        return store.ResultInfo;
    }

    internal static Dictionary<string, object> RunResult(IResultInfo info, int maxFrames = 60 * 200, System.Action<int> onFrame = null)
    {
        Dictionary<string, object> ret = null;
        var root = new GameObject("UJKGameRoot").AddComponent<SceneStackBase>();
        root.StartCoroutine(root.co_scene_stack("Result", info, ud => ret = ud.sceneReturn as Dictionary<string, object>, () => { }));
        int f = 0;
        for (; f < maxFrames && ret == null; f++) { onFrame?.Invoke(f); Engine.Step(); }
        return ret;
    }

    // The result on a won ranked battle returns CP, MVP and experience, and saves the level-up, the matching rank and the view mode.
    [Fact]
    public void ResultReturnsCpMvpExpAndSavesLevelAndRank()
    {
        EnterCard(GameConstants.Mode.SOLO_MODE);
        var play = XrpcDataManager.Instance.UserPlay;
        play.SetMatchingRank(GameConstants.MatchingRank.RANK_0001, 80);
        var info = MakeBattle(300, 200, (3, 4, 100), (1, 0, 50));
        XrpcDataManager.Instance.UserCustomize.ResultShow = ResultShowMode.SIMPLE;
        // a coin during the team result switches the plates to the detail view
        var ret = RunResult(info, onFrame: f => IOBehaviour.Main.SetInput(BooleanInputType.COIN, f == 180));
        Assert.NotNull(ret);
        Assert.Equal(ResultShowMode.DETAIL, XrpcDataManager.Instance.UserCustomize.ResultShow);
        Assert.Equal(100, ret["ContributePoint"]);
        Assert.Equal(true, ret["mvp"]);
        Assert.Equal(0, ret["mvpEntryNumber"]);
        Assert.Equal("Shibuya01", ret["StageId"]);
        // win 150 + CP/2 50, medals: win 30, kills 20, chain 15
        Assert.Equal(new[] { "MEDL00000001", "MEDL00000002", "MEDL00000004" }, ((List<MedalDataParam>)ret["medals"]).Select(m => m.medalID));
        Assert.Equal(265, ret["Exp"]);
        Assert.Equal(3, XrpcDataManager.Instance.CharaCustomize.GetLevel(1));
        Assert.Equal(2, XrpcDataManager.Instance.CharaCustomize.GetLevelBonus(1));
        // deviation 40 gains 10, a win at rank 1 adds 20: 80 + 30 passes 100, so rank 2 with the gauge at 50
        Assert.Equal((GameConstants.MatchingRank.RANK_0002, 50), (play.MatchingRank, play.MatchExp));
        Assert.Equal(100, XrpcDataManager.Instance.RankingData.Point);
    }

    // Missions: the result's ranked play completes the first page, whose reward is granted; the page then counts as
    // rewarded once the play is saved, and the next result grants nothing more.
    [Fact]
    public void ResultGrantsCompletedMissionPageOnce()
    {
        EnterCard(GameConstants.Mode.SOLO_MODE);
        var missions = XrpcDataManager.Instance.MissionData;
        missions.AddMissionTypeCount(MissionParam.MISSION_TYPE.SOLO_PLAY, 2);
        missions.AddMissionTypeCount(MissionParam.MISSION_TYPE.SKILL_SET_NUM, 5);
        missions.AddMissionTypeCount(MissionParam.MISSION_TYPE.COORDINATE_TAKE, 1);
        Assert.NotNull(RunResult(MakeBattle(300, 200, (3, 4, 100))));
        Assert.True(missions.IsAllClear(1));
        Assert.True(XrpcDataManager.Instance.PossessionData.GetShogoPossession(2));
        RunCo(XrpcDataManager.Instance.CoSaveAll(false));
        Assert.True(missions.GetAllCleared(1));
        Assert.False(missions.IsAllClear(2));
    }

    // MVP: highest CP, then the winning side, then key power, then the lower entry number.
    [Fact]
    public void MvpTieBreaks()
    {
        EnterCard(GameConstants.Mode.Local);
        Assert.Equal(3, RunResult(MakeBattle(100, 200, (5, 0, 0), (0, 0, 0), (0, 0, 0), (5, 0, 0)))["mvpEntryNumber"]);
        Assert.Equal(1, RunResult(MakeBattle(200, 100, (10, 0, 0), (10, 0, 2)))["mvpEntryNumber"]);
        Assert.Equal(0, RunResult(MakeBattle(200, 100, (10, 0, 0), (10, 0, 0)))["mvpEntryNumber"]);
    }

    static PlayReward Reward(ResultInfo info, int cp, GameConstants.Mode mode, params int[] medalExp) =>
        new PlayReward(info, medalExp.Select(e => new MedalDataParam { exp = e }), info.Players[0], cp, mode);

    // Experience: win 150 / loss 100 / draw 0, plus CP/2, medals added, capped at 999 before the ball and the bonus; tower mode is a flat 250.
    [Fact]
    public void ExperienceRulesCapsAndTowerMode()
    {
        var won = MakeBattle(200, 100);
        var lost = MakeBattle(100, 200);
        var draw = MakeBattle(100, 100);
        Assert.Equal(200, Reward(won, 100, GameConstants.Mode.Zenkoku).TotalExperience);
        Assert.Equal(125, Reward(lost, 50, GameConstants.Mode.Zenkoku).TotalExperience);
        Assert.Equal(40, Reward(draw, 81, GameConstants.Mode.Zenkoku, 0).TotalExperience);
        Assert.Equal(999, Reward(won, 100, GameConstants.Mode.Zenkoku, 500, 400).TotalExperience);
        Assert.Equal(250, Reward(lost, 0, GameConstants.Mode.SAKASAMA_TOWER, 100).TotalExperience);
        Assert.Equal(2997, Reward(won, 100, GameConstants.Mode.Zenkoku, 900).ApplyBonus(true, 150));
        Assert.Equal(200, Reward(won, 100, GameConstants.Mode.Zenkoku).ApplyBonus(false, 50));
    }

    static (int rank, int exp, int shownRank, int shownExp) UpdateRank(int rank, int exp, int cp, BattleSettlement result, int allyComs = 0, int rivalComs = 0, bool burst = false)
    {
        XrpcDataManager.Instance.UserPlay.SetMatchingRank((GameConstants.MatchingRank)rank, exp);
        ResultUpdateRank.UpdateRank(cp, out _, out _, out var shownRank, out var shownExp, result, allyComs, rivalComs, burst, false);
        var play = XrpcDataManager.Instance.UserPlay;
        return ((int)play.MatchingRank, play.MatchExp, shownRank, shownExp);
    }

    // Matching rank: the gain table by deviation and outcome, COM scaling, a winner never loses, rank up/down at the gauge limits, the season border at 13.
    [Fact]
    public void MatchingRankGainAndLossLimits()
    {
        EnterCard(GameConstants.Mode.SOLO_MODE);
        Assert.Equal((1, 50, 1, 50), UpdateRank(1, 0, 200, BattleSettlement.WIN));        // deviation 60: 30, a win at rank 1: 20
        Assert.Equal((1, 50, 1, 50), UpdateRank(1, 0, 200, BattleSettlement.WIN));        // again the same: a call leaves the table as it was
        Assert.Equal((1, 10, 1, 10), UpdateRank(1, 0, 0, BattleSettlement.LOSE));         // deviation 20: 10, no loss at rank 1
        Assert.Equal((11, 40, 11, 40), UpdateRank(11, 50, 0, BattleSettlement.LOSE, 1)); // 5 - 20 = -15, one allied COM: 70%
        Assert.Equal((8, 1, 8, 1), UpdateRank(8, 5, 0, BattleSettlement.LOSE, 2));       // 5 - 15 = -10, two allied COMs: 40%
        Assert.Equal((7, 50, 7, 0), UpdateRank(8, 5, 0, BattleSettlement.LOSE));         // down a rank, the gauge set to 50
        Assert.Equal((9, 50, 9, 100), UpdateRank(8, 95, 100, BattleSettlement.WIN, 0, 2)); // (5 + 10) * 70% = 10: up a rank
        Assert.Equal((13, 50, 13, 100), UpdateRank(12, 99, 100, BattleSettlement.WIN));  // league point 1350 is under the border 1400
        Assert.Equal((14, 109, 14, 109), UpdateRank(13, 99, 100, BattleSettlement.WIN)); // 1409 reaches it
    }
}
