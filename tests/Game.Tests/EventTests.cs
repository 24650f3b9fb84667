using System;
using System.Collections;
using System.Linq;
using ChaseGame;
using ChaseGame.EventKakigori;
using ChaseGame.EventTrade;
using ChaseGame.EventTrade.Halloween;
using ChaseGame.UserData;
using UJKNET.UjkXrpcModuleTypes;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class EventTests : IDisposable
{
    public EventTests()
    {
        Engine.Reset();
        UnityEngine.SceneManagement.SceneManager.ReferencedAsset = ResultTests.MasterTable;
    }

    public void Dispose() => GameServer.XrpcServer.Skew = TimeSpan.Zero;

    // The server's clock moved to that day (a test's own call), and the system data fetched again, as an entry does.
    internal static void At(int year, int month, int day)
    {
        GameServer.XrpcServer.Skew = new DateTimeOffset(year, month, day, 3, 0, 0, TimeSpan.Zero) - DateTimeOffset.UtcNow;
        SystemDataManager.Instance.GetSystemData(null);
    }

    // Mid-month of the month the event's id names (yymm), inside its period.
    internal static void InPeriod(string id) => At(2000 + int.Parse(id[..2]), int.Parse(id[2..4]), 15);

    const System.Reflection.BindingFlags Fields = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;

    static T Part<T>(Component owner, string field)
    {
        for (var t = owner.GetType(); t != null; t = t.BaseType)
            if (t.GetField(field, Fields | System.Reflection.BindingFlags.DeclaredOnly) is { } f) return (T)f.GetValue(owner);
        throw new ArgumentException(field);
    }

    // The result of a battle, with the server's clock in the event's period and the given input each frame, until it returns:
    // the result scene's event manager plays the event.
    static void RunEvent<T>(string id, IResultInfo info, Action<int> input = null) where T : SystemEventDataBase
    {
        InPeriod(id);
        Assert.NotNull(SystemDataManager.Instance.GetEventData<T>(id));
        Assert.NotNull(ResultTests.RunResult(info, 60 * 300, input));
    }

    static IEnumerator Run(IEnumerator co, Action end) { yield return co; end(); }

    static void Decide() => IOBehaviour.Main.SetInput(BooleanInputType.Decision, true);

    // Tsubaki run: each play runs one unit; the first leg ends at the first play and unlocks the leg's character (its trophy is
    // shown only), and the distance is saved.
    [Fact]
    public void TsubakiRunGrantsLegRewardAndSavesDistance()
    {
        ResultTests.EnterCard(GameConstants.Mode.SOLO_MODE);
        var info = ResultTests.MakeBattle(300, 200, (3, 4, 100));
        Assert.False(XrpcDataManager.Instance.CharaCustomize.GetUnlock(4));
        RunEvent<SystemEventData2304Tsubaki>("2304Tsubaki", info);
        var data = XrpcDataManager.Instance.EventData.Event2304;
        Assert.Equal(1, data.runDistance);
        Assert.True(data.isStartEvent && data.dirty);
        Assert.True(XrpcDataManager.Instance.CharaCustomize.GetUnlock(4));
    }

    // The result's dispatch: after the personal result, ResultScene hands the event running at the server's clock (here
    // yocchando's trade shop, its battle reward of 18 kept at time-up) to its event manager; only its record is saved before
    // the scene returns. Before every event's period, the result plays none; past its end the event is no longer answered.
    [Fact]
    public void ResultScenePlaysOnlyTheRunningEvent()
    {
        ResultTests.EnterCard(GameConstants.Mode.SOLO_MODE);
        var info = ResultTests.MakeBattle(300, 200, (3, 4, 100));
        var events = XrpcDataManager.Instance.EventData;
        EventSaveData[] Played() => events.GetType().GetFields().Select(f => (EventSaveData)f.GetValue(events)).Where(e => e.dirty).ToArray();
        At(2022, 1, 9);
        Assert.NotNull(ResultTests.RunResult(info));
        Assert.Empty(Played());
        InPeriod("2311Yocchando");
        Assert.NotNull(ResultTests.RunResult(info));
        Assert.Equal(new EventSaveData[] { events.Event2311YocchandoData }, Played());
        Assert.Equal((18, true), (events.Event2311YocchandoData.currencyCount, events.Event2311YocchandoData.isStartEvent));
        GameServer.XrpcServer.Skew += TimeSpan.FromDays(30);   // past its end, with the system data as fetched: not running
        Assert.Null(SystemDataManager.Instance.GetEventData<SystemEventData2311Yocchando>("2311Yocchando"));
    }

    // Treasure dig: the time-out digs an undug spot; a treasure there grants the round's next reward; the board and the count are saved.
    [Fact]
    public void TreasureDigTimeOutHitGrantsNextReward()
    {
        ResultTests.EnterCard(GameConstants.Mode.SOLO_MODE);
        var info = ResultTests.MakeBattle(300, 200, (3, 4, 100));
        var saved = XrpcDataManager.Instance.EventData.Event2305;
        saved.acquiredRewardCount = 4;   // round 2: rewards 3..5, one of them found
        saved.pointStatus = new System.Collections.Generic.List<int> { 2, 1, 3, 3, 3, 3, 3, 3, 3, 3 };   // GOT, OPENED, the rest treasure
        RunEvent<SystemEventData2305Treasure>("2305Treasure", info);
        Assert.Equal(5, saved.acquiredRewardCount);
        Assert.Equal(2, saved.pointStatus.Count(p => p == 2));
        Assert.Equal(7, saved.pointStatus.Count(p => p == 3));
        Assert.Equal(1, XrpcDataManager.Instance.PossessionData.GetSkillLevel(3));   // the round's second reward, SKIL00000003
    }

    // Kakigori: the gauge's needle stopped by decide in its GREAT zone stamps 5 ice; 2 reach the first threshold and grant its
    // reward, 3 carry over; the phase's ice count, the play count and the progress are saved.
    [Fact]
    public void KakigoriGaugeStampsIceAndGrantsThreshold()
    {
        ResultTests.EnterCard(GameConstants.Mode.SOLO_MODE);
        var info = ResultTests.MakeBattle(300, 200, (3, 4, 100));
        var saved = XrpcDataManager.Instance.EventData.Event2307;
        saved.firstIceCount = 3;
        var gear = XrpcDataManager.Instance.PossessionData.GetGear((GameConstants.Gear)1);
        RunEvent<SystemEventData2307Kakigori>("2307Kakigori", info, f =>
        {
            var gauge = UnityEngine.Object.FindObjectOfType<GaugeUI>();
            var needle = gauge != null && gauge.IsActive ? Part<Animator>(gauge, "RouletteAnim").GetCurrentAnimatorStateInfo(0).normalizedTime : 0f;
            IOBehaviour.Main.SetInput(BooleanInputType.Decision, needle >= 0.72f && needle < 0.78f);
        });
        Assert.Equal((8, 1), (saved.firstIceCount, saved.count));
        Assert.Equal(0.5f, saved.firstItemProgress);
        Assert.Equal(0.25f, saved.progress);
        Assert.Equal(gear + 1, XrpcDataManager.Instance.PossessionData.GetGear((GameConstants.Gear)1));
    }

    // Trade shop (wedding): the battle pays 18 flowers to the 18 saved. The player trades the first item (price 18, one in stock),
    // which is then sold out and can't be picked; the second (36) can't be traded for the 18 left; the third (18, unlimited stock,
    // 7 taken before) is traded for them. The prices are taken, the items granted, the acquired counts and the currency saved.
    [Fact]
    public void WeddingTradeShopTradesForCurrency()
    {
        ResultTests.EnterCard(GameConstants.Mode.SOLO_MODE);
        var info = ResultTests.MakeBattle(300, 200, (3, 4, 100));
        var saved = XrpcDataManager.Instance.EventData.Event2306;
        (saved.isStartEvent, saved.firstWeddingCount, saved.firstAcquiredItems) = (true, 18, new System.Collections.Generic.List<int> { 0, 0, 7 });
        int step = 0;
        var refused = new System.Collections.Generic.List<bool>();
        bool openInReward = false;
        UnityEngine.UI.Button Item(int i) => Part<UnityEngine.UI.Button>(UnityEngine.Object.FindObjectsOfType<TradeItemButton>().FirstOrDefault(b => Part<int>(b, "index") == i), "button");
        TradeExecuteButton Execute() => UnityEngine.Object.FindObjectsOfType<TradeAction>().Select(a => Part<TradeExecuteButton>(a, "TradeExecuteButton")).First(b => b.OnPress != null);
        RunEvent<SystemEventData2306Wedding>("2306Wedding", info, f =>
        {
            // the player on the shown shop, a touch every half second while it takes them
            var third = UnityEngine.Object.FindObjectsOfType<TradeItemButton>().FirstOrDefault(b => Part<int>(b, "index") == 2);
            // the UI stays locked while a trade's reward plays
            openInReward |= third != null && Item(2).interactable && UnityEngine.Object.FindObjectsOfType<TradeRewardAction>().Any(a => a.IsActive);
            if (third == null || third.OnPress == null || !Item(2).interactable || f % 30 != 0) return;
            switch (step++)
            {
                case 0: Item(0).onClick.Invoke(); break;
                case 1: Part<UnityEngine.UI.Button>(Execute(), "button").onClick.Invoke(); break;
                case 2: refused.Add(!Item(0).interactable); Item(1).onClick.Invoke(); break;
                case 3: refused.Add(Part<GameObject>(Execute(), "disableButton").activeSelf); Item(2).onClick.Invoke(); break;
                case 4: Part<UnityEngine.UI.Button>(Execute(), "button").onClick.Invoke(); break;
                case 5: Decide(); break;
            }
        });
        Assert.Equal(new[] { true, true }, refused);
        Assert.False(openInReward);
        Assert.Equal(new[] { 1, 0, 8 }, saved.firstAcquiredItems);
        Assert.Equal(0, saved.firstWeddingCount);
        Assert.True(XrpcDataManager.Instance.Check("HEAD00000002"));
    }

    static void BingoLineAndTimeUpTrade<TEvent, TData, TScene>(string id, ChaseGame.UserData.EventSaveData record, string item)
        where TEvent : Component where TData : SystemEventDataBase where TScene : Component
    {
        ResultTests.EnterCard(GameConstants.Mode.SOLO_MODE);
        var info = ResultTests.MakeBattle(300, 200, (3, 4, 100));
        dynamic saved = XrpcDataManager.Instance.EventData.GetType().GetFields().First(f => f.FieldType == record.GetType()).GetValue(XrpcDataManager.Instance.EventData);
        saved.isStartEvent = true;
        saved.bingoCardNumber = 77;
        saved.openedNumbers = new System.Collections.Generic.List<int> { 1, 2, 3, 4, 5, 6, 7, 8 };
        RunEvent<TData>(id, info);
        Assert.Equal(new[] { 1, 0, 0 }, (System.Collections.Generic.List<int>)saved.acquiredItems);
        Assert.Empty((System.Collections.Generic.List<int>)saved.openedNumbers);
        Assert.NotEqual(77, (int)saved.bingoCardNumber);
        Assert.Equal(1, (int)saved.count);
        Assert.True(XrpcDataManager.Instance.Check(item));
    }

    // Halloween bingo: the last number of the card is drawn, every line is made, a new card is dealt, and at the shop's
    // time-up the preselected item (price 0, first in stock) is traded; the card and the acquired items are saved.
    [Fact]
    public void HalloweenBingoLineOpensShopAndTimeUpTrades() =>
        BingoLineAndTimeUpTrade<HalloweenEvent, SystemEventData2310Halloween, HalloweenEventBingoScene>("2310Halloween", new ChaseGame.UserData.Event2310HalloweenData(), "HEAD00000003");

    // Christmas bingo: the same card and shop, with the server's prices waived: the preselected item is traded at time-up.
    [Fact]
    public void ChristmasBingoTradesWithPricesWaived() =>
        BingoLineAndTimeUpTrade<ChaseGame.EventTrade.Christmas2312.ChristmasEvent, SystemEventData2312Christmas, ChaseGame.EventTrade.Christmas2312.ChristmasEventBingoScene>("2312Christmas", new ChaseGame.UserData.Event2312ChristmasData(), "BODY00000003");

    // Sakuramochi exchange (a result mini-event through the result event manager): 18 tokens are given, the player picks
    // the first item (price 18, one in stock) and trades; the tokens, the stock and the item are saved.
    [Fact]
    public void SakuramochiExchangeTradesTokens()
    {
        ResultTests.EnterCard(GameConstants.Mode.SOLO_MODE);
        var info = ResultTests.MakeBattle(300, 200, (3, 4, 100));
        var saved = XrpcDataManager.Instance.EventData.Event2303;
        InPeriod("2303sakuramochi");
        var manager = UnityEngine.Object.Instantiate(Resources.Load<ResultEventManager>("Result/ResultEventManager").gameObject).GetComponent<ResultEventManager>();
        var mochi = manager.GetComponentInChildren<Sakuramochi2303>();
        int step = 0;
        bool done = false;
        manager.StartCoroutine(Run(manager.StartEvent(info.ResultPlayerInfoList[0], true), () => done = true));
        for (int f = 0; f < 60 * 60 && !done; f++)
        {
            var buttons = mochi == null ? null : Part<System.Collections.Generic.List<SakuramochiItemDataButton>>(Part<SakuramochiItemDataButtonList>(mochi, "m_TradeItemDataButtonList"), "m_SakuramochiItemDataListButtons");
            if (f % 30 == 0 && IOBehaviour.Main.GetBoolean(BooleanOutputType.ResultEventCanExit))
            {
                if (step == 0) Part<UnityEngine.UI.Button>(buttons[0], "m_TradeItemButton").onClick.Invoke();
                if (step == 1) Part<UnityEngine.UI.Button>(Part<TradeButton>(mochi, "m_TradeButton"), "m_TradeButton").onClick.Invoke();
                if (step == 3) Decide();
                step++;
            }
            Engine.Step();
            IOBehaviour.Main.SetInput(BooleanInputType.Decision, false);
        }
        Assert.True(done);
        Assert.Equal(0, saved.first_count);
        Assert.Equal(new[] { 0, 3 }, saved.first_remains);
        Assert.True(saved.dirty);
        Assert.True(XrpcDataManager.Instance.Check("HEAD00000002"));
    }

    // Ekiden (a result mini-event): the player's run distance (1.2 km) passes the first checkpoint, whose reward is granted,
    // and the saved distance grows by it.
    [Fact]
    public void EkidenRunPassesCheckpointAndSavesDistance()
    {
        ResultTests.EnterCard(GameConstants.Mode.SOLO_MODE);
        var info = ResultTests.MakeBattle(300, 200, (3, 4, 100));
        info.Players[0].RunDistance = 1200;
        var saved = XrpcDataManager.Instance.EventData.Event2301;
        InPeriod("2301ekiden");
        var prefab = Resources.Load<ResultEventEkiden>("Result/Ekiden");
        var root = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Result/EventRoot"));
        var ekiden = UnityEngine.Object.Instantiate(prefab.gameObject, root.transform.Find("Events")).GetComponent<ResultEventEkiden>();
        ekiden.SetDatas(info.ResultPlayerInfoList[0], true);
        bool done = false;
        ekiden.StartCoroutine(Run(ekiden.MainEvent(), () => done = true));
        for (int f = 0; f < 60 * 120 && !done; f++) Engine.Step();
        Assert.True(done);
        Assert.Equal(1200, saved.runDistance);
        Assert.True(saved.dirty && saved.isStartEvent);
        Assert.Equal(1, XrpcDataManager.Instance.PossessionData.GetSkillLevel(2));   // the first checkpoint's SKIL00000002
        Assert.Equal(0, XrpcDataManager.Instance.PossessionData.GetSkillLevel(3));
    }

    // Bingo 2302 (a result mini-event): with two numbers left on the first card, the play's two draws fill it; the lines
    // grant the card's reward, and the next card starts with no numbers.
    [Fact]
    public void Bingo2302LineGrantsCardRewardAndNextCard()
    {
        ResultTests.EnterCard(GameConstants.Mode.SOLO_MODE);
        var info = ResultTests.MakeBattle(300, 200, (3, 4, 100));
        var saved = XrpcDataManager.Instance.EventData.Event2302;
        InPeriod("2302bingo");
        saved.numbers = Enumerable.Range(1, 14).ToList();
        var prefab = Resources.Load<ResultEventBingo2302>("Result/Bingo2302");
        var root = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Result/EventRoot"));
        var bingo = UnityEngine.Object.Instantiate(prefab.gameObject, root.transform.Find("Events/List")).GetComponent<ResultEventBingo2302>();
        bingo.SetDatas(info.ResultPlayerInfoList[0], false);
        bool done = false;
        bingo.StartCoroutine(Run(bingo.MainEvent(), () => done = true));
        for (int f = 0; f < 60 * 120 && !done; f++) Engine.Step();
        Assert.True(done);
        Assert.Equal(1, saved.bingoCard);
        Assert.Empty(saved.numbers);
        Assert.True(saved.dirty);
        Assert.Equal(1, XrpcDataManager.Instance.PossessionData.GetSkillLevel(3));   // card 1's reward, SKIL00000003
    }

    // Idol trade shop: the gauge's time-out makes 3 (BAD), added to the shop's currency; with 5 needed for the first item
    // nothing is traded at time-up, and the currency is saved.
    [Fact]
    public void IdolGaugeMakesCurrencyForTheShop()
    {
        ResultTests.EnterCard(GameConstants.Mode.SOLO_MODE);
        var info = ResultTests.MakeBattle(300, 200, (3, 4, 100));
        var saved = XrpcDataManager.Instance.EventData.Event2309;
        saved.isStartEvent = true;
        saved.firstCurrencyCount = 1;
        RunEvent<SystemEventData2309Idol>("2309Idol", info);
        Assert.Equal(4, saved.firstCurrencyCount);
        Assert.Equal(new[] { 0, 0 }, saved.firstAcquiredItems);
        Assert.Equal(1, saved.count);
    }

    // Bingo: the card is 1..9 laid out by its number's seed; three columns, three rows and two diagonals count as lines.
    [Fact]
    public void BingoLineCheck()
    {
        var bingo = Resources.Load<ChaseGame.EventTrade.Halloween.BingoAction>("Event/Bingo");
        System.Collections.Generic.List<int> Card(int number, params int[] cells)
        {
            bingo.Setup(number, new System.Collections.Generic.List<int>());
            var layout = (System.Collections.Generic.List<int>)typeof(ChaseGame.EventTrade.Halloween.BingoAction).GetField("NumberList", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(bingo);
            bingo.Setup(number, cells.Select(c => layout[c]).ToList());
            return layout;
        }
        var first = Card(1234);
        Assert.Equal(Enumerable.Range(1, 9), first.OrderBy(n => n));
        Assert.Equal(first, Card(1234));
        Assert.NotEqual(first, Card(4321));
        Card(1234, 0, 1, 2);
        Assert.Equal(new[] { BingoType.HORIZONTAL_1 }, bingo.CheckBingo(3));
        Card(1234, 2, 5, 8, 7);
        Assert.Equal(new[] { BingoType.VERTICAL_3 }, bingo.CheckBingo(3));
        Card(1234, 0, 4, 8);
        Assert.Equal(new[] { BingoType.BACKSLASH }, bingo.CheckBingo(3));
        Card(1234, 2, 4, 6, 3, 5);
        Assert.Equal(new[] { BingoType.HORIZONTAL_2, BingoType.SLASH }, bingo.CheckBingo(3));
        Card(1234, 0, 1, 3, 5, 7, 8);
        Assert.Empty(bingo.CheckBingo(3));
        Card(1234, 0, 1, 2, 3, 4, 5, 6, 7, 8);
        Assert.Equal(8, bingo.CheckBingo(3).Count);
    }

    // Kakigori: the target is the first threshold above the total, counted from the previous one; past the last,
    // targets repeat every last gap, and what is left over counts toward the next target.
    [Fact]
    public void KakigoriThresholdsAndCarryOver()
    {
        var norma = new NormaCurrency(3, new System.Collections.Generic.List<int> { 5, 10, 20 });
        Assert.Equal((0, 5, 3, 2), (norma.TargetNormaIndex, norma.TargetBorder, norma.TargetCount, norma.NeedCount));
        Assert.False(norma.CheckNorma(1));
        Assert.True(norma.CheckNorma(2));
        norma.Add(5);   // 2 reach the first threshold, 3 carry over to the next card
        Assert.Equal((1, 5, 3, 2), (norma.TargetNormaIndex, norma.TargetBorder, norma.TargetCount, norma.NeedCount));
        norma.Add(12);
        Assert.Equal((2, 10, 0, 10), (norma.TargetNormaIndex, norma.TargetBorder, norma.TargetCount, norma.NeedCount));
        norma.Add(14);
        Assert.Equal((2, 10, 4, 6), (norma.TargetNormaIndex, norma.TargetBorder, norma.TargetCount, norma.NeedCount));
    }
}
