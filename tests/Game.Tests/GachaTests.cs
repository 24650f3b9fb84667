using System.Collections.Generic;
using System.Linq;
using System.Collections;
using ChaseGame;
using ChaseGame.UserData;
using GameServer;
using Newtonsoft.Json.Linq;
using UJKNET;
using UJKNET.UjkXrpcModuleTypes;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class GachaTests
{
    public GachaTests()
    {
        Engine.Reset();
        XrpcServer.Reset();
        GameOverReserve.Clear();
        KAMUNITY.AvsEa3Coin.SetBalance(0);
        DebugIO.GachaItems.Clear();
    }

    static readonly string[] DressItems = { "HEAD00000002", "BODY00000002", "SHOE00000002", "HEAD00000003" };

    static int OwnedDress() => DressItems.Count(id => XrpcDataManager.Instance.Check(id));

    static string[] PendingGhids(string refId) => JArray.Parse(XrpcServer.Receipts(refId)).Select(r => (string)r["ghid"]).ToArray();

    // Slot GACHA1 and a single draw chosen with the cabinet buttons, then the scene's own waits and
    // presentation; a control of the draw may be handed in as the scene argument.
    static (bool exited, object value) DrawOnce(object control = null, System.Action whileShowing = null, BooleanInputType slot = BooleanInputType.UpButtonLeft, BooleanInputType count = BooleanInputType.UpButtonLeft)
    {
        var gacha = ContinueTests.Load("Gacha", control);
        Engine.Run(60 * 2);
        ContinueTests.Press(slot);
        ContinueTests.Press(BooleanInputType.Decision);
        Engine.Run(90);
        ContinueTests.Press(count);
        ContinueTests.Press(BooleanInputType.Decision);
        for (int i = 0; i < 60 * 90 && !gacha().exited; i++)
        {
            Engine.Step();
            whileShowing?.Invoke();
        }
        return gacha();
    }

    // Unpaid, the draw is refused: nothing is granted and no consume type is returned. Paid by the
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

    // A draw whose receipts the test gives, handed to the scene as its control of the draw (its own
    // seam); the schedules, the bonus check and the payment stay the game's.
    class GivenDraw : IGachaControll
    {
        readonly UserReceiptData[] m_Receipts;
        public DrawGachaResult Result = DrawGachaResult.OK;

        public GivenDraw(params (string type, string baseid)[] receipts)
        {
            m_Receipts = receipts.Select((r, i) => new UserReceiptData { gachatype = r.type, baseid = r.baseid, ghid = "GIVEN" + i, gachaid = "GACHA0001", quantity = 1 }).ToArray();
        }

        public IEnumerable<GachaScheduleData> GetGachaScheduleList() => new GachaControll().GetGachaScheduleList();
        public IEnumerator CoDrawGacha(string gachaId, GachaType.KAISU kaisu, System.Action<DrawGachaResult> finishCallback) { finishCallback(Result); yield break; }
        public IEnumerable<UserReceiptData> GetGachaResult() => m_Receipts;
        public BillingResult.Result ConvertConsumeResult(BillingResult.Result result) => result;
        public bool IsOmakeGettable(GachaScheduleData data) => new GachaControll().IsOmakeGettable(data);
    }

    // The player touches the level-up dialog once it is shown.
    static void TouchLevelUpDialog()
    {
        var d = Object.FindObjectOfType<SkillAbilityLevelupDialog>();
        if (d && d.IsAppeared) d.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
    }

    static (bool exited, object value) PaidDraw(GivenDraw draw, System.Action whileShowing = null)
    {
        CreditManager.Instance.InsertCoin(1);
        return DrawOnce(draw, whileShowing);
    }

    // A bonus fragment that brings the count to exactly the need unlocks the character and shows it;
    // one past the need shows no unlock again.
    [Fact]
    public void FragmentUnlocksTheCharacterOnTheExactCount()
    {
        ContinueTests.EnterWithCard("E004010000000302");
        var chara = XrpcDataManager.Instance.CharaCustomize;
        XrpcDataManager.Instance.Add("FRAG00000002", 9);
        Assert.False(chara.GetUnlock(2));
        int shown = 0;
        System.Action watch = () => { var g = Object.FindObjectOfType<GetCharacter>(); if (g && g.CharaID != 0) shown = g.CharaID; };

        Assert.True(PaidDraw(new GivenDraw(("1", "HEAD00000002"), ("OMAKE", "FRAG00000002")), watch).exited);
        Assert.Equal((10, true, 2), (chara.GetCharaFragment(2), chara.GetUnlock(2), shown));

        shown = 0;
        Assert.True(PaidDraw(new GivenDraw(("1", "BODY00000002"), ("OMAKE", "FRAG00000002")), watch).exited);
        Assert.Equal((11, 0), (chara.GetCharaFragment(2), shown));
    }

    // A bonus skill already owned rises one level and shows the level-up dialog (closed by a touch).
    [Fact]
    public void OwnedBonusSkillLevelsUp()
    {
        ContinueTests.EnterWithCard("E004010000000303");
        var owned = XrpcDataManager.Instance.PossessionData;
        XrpcDataManager.Instance.Add("SKIL00000003", 1);
        (int, int) levels = default;
        System.Action touchDialog = () =>
        {
            var d = Object.FindObjectOfType<SkillAbilityLevelupDialog>();
            if (d && d.IsAppeared) levels = (d.beforeValue, d.afterValue);
            TouchLevelUpDialog();
        };

        Assert.True(PaidDraw(new GivenDraw(("1", "HEAD00000002"), ("OMAKE", "SKIL00000003")), touchDialog).exited);
        Assert.Equal((1, 2), levels);
        Assert.Equal(2, owned.GetSkillLevel(3));
    }

    // The detail button opens the fragment list: one row per enabled, released, non-default
    // character, with the fragments held and needed.
    [Fact]
    public void DetailListsFragmentCharacters()
    {
        ContinueTests.EnterWithCard("E004010000000304");
        XrpcDataManager.Instance.Add("FRAG00000003", 4);
        ContinueTests.Load("Gacha");
        Engine.Run(60 * 2);
        CustomizeTests.Child<UnityEngine.UI.Button>(Object.FindObjectOfType<GachaScene>(), "m_GachaDetailButton").onClick.Invoke();
        Engine.Step();
        var rows = Object.FindObjectsOfType<GachaKakeraPanel>().Where(p => p.gameObject.activeSelf)
            .Select(p => string.Join("/", new[] { "chara_name", "point_get", "point_base" }.Select(n => p.transform.Find(n).GetComponent<TMPro.TextMeshProUGUI>().text)))
            .OrderBy(t => t);
        Assert.Equal(new[] { "ソウマのかけら/４/１０", "ミズキのかけら/０/１０" }, rows);
    }

    // Five draws from the second slot (one dress) paid with PASELI (a balance the test sets): the first
    // grants the dress; the four after it draw it owned and come exchanged, each shown so and granting the
    // schedule's exchange token instead; the bonuses are granted, the price taken from the balance, and
    // the five-draw consume type returned. Once saved, a draw of the dress still comes exchanged.
    [Fact]
    public void FiveDrawsPaidWithPaseliExchangeTheOwnedDress()
    {
        ContinueTests.EnterWithCard("E004010000000305");
        int price = UJKPlaySession.Instance.GetPaseliPrice(UJKConsumeType.GACHA10);
        KAMUNITY.AvsEa3Coin.SetBalance(price);
        var p = XrpcDataManager.Instance.PossessionData;
        int tokens = p.GetGear(GameConstants.Gear.ExchangeToken), exchangedShown = 0;
        bool wasShown = false;
        System.Action watch = () =>
        {
            TouchLevelUpDialog();
            var result = Object.FindObjectOfType<GachaResult>();
            var kaburi = result ? (Animator)typeof(GachaResult).GetField("m_gachaKaburiAnimator", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(result) : null;
            bool shown = kaburi && kaburi.GetCurrentAnimatorStateInfo(0).IsName("out");   // a shown exchange panel goes out
            if (shown && !wasShown) exchangedShown++;
            wasShown = shown;
        };
        try
        {
            var ret = DrawOnce(null, watch, BooleanInputType.DownButtonLeft, BooleanInputType.DownButtonLeft);
            Assert.True(ret.exited);
            var value = (Dictionary<object, object>)ret.value;
            Assert.Equal(("GACHA0002", UJKConsumeType.GACHA10), (value["gachaID"], value["consumeType"]));
            Assert.Equal(0, KAMUNITY.AvsEa3Coin.Balance);
            var types = XrpcDataManager.Instance.GachaDataList.Select(r => r.gachatype).ToList();
            Assert.Equal((1, 4, 4), (types.Count(t => t == "2"), types.Count(t => t == "EXCHANGED"), types.Count(t => t == "EXCHANGE")));
            Assert.Equal((true, 5), (p.GetAccessaryPossession("OTHR00000002"), p.GetAbilityLevel(2)));
            Assert.Equal((4, tokens + 4), (exchangedShown, p.GetGear(GameConstants.Gear.ExchangeToken)));

            // saved (the receipts taken off the server), the dress is still held: a single draw of it comes exchanged
            ContinueTests.RunToEnd(XrpcDataManager.Instance.CoSaveAll(false));
            CreditManager.Instance.InsertCoin(1);
            Assert.True(DrawOnce(null, watch, BooleanInputType.DownButtonLeft).exited);
            Assert.Equal((5, tokens + 5), (exchangedShown, p.GetGear(GameConstants.Gear.ExchangeToken)));
        }
        finally { KAMUNITY.AvsEa3Coin.SetBalance(0); }
    }

    // A draw the server fails ends with the busy-line message and takes no payment; with a game over
    // reserved the scene only tells so and returns nothing.
    [Fact]
    public void NoPaymentOnServerErrorOrReservedGameOver()
    {
        ContinueTests.EnterWithCard("E004010000000306");
        CreditManager.Instance.InsertCoin(1);
        var failed = DrawOnce(new GivenDraw(("1", "HEAD00000002")) { Result = DrawGachaResult.Failed });
        Assert.True(failed.exited);
        Assert.False(((Dictionary<object, object>)failed.value).ContainsKey("consumeType"));
        Assert.Equal((1ul, 0), (CreditManager.Instance.GetSlot(CreditManager.SlotIndex.Slot0).coin, OwnedDress()));

        GameOverReserve.Reserve(GameOverReserve.Reason.ShopClose);
        try
        {
            var reserved = ContinueTests.Load("Gacha");
            Engine.Run(60 * 10);
            Assert.Equal((true, null), reserved());
            Assert.Equal(1ul, CreditManager.Instance.GetSlot(CreditManager.SlotIndex.Slot0).coin);
        }
        finally { GameOverReserve.Clear(); }
    }

    static void Click<T>(System.Func<T, bool> which) where T : Component
    {
        Object.FindObjectsOfType<T>().Single(which).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Engine.Step();
    }

    // The debug gacha menu: an item picked from a category's list is set for the slot selected when it is
    // picked, a paid draw at that position gives it, and CLEAR takes the selected slot's item off.
    [Fact]
    public void DebugMenuSetsTheItemOfADraw()
    {
        ContinueTests.EnterWithCard("E004010000000307");
        UnityEngine.SceneManagement.SceneManager.ReferencedAsset = ResultTests.MasterTable;
        UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("DebugMenuGacha", UnityEngine.SceneManagement.LoadSceneMode.Additive);
        Engine.Run(3);
        Click<DebugGachaCategoryButton>(b => b.Type == SubMenuGacha.DispalyType.BODY);
        Click<DebugSettingItemButton>(b => b.Order == 1);
        Click<DebugGachaItemButton>(b => b.BaseId == "BODY00000005");
        Click<DebugSettingItemButton>(b => b.Order == 0);
        Click<DebugGachaItemButton>(b => b.BaseId == "BODY00000004");
        Assert.Equal(new[] { (0, "BODY00000004"), (1, "BODY00000005") }, DebugIO.GachaItems.OrderBy(e => e.Key).Select(e => (e.Key, e.Value)));

        CreditManager.Instance.InsertCoin(1);
        Assert.True(DrawOnce().exited);
        var p = XrpcDataManager.Instance.PossessionData;
        Assert.Equal((true, false), (p.GetAccessaryPossession("BODY00000004"), p.GetAccessaryPossession("BODY00000005")));

        Click<DebugGachaCategoryButton>(b => b.Type == SubMenuGacha.DispalyType.CLEAR);
        Assert.Equal(new[] { 1 }, DebugIO.GachaItems.Keys);
    }
}
