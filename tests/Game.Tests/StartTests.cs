using System.Collections.Generic;
using System.Linq;
using ChaseGame.UserData;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartTests
{
    public StartTests() => Engine.Reset();

    static IEnumerable<string> LoadedScenes()
    {
        for (int i = 0; i < SceneManager.sceneCount; i++) yield return SceneManager.GetSceneAt(i).name;
    }

    // J1: the root boots, the attract loop cycles Logo -> Title -> Movie -> Logo and stays there without a card or credits.
    [Fact]
    public void AttractLoopCyclesWithoutCardOrCredits()
    {
        new GameObject("UJKGameRoot").AddComponent<UJKGameRoot>();
        var shown = new List<string>();
        for (int frame = 0; frame < 60 * 150; frame++)
        {
            Engine.Step();
            var demo = LoadedScenes().FirstOrDefault(n => n.StartsWith("Demo") && n != "DemoRoot");
            if (demo != null && (shown.Count == 0 || shown[shown.Count - 1] != demo)) shown.Add(demo);
            Assert.DoesNotContain("EntryRoot", LoadedScenes());
        }
        Assert.Contains("DemoRoot", LoadedScenes());
        Assert.Equal(new[] { "DemoLogo", "DemoTitle", "DemoMovie", "DemoLogo" }, shown.Take(4));
    }

    // A child scene's Exit hands back its return value, then unloads, then reports the unload; its second Exit call changes nothing.
    [Fact]
    public void SceneStackExitReturnsThenUnloadsOnce()
    {
        var root = new GameObject("root").AddComponent<SceneStackBase>();
        var order = new List<string>();
        root.StartCoroutine(root.co_scene_stack("EntryCaution", null, ud => order.Add($"exit {ud.sceneReturn}"), () => order.Add("unloaded")));
        Engine.Run(5);
        Assert.Equal(1, root.childSceneCount);
        Assert.Equal("EntryCaution", root.GetChildScene(0).name);
        Engine.Run(60 * 10);
        Assert.Equal(new[] { "exit True", "unloaded" }, order);
        Assert.Equal(0, root.childSceneCount);
        Assert.DoesNotContain("EntryCaution", LoadedScenes());
    }

    // Login days: a new UTC day counts once; the next day keeps the streak, a gap of a day restarts it.
    [Fact]
    public void LoginDayCountFollowsUtcDays()
    {
        var play = XrpcDataManager.Instance.UserPlay;
        var now = SystemDataManager.Instance.TargetTimeUtc;
        play.SetLastLoginDate(now.AddDays(-1));
        UJKGameRoot.LoginDayCountUpdate();
        int count = play.LoginCount, streak = play.ContinueLoginCount;
        UJKGameRoot.LoginDayCountUpdate();
        Assert.Equal((count, streak), (play.LoginCount, play.ContinueLoginCount));
        play.SetLastLoginDate(now.AddDays(-1));
        UJKGameRoot.LoginDayCountUpdate();
        Assert.Equal((count + 1, streak + 1), (play.LoginCount, play.ContinueLoginCount));
        play.SetLastLoginDate(now.AddDays(-3));
        UJKGameRoot.LoginDayCountUpdate();
        Assert.Equal((count + 2, 1), (play.LoginCount, play.ContinueLoginCount));
    }
}
