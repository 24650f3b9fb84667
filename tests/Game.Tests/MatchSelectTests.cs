using System.Collections.Generic;
using System.Linq;
using ChaseGame;
using ChaseGame.UserData;
using GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

public class MatchSelectTests
{
    public MatchSelectTests() => Engine.Reset();

    static void Press(BooleanInputType button)
    {
        IOBehaviour.Main.SetInput(button, true);
        Engine.Step();
        IOBehaviour.Main.SetInput(button, false);
        Engine.Step();
    }

    // Loads a scene under a scene-stack root as UJKGameRoot does and keeps what its Exit hands back.
    static List<object> Load(string scene, object arg = null)
    {
        var root = new GameObject("root").AddComponent<SceneStackBase>();
        var ret = new List<object>();
        root.StartCoroutine(root.co_scene_stack(scene, arg, ud => ret.Add(ud.sceneReturn)));
        Engine.Run(10);
        return ret;
    }

    // The way into a tower match: the match config UJKGameRoot hands on, and the floor chosen for solo play, as
    // SakasamaMatchSelect saves it.
    internal static void EnterTower(int floor)
    {
        new GameObject("UJKGameRoot").AddComponent<MatchingConfig>().Mode = MatchingConfig.MatchingMode.Sakasama;
        Load("SakasamaMatchSelect", floor);
        Press(BooleanInputType.MENU_RIGHT);
        Press(BooleanInputType.Decision);
        Engine.Run(60 * 3);
    }

    // Local: decide on yes takes the player's team, no the other team, 20 s without a choice the player's team.
    [Fact]
    public void LocalMatchSelectReturnsTheTeamTheRootTests()
    {
        var ret = Load("LocalMatchSelect");
        Press(BooleanInputType.Decision);
        Engine.Run(60 * 3);
        var no = Load("LocalMatchSelect");
        Press(BooleanInputType.MENU_RIGHT);
        Press(BooleanInputType.Decision);
        Engine.Run(60 * 3);
        var timeout = Load("LocalMatchSelect");
        Engine.Run(60 * 19);
        Assert.Empty(timeout);
        Engine.Run(60 * 3);
        Assert.Equal(new object[] { GameConstants.MatchingGroup.TeamA }, ret);
        Assert.Equal(new object[] { GameConstants.MatchingGroup.TeamB }, no);
        Assert.Equal(new object[] { GameConstants.MatchingGroup.TeamA }, timeout);
    }

    // The state entry leaves: the system data fetched and the player's data, here a new player of a given rank.
    static void NewPlayer(GameConstants.MatchingRank rank, params int[] contributions)
    {
        XrpcServer.Reset();
        SystemDataManager.Instance.GetSystemData(null);
        XrpcDataManager.Instance.SetNewData();
        XrpcDataManager.Instance.UserPlay.SetMatchingRank(rank, 0);
        foreach (var c in contributions) XrpcDataManager.Instance.UserPlay.AddContributePointHistory(c);
    }

    // Another cabinet of this machine choosing boost.
    static UJKCircleMatch OtherCabinet(GameConstants.MatchingRank rank, int power)
    {
        var match = UJKCircleMatch.AddComponent(new GameObject("cabinet"));
        match.StartMatching(UJKCircleMatch.ClientMatchType.Burst, rank, power, 0, 0);
        return match;
    }

    // Nationwide: yes joins the circle; after 30 s the player's group is the circle, played at its highest
    // power and rank under the circle's nonce, and the result is Burst.
    [Fact]
    public void GlobalMatchSelectBoostMatchesWithAnotherCabinet()
    {
        NewPlayer(GameConstants.MatchingRank.RANK_0003, 40, 60);
        var config = new GameObject("UJKGameRoot").AddComponent<MatchingConfig>();
        var ret = Load("GlobalMatchSelect");
        Press(BooleanInputType.Decision);
        var other = OtherCabinet(GameConstants.MatchingRank.RANK_0005, 900);
        Engine.Run(60 * 25);
        Assert.Empty(ret);
        Engine.Run(60 * 8);
        Assert.Equal(new object[] { GlobalMatchSelect.Result.Burst }, ret);
        Assert.Equal(1, config.MatchCount);
        Assert.Equal(other.MyData.match_code.ToString("N"), config.MatchNonce);
        Assert.Equal((900, GameConstants.MatchingRank.RANK_0005), (config.BurstMatchPower, config.BurstMatchRank));
        Assert.Single(XrpcServer.CircleMembers(other.MyData.match_code.ToString()));
    }

    // The circle closes as soon as two others have joined, and a cabinet coming after that meets a new circle;
    // boost with nobody joining, or no choice in 20 s, is normal matching.
    [Fact]
    public void CircleClosesAtTwoJoinersAndBoostAloneOrUndecidedIsNormal()
    {
        NewPlayer(GameConstants.MatchingRank.RANK_0009);
        var config = new GameObject("UJKGameRoot").AddComponent<MatchingConfig>();
        var first = OtherCabinet(GameConstants.MatchingRank.RANK_0002, 100);
        OtherCabinet(GameConstants.MatchingRank.RANK_0004, 300);
        var ret = Load("GlobalMatchSelect");
        Press(BooleanInputType.Decision);
        Engine.Run(60 * 3);
        Assert.Equal(new object[] { GlobalMatchSelect.Result.Burst }, ret);
        Assert.Equal(2, config.MatchCount);
        Assert.Equal(SystemDataManager.Instance.GameConfig.matchingRankToPower[9], config.BurstMatchPower);
        Assert.Equal(GameConstants.MatchingRank.RANK_0009, config.BurstMatchRank);
        Assert.NotEqual(first.MyData.match_code, OtherCabinet(GameConstants.MatchingRank.RANK_0002, 100).MyData.match_code);

        XrpcServer.Reset();
        var alone = Load("GlobalMatchSelect");
        Press(BooleanInputType.Decision);
        Engine.Run(60 * 33);
        Assert.Equal(new object[] { GlobalMatchSelect.Result.Normal }, alone);

        var undecided = Load("GlobalMatchSelect");
        Engine.Run(60 * 23);
        Assert.Equal(new object[] { GlobalMatchSelect.Result.Normal }, undecided);
    }

