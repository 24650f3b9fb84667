using System.Collections.Generic;
using System.Linq;
using ChaseGame;
using ChaseGame.UserData;
using GameServer;
using Newtonsoft.Json.Linq;
using UnityEngine.StandIn;
using Xunit;

public class GachaTests
{
    public GachaTests()
    {
        Engine.Reset();
        XrpcServer.Reset();
        GameOverReserve.Clear();
    }

    static readonly string[] DressItems = { "HEAD00000002", "BODY00000002", "SHOE00000002", "HEAD00000003" };

    static int OwnedDress() => DressItems.Count(id => XrpcDataManager.Instance.Check(id));

    static string[] PendingGhids(string refId) => JArray.Parse(XrpcServer.Receipts(refId)).Select(r => (string)r["ghid"]).ToArray();

    // Slot GACHA1 and a single draw chosen with the cabinet buttons, then the scene's own waits and
    // presentation; a control of the draw may be handed in as the scene argument.
    static (bool exited, object value) DrawOnce(object control = null, System.Action whileShowing = null)
    {
        var gacha = ContinueTests.Load("Gacha", control);
        Engine.Run(60 * 2);
        ContinueTests.Press(BooleanInputType.UpButtonLeft);
        ContinueTests.Press(BooleanInputType.Decision);
        Engine.Run(90);
        ContinueTests.Press(BooleanInputType.UpButtonLeft);
        ContinueTests.Press(BooleanInputType.Decision);
        for (int i = 0; i < 60 * 60 && !gacha().exited; i++)
        {
            Engine.Step();
            whileShowing?.Invoke();
        }
        return gacha();
    }

    // J21: unpaid, the draw is refused: nothing is granted and no consume type is returned. Paid by the
    // test, the server's draw is granted into user data, its receipts are received (the save takes them
    // off the server), and the root reads the consume type and gacha id into the play log.
    [Fact]
    public void GachaDrawsOnlyWhenPaid()
    {
        ContinueTests.EnterWithCard("E004010000000301");
        string refId = UJKPlaySession.Instance.refId;
        Assert.True(UJKGameRoot.IsNeedGachaScene());

        var unpaid = DrawOnce();
        Assert.True(unpaid.exited);
        Assert.False(((Dictionary<object, object>)unpaid.value).ContainsKey("consumeType"));
        Assert.Equal(0, OwnedDress());

        CreditManager.Instance.InsertCoin(1);
        var paid = DrawOnce();
        Assert.True(paid.exited);
        var ret = (Dictionary<object, object>)paid.value;
        Assert.Equal(("GACHA0001", UJKConsumeType.GACHA1), (ret["gachaID"], ret["consumeType"]));
        Assert.Equal(1, OwnedDress());
        var paidDraw = XrpcDataManager.Instance.GachaDataList.Select(r => r.ghid).ToArray();
        Assert.Equal(2, paidDraw.Length);

        var play = PlayRecordTests.OnePlay(50);
        play["gacha"] = ret;
        var root = PlayRecordTests.RootAfterPlay(play);
        ContinueTests.RunToEnd(PlayRecordTests.Step(root, "CoUserDataSave"));
        ContinueTests.RunToEnd(PlayRecordTests.Step(root, "SendPlayLog"));
        var log = JObject.Parse(XrpcServer.Logs.Single(l => l.kind == "playlog").json)["data"];
        Assert.Equal((1, "GACHA0001"), ((int)log["gachaSelect"], (string)log["gachaId"]));
        var pending = PendingGhids(refId);
        Assert.Empty(paidDraw.Intersect(pending));
    }
}
