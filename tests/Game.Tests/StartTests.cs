using System.Collections.Generic;
using System.Linq;
using ChaseGame.UserData;
using KAMUNITY;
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

    // The root boots, the attract loop cycles Logo -> Title -> Movie -> Logo and stays there without a card or credits.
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

    // The attract loop ends on a card only while e-amusement is up, and then in the licence (security key) error:
    // the cabinet stops there and EntryRoot is never loaded.
    [Fact]
    public void CardTouchEndsInLicenceErrorOnlyWhileNetworkIsUp()
    {
        new GameObject("UJKGameRoot").AddComponent<UJKGameRoot>();
        Engine.Run(60 * 5);
        try
        {
            AvsEa3.Status = AvsTypes.EA3_STATUS.CLOSE;
            Engine.Run(10);
            IOBehaviour.Main.TouchCard("E004010000000001");
            Engine.Run(60 * 3);
            Assert.Null(AcError.Program);
            Assert.Contains("DemoRoot", LoadedScenes());
        }
        finally { AvsEa3.Status = AvsTypes.EA3_STATUS.EA3_STATUS_CONNECTED_NETWORK; }
        Engine.Run(10);
        IOBehaviour.Main.TouchCard("E004010000000001");
        Engine.Run(60 * 10);
        Assert.Equal(AcErrorProgramCode.GameRuntime2, AcError.Program);
        Assert.True(Engine.Halted);
        Assert.DoesNotContain("EntryRoot", LoadedScenes());
    }

    // During a play a closing e-amusement service reserves a game over; in the demo it does not.
    [Fact]
    public void EaCloseReservesGameOverOnlyInGame()
    {
        GameOverReserve.Clear();
        var monitor = new GameObject("pcb").AddComponent<PcbStatusMonitor>();
        monitor.SetMode(PcbStatusMonitor.Mode.Demo);
        try
        {
            Engine.Run(2);
            AvsEa3.Status = AvsTypes.EA3_STATUS.CLOSE;
            Engine.Run(2);
            Assert.False(GameOverReserve.isReserved);
            AvsEa3.Status = AvsTypes.EA3_STATUS.EA3_STATUS_CONNECTED_NETWORK;
            monitor.SetMode(PcbStatusMonitor.Mode.Game);
            Engine.Run(2);
            AvsEa3.Status = AvsTypes.EA3_STATUS.CLOSE;
            Engine.Run(2);
            Assert.Equal(GameOverReserve.Reason.EaClose, GameOverReserve.reason);
        }
        finally { AvsEa3.Status = AvsTypes.EA3_STATUS.EA3_STATUS_CONNECTED_NETWORK; GameOverReserve.Clear(); }
    }
}