    // Tower co-op: yes on floor B3 joins the tower's circle; a joiner on B1 drops the group to B1, which is
    // saved as the floor to play, and the result is SakasamaCoop.
    [Fact]
    public void SakasamaMatchSelectCoopDropsToTheGroupsLowestFloor()
    {
        NewPlayer(GameConstants.MatchingRank.RANK_0003);
        var config = new GameObject("UJKGameRoot").AddComponent<MatchingConfig>();
        var other = UJKCircleMatch.AddComponent(new GameObject("cabinet"));
        other.StartSakasamaMatching(1, 1);
        var ret = Load("SakasamaMatchSelect", 103);
        Press(BooleanInputType.Decision);
        Engine.Run(60 * 33);
        Assert.Equal(new object[] { SakasamaMatchSelect.Result.SakasamaCoop }, ret);
        Assert.Equal(101, XrpcDataManager.Instance.UserCustomize.SelectFloorID);
        Assert.Equal((1, other.MyData.match_code.ToString("N")), (config.MatchCount, config.MatchNonce));
    }

    // Tower select: the last tower tried, then the floors of the chosen one; the floor id is returned and
    // saved. With B1 cleared, B2 is open and moving down to B3 is refused; left of the last tower (by name)
    // is the other one. Without input the timers pick the highlighted tower and floor.
    [Fact]
    public void TowerSelectReturnsTheChosenFloorAndLocksFloorsNotOpen()
    {
        NewPlayer(GameConstants.MatchingRank.RANK_0003);
        XrpcDataManager.Instance.UserPlay.SetSakasamaFloorStatus(101, GameConstants.SakasamaFloorStatus.Single);
        var ret = Load("SakasamaSelect");
        Engine.Run(60 * 2);
        Press(BooleanInputType.Decision);
        Engine.Run(70);
        IOBehaviour.Main.SetInput(Vector2InputType.Menu, new Vector2(0, -1));
        Engine.Run(30);
        IOBehaviour.Main.SetInput(Vector2InputType.Menu, Vector2.zero);
        Engine.Run(10);
        Press(BooleanInputType.Decision);
        Engine.Run(60 * 3);
        Assert.Equal(new object[] { 102 }, ret);
        Assert.Equal(102, XrpcDataManager.Instance.UserCustomize.SelectFloorID);

        var other = Load("SakasamaSelect");
        Engine.Run(60 * 2);
        IOBehaviour.Main.SetInput(Vector2InputType.Menu, new Vector2(-1, 0));
        Engine.Step();
        IOBehaviour.Main.SetInput(Vector2InputType.Menu, Vector2.zero);
        Engine.Run(60 * 45);
        Assert.Equal(new object[] { 201 }, other);
    }

    // The result screen of a won tower battle whose floor result (its rule slots, co-op or not) the battle's store leaves.
    static void PlayFloorResult(IResultSakasamaTower floor)
    {
        var info = ResultTests.MakeBattle(300, 200);
        info.SakasamaResult = floor;
        Assert.NotNull(ResultTests.RunResult(info));
    }

    // Floor result: a won floor with its rules kept is cleared, saved with the solo mark and as the last
    // challenge, and its reward granted once; a co-op clear adds the co-op mark; a failed rule fails the floor.
    [Fact]
    public void FloorResultSavesClearMarksAndGrantsTheReward()
    {
        ResultTests.EnterCard(GameConstants.Mode.SAKASAMA_TOWER);
        SceneManager.ReferencedAsset = ResultTests.MasterTable;
        var play = XrpcDataManager.Instance.UserPlay;
        // The seven rule slots as the battle's store leaves them.
        var kept = new[] { ISakasamaDataStore.RULE_STATUS.WORKING, ISakasamaDataStore.RULE_STATUS.RESULTED }.Concat(Enumerable.Repeat(ISakasamaDataStore.RULE_STATUS.INVALID, 5)).ToArray();
        PlayFloorResult(new ResultSakasamaTower(103, kept, false));
        Assert.Equal((GameConstants.SakasamaFloorStatus.Single, 103), (play.GetSakasamaFloorStatus(103), play.GetSakasamaLastChallenge()));
        Assert.True(XrpcDataManager.Instance.Check("SHOG00000002"));
        Assert.Equal(3, play.GetSakasamaReachFloorNumber(1));

        PlayFloorResult(new ResultSakasamaTower(103, kept, true));
        Assert.Equal(GameConstants.SakasamaFloorStatus.SingleMulti, play.GetSakasamaFloorStatus(103));

        var failed = new ResultSakasamaTower(102, kept.Skip(1).Prepend(ISakasamaDataStore.RULE_STATUS.FAILED), false);
        PlayFloorResult(failed);
        Assert.Equal(IResultSakasamaTower.RESULT.FAIL, failed.Result);
        Assert.Equal((GameConstants.SakasamaFloorStatus.CANCHALLENGE, 102), (play.GetSakasamaFloorStatus(102), play.GetSakasamaLastChallenge()));
    }
}
