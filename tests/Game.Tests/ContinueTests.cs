using System.Collections;
using System.Linq;
using ChaseGame.UserData;
using GameServer;
using KAMUNITY;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class ContinueTests
{
    public ContinueTests()
    {
        Engine.Reset();
        XrpcServer.Reset();
        GameOverReserve.Clear();
        KAMUNITY.AvsEa3Coin.SetBalance(0);
    }

    // Runs a coroutine of the game on a fresh object until it ends.
    internal static void RunToEnd(IEnumerator routine, int maxFrames = 600)
    {
        bool done = false;
        var host = new GameObject("host").AddComponent<SceneStackBase>();
        host.StartCoroutine(Wrap(routine, () => done = true));
        for (int i = 0; i < maxFrames && !done; i++) Engine.Step();
        Assert.True(done);
        Object.Destroy(host.gameObject);
    }

    static IEnumerator Wrap(IEnumerator routine, System.Action end)
    {
        yield return routine;
        end();
    }

    // What the entry leaves for a card: the card registered and read on the card server, the session
    // filled, the player's data loaded (or new), checked in.
    internal static void EnterWithCard(string uid)
    {
        UJKPlaySession.Startup(new CardUid(CardUid.CardType.FeliCa, uid));
        RunToEnd(ChaseGame.Entry.EntryRoot.CoGetServerSystemData());
        XrpcModuleCardmng.XrpcMethodInquire.Request("", CardUid.CardType.FeliCa, uid, false, (x, res, p) =>
        {
            if (x.Status.HasError()) XrpcModuleCardmng.XrpcMethdoGetrefid.Request("", CardUid.CardType.FeliCa, uid, false, "1234", null, null);
        }, null);
        XrpcModuleCardmng.XrpcMethodInquire.Request("", CardUid.CardType.FeliCa, uid, false, (x, res, p) =>
            UJKPlaySession.Instance.SetEntryResult(UJKPlaySession.Instance.cardUid, res.ecflag, res.binded, res.refid, res.dataid, res.expired), null);
        RunToEnd(XrpcDataManager.Instance.CoLoadAll("", null));
        if (XrpcDataManager.Instance.ErrorType == XrpcMethodErrorType.Http404)
        {
            XrpcDataManager.Instance.SetNewData();
            RunToEnd(XrpcDataManager.Instance.CoSaveAll(true));
        }
        RunToEnd(XrpcDataManager.Instance.CoCheckIn());
        UJKPlaySession.Instance.NoticeEntryEnd();
    }

    // Loads a scene under a scene-stack root as UJKGameRoot does; returns a getter of what it handed back.
    internal static System.Func<(bool exited, object value)> Load(string scene, object arg = null)
    {
        var root = new GameObject("root").AddComponent<SceneStackBase>();
        root.gameObject.AddComponent<PcbStatusMonitor>();
        bool exited = false;
        object value = null;
        root.StartCoroutine(root.co_scene_stack(scene, arg, ud => { exited = true; value = ud.sceneReturn; }));
        Engine.Step();
        return () => (exited, value);
    }

    internal static System.Collections.Generic.IEnumerable<string> Scenes()
    {
        for (int i = 0; i < UnityEngine.SceneManagement.SceneManager.sceneCount; i++) yield return UnityEngine.SceneManagement.SceneManager.GetSceneAt(i).name;
    }

    internal static void Press(BooleanInputType button)
    {
        IOBehaviour.Main.SetInput(button, true);
        Engine.Step();
        IOBehaviour.Main.SetInput(button, false);
    }

    // Yes to continue with nothing paid returns false (the root goes to game over); yes with a coin
    // the test inserts returns true, counted as a continue and a play; game over exits on decide.
    [Fact]
    public void ContinuePaysOrEndsInGameOver()
    {
        EnterWithCard("E004010000000101");
        int plays = XrpcDataManager.Instance.UserPlay.PlayCount;

        var unpaid = Load("Continue");
        Engine.Run(60 * 3);
        Press(BooleanInputType.Decision);
        Engine.Run(60 * 40);
        Assert.Equal((true, (object)false), unpaid());
        Assert.DoesNotContain("Continue", Scenes());

        CreditManager.Instance.InsertCoin(1);
        var paid = Load("Continue");
        Engine.Run(60 * 3);
        Press(BooleanInputType.Decision);
        Engine.Run(60 * 10);
        Assert.Equal((true, (object)true), paid());
        Assert.Equal(1, UJKPlaySession.Instance.continueCount);
        Assert.Equal(plays + 1, XrpcDataManager.Instance.UserPlay.PlayCount);
        Assert.Equal(0ul, CreditManager.Instance.GetSlot(CreditManager.SlotIndex.Slot0).coin);

        var gameOver = Load("GameOver");
        Engine.Run(60 * 3);
        Assert.False(gameOver().exited);
        Press(BooleanInputType.Decision);
        Engine.Run(60 * 3);
        Assert.True(gameOver().exited);
        Assert.DoesNotContain("GameOver", Scenes());
    }

    // A reload that fails (the card checked in elsewhere meanwhile) shows the error dialog and ends the
    // play without charging the continue.
    [Fact]
    public void FailedReloadEndsWithoutCharging()
    {
        EnterWithCard("E004010000000102");
        string refId = UJKPlaySession.Instance.refId;
        XrpcServer.CheckOut(refId, UJKNET.UjkXrpcModule.GetLocationId());
        Assert.True(XrpcServer.CheckIn(refId, "ELSEWHERE"));
        CreditManager.Instance.InsertCoin(1);

        var cont = Load("Continue");
        Engine.Run(60 * 3);
        Press(BooleanInputType.Decision);
        Engine.Run(60 * 15);
        Assert.Equal((true, (object)false), cont());
        Assert.Equal((1ul, 0), (CreditManager.Instance.GetSlot(CreditManager.SlotIndex.Slot0).coin, UJKPlaySession.Instance.continueCount));
    }
}
