using System.Linq;
using ChaseGame;
using ChaseGame.UserData;
using GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class DebugQcTests
{
    public DebugQcTests() => Engine.Reset();

    // Loads a scene with the stand-in loader and answers its root object.
    static GameObject Load(string scene)
    {
        SceneManager.LoadSceneAsync(scene, LoadSceneMode.Additive);
        Engine.Run(3);
        return SceneManager.GetSceneByName(scene).GetRootGameObjects()[0];
    }

    static void Click(GameObject root, string button)
    {
        root.transform.Find(button).GetComponent<Button>().onClick.Invoke();
        Engine.Step();
    }

    // J25: the data menu steps the matching rank by one within RANK_0001..RANK_0014 and the rank exp by ten,
    // not below 1 and, under RANK_0013, not above 99.
    [Fact]
    public void DebugMenuDataEditsRankAndExpWithinTheirLimits()
    {
        XrpcServer.Reset();
        SystemDataManager.Instance.GetSystemData(null);
        XrpcDataManager.Instance.SetNewData();
        var play = XrpcDataManager.Instance.UserPlay;
        play.SetMatchingRank(GameConstants.MatchingRank.RANK_0013, 95);
        var menu = Load("DebugMenuData");
        Click(menu, "m_BtnMatchingRankExpUp");
        Assert.Equal(105, play.MatchExp);
        Click(menu, "m_BtnMatchingRankDown");
        Assert.Equal((GameConstants.MatchingRank.RANK_0012, 99), (play.MatchingRank, play.MatchExp));
        Click(menu, "m_BtnMatchingRankExpUp");
        Assert.Equal(99, play.MatchExp);
        for (int i = 0; i < 12; i++) Click(menu, "m_BtnMatchingRankExpDown");
        Assert.Equal(1, play.MatchExp);
        for (int i = 0; i < 13; i++) Click(menu, "m_BtnMatchingRankDown");
        Assert.Equal(GameConstants.MatchingRank.RANK_0001, play.MatchingRank);
        for (int i = 0; i < 15; i++) Click(menu, "m_BtnMatchingRankUp");
        Assert.Equal(GameConstants.MatchingRank.RANK_0014, play.MatchingRank);
        Assert.Equal("RANK_0014", menu.transform.Find("m_TextMatchingRank").GetComponent<Text>().text);
    }
}
