using System.Collections;
using System.Linq;
using System.Reflection;
using ChaseGame.Auth;
using ChaseGame.Entry;
using ChaseGame.UserData;
using GameServer;
using KAMUNITY;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

// The entry behind the licence check: EntryRoot loaded under a scene-stack root, as UJKGameRoot loads it after the attract loop
// (with the TapEffect sub-scene it adds first), stepped by the frame loop, with inputs on the cabinet I/O stand-in and touches on
// the screens' own buttons and pads.
public class EntryTests
{
    const string Card = "E004010000000001";

    readonly SceneStackBase root;
    object result;
    bool ended;

    public EntryTests()
    {
        Engine.Reset();
        XrpcServer.Reset();
        UJKPlaySession.Unload();
        XrpcDataManager.Instance.SetNewData();
        AvsEa3Coin.SetBalance(0);
        root = new GameObject("UJKGameRoot").AddComponent<SceneStackBase>();
        root.StartCoroutine(root.co_scene_stack("TapEffect"));
        Engine.Run(2);
    }

    void StartEntry()
    {
        result = null;
        ended = false;
        root.StartCoroutine(root.co_scene_stack("EntryRoot", null, ud => result = ud.sceneReturn, () => ended = true));
    }

    static string Top() => SceneManager.GetSceneAt(SceneManager.sceneCount - 1).name;

    // Steps until the scene is on top and has had half a second to start; false when the entry ends first.
    bool RunTo(string scene, float seconds = 60)
    {
        for (int f = 0; f < seconds * 60 && !ended; f++)
        {
            Engine.Step();
            if (Top() == scene)
            {
                Engine.Run(30);
                return true;
            }
        }
        return false;
    }

    void RunToEnd(float seconds = 120)
    {
        for (int f = 0; f < seconds * 60 && !ended; f++) Engine.Step();
        Assert.True(ended);
    }

    void Run(IEnumerator co)
    {
        bool done = false;
        root.StartCoroutine(Then(co, () => done = true));
        while (!done) Engine.Step();
    }

    static IEnumerator Then(IEnumerator co, System.Action end) { yield return co; end(); }

    static void Press(BooleanInputType b)
    {
        IOBehaviour.Main.SetInput(b, true);
        Engine.Step();
        IOBehaviour.Main.SetInput(b, false);
        Engine.Step();
    }

    static T Field<T>(object o, string name) =>
        (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);

    static void PadInput(string pin)
    {
        var pad = Object.FindObjectOfType<ChaseGame.Entry.NumberPad.NumberPad>();
        foreach (var d in pin) Touch(pad, "Plate" + System.Array.IndexOf(pad.Pattern, d - '0'));
        Engine.Run(10);
    }

    static void Touch(Component under, string button) => under.transform.Find(button).GetComponent<Button>().onClick.Invoke();

    // The PIN check dialog's digit keys.
    static void PinKeys(string pin) { foreach (var d in pin) Touch(AuthDialogCreator.AuthDialogComponent, "Key" + d); }

    // Keys of the hiragana layout, touched by their letters; "゛" is the voicing key.
    static void NameKeys(string keys)
    {
        var nameSet = Object.FindObjectOfType<EntryNameSet>();
        var layout = Field<KeyboardLayoutAsset[]>(nameSet, "layouts")[0].keyList;
        var buttons = Field<Button[]>(nameSet, "inputbButtons");
        foreach (var k in keys) buttons[layout.FindIndex(x => x.parameter == k.ToString())].onClick.Invoke();
    }

    static string NameTitle() => Field<TextMeshProUGUI>(Object.FindObjectOfType<EntryNameSet>(), "title_sub_text").text;

    static void NameDecide()
    {
        Field<Button>(Object.FindObjectOfType<EntryNameSet>(), "KetteiButton").onClick.Invoke();
        Engine.Run(5);
    }

    // A new card from the reader through terms, PIN, registration, guide and name up to the payment step.
    string NewPlayerToPayment(string name)
    {
        StartEntry();
        Assert.True(RunTo("EntryCardScan"));
        IOBehaviour.Main.TouchCard(Card);
        Assert.True(RunTo("EntryTOS"));
        Press(BooleanInputType.Decision);
        Assert.True(RunTo("EntrySignUpSetPIN"));
        PadInput("1234");
        PadInput("1234");
        Assert.True(RunTo("EntrySignUpGuide"));
        var shown = Field<TextMeshProUGUI>(Object.FindObjectOfType<EntrySignUpGuide>(), "m_cardNumberText").text;
        Press(BooleanInputType.Decision);
        Assert.True(RunTo("EntryNameSet"));
        NameKeys(name);
        NameDecide();
        Assert.True(RunTo("EaCoinConsume"));
        return shown;
    }

    // A new card registers with its PIN, shows its card number, takes a name and reaches the payment step, which refuses
    // while nothing is paid: the entry ends with BCONSUME and returns false.
    [Fact]
    public void NewCardRegistersAndPaymentStepRefusesUnpaid()
    {
        var shown = NewPlayerToPayment("かた゛");
        Assert.Matches("^[0-9A-Z]{4} [0-9A-Z]{4} [0-9A-Z]{4} [0-9A-Z]{4}$", shown);
        Assert.True(XrpcServer.CheckPin(Card, "1234"));
        Assert.Equal("1234", EntrySceneData.CardPass);
        Assert.Equal("かだ", XrpcDataManager.Instance.UserCustomize.Name);
        Assert.True(XrpcDataManager.Instance.UserPlay.IsAcceptTOS(2));
        RunToEnd();
        Assert.Equal(false, result);
        Assert.Equal(EntrySceneData.BREAK_ENTEY.BCONSUME, EntrySceneData.BreakEntry);
        Assert.Equal(0, UJKPlaySession.Instance.playCount);
    }

    // The test's own coins pay the payment step: the entry returns true, the play count goes up by one, the credits are
    // booked once as credits; then the caution notice returns true.
    [Fact]
    public void CoinsPayTheEntryThenCautionShows()
    {
        NewPlayerToPayment("はる");
        int plays = XrpcDataManager.Instance.UserPlay.PlayCount;
        int need = UJKPlaySession.GetNeedCredits(UJKConsumeType.Charge);
        CreditManager.Instance.InsertCoin(need * CreditManager.GetTransInfoFromTestModeValue().coin2credit);
        RunToEnd();
        Assert.Equal(true, result);
        Assert.Equal(plays + 1, XrpcDataManager.Instance.UserPlay.PlayCount);
        Assert.Equal(1, UJKPlaySession.Instance.playCount);
        Assert.Equal((need, 0), (UJKPlaySession.Instance.consumeCreditCount, UJKPlaySession.Instance.consumePaseliPrice));
        Assert.Equal(0UL, CreditManager.Instance.GetSlot(CreditManager.SlotIndex.Slot0).coin);

        object caution = null;
        root.StartCoroutine(root.co_scene_stack("EntryCaution", null, ud => caution = ud.sceneReturn));
        Engine.Run(60);
        Assert.Contains("EntryCaution", Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name));
        Engine.Run(60 * 10);
        Assert.Equal(true, caution);
    }

    // The first play: a new card paid with coins, its data saved and checked out at the end as UJKGameRoot does.
    void FirstPlay(string name)
    {
        NewPlayerToPayment(name);
        CreditManager.Instance.InsertCoin(UJKPlaySession.GetNeedCredits(UJKConsumeType.Charge) * CreditManager.GetTransInfoFromTestModeValue().coin2credit);
        RunToEnd();
        Assert.Equal(true, result);
        Run(XrpcDataManager.Instance.CoSaveAll(false));
        Run(XrpcDataManager.Instance.CoCheckOut());
        Run(XrpcDataManager.DestroyAsync());
        UJKPlaySession.Unload();
    }

    // The same card again passes the PIN check, loads the name the first play saved, shows the profile (a hide-name toggle is
    // written to the user data) and pays from the test's PASELI balance, booked once as PASELI.
    [Fact]
    public void ReturningCardLoadsSavedDataAndPaysWithPaseli()
    {
        FirstPlay("はる");
        Assert.Equal("", XrpcDataManager.Instance.UserCustomize.Name);
        AvsEa3Coin.SetBalance(1000);
        StartEntry();
        Assert.True(RunTo("EntryCardScan"));
        IOBehaviour.Main.TouchCard(Card);
        Assert.True(RunTo("EntryPINCheck"));
        PinKeys("1234");
        Assert.True(RunTo("EntryShowPlayerData"));
        Assert.Equal("はる", XrpcDataManager.Instance.UserCustomize.Name);
        Assert.Equal(1, XrpcDataManager.Instance.UserPlay.PlayCount);
        Field<Toggle>(Object.FindObjectOfType<EntryShowPlayerData>(), "m_DisplayName").isOn = true;
        Assert.True(XrpcDataManager.Instance.UserCustomize.GetHideNameBattleMyself());
        Press(BooleanInputType.Decision);
        Assert.True(RunTo("EaCoinCheckIn"));
        RunToEnd();
        Assert.Equal(true, result);
        int price = UJKPlaySession.Instance.GetPaseliPrice(UJKConsumeType.Charge);
        Assert.Equal((0, price), (UJKPlaySession.Instance.consumeCreditCount, UJKPlaySession.Instance.consumePaseliPrice));
        Assert.Equal(1000 - price, AvsEa3Coin.Balance);
        Assert.Equal(2, XrpcDataManager.Instance.UserPlay.PlayCount);
    }

    void NewCardTo(string scene)
    {
        StartEntry();
        Assert.True(RunTo("EntryCardScan"));
        IOBehaviour.Main.TouchCard(Card);
        Assert.True(RunTo("EntryTOS"));
        Press(BooleanInputType.Decision);
        if (scene == "EntryNameSet")
        {
            Assert.True(RunTo("EntrySignUpSetPIN"));
            PadInput("1234");
            PadInput("1234");
            Assert.True(RunTo("EntrySignUpGuide"));
            Press(BooleanInputType.Decision);
        }
        Assert.True(RunTo(scene));
    }

    // A new PIN of one repeated digit (9999 as well as 0000) is refused, and so is a confirmation that differs; the third
    // refusal ends the entry with BINCORRECTPIN, and the card is not registered.
    [Fact]
    public void NewPinRefusesRepeatedDigitsAndMismatchAtMostThreeTimes()
    {
        NewCardTo("EntrySignUpSetPIN");
        string Text() => Field<TextMeshProUGUI>(Object.FindObjectOfType<EntrySignUpSetPIN>(), "m_text").text;
        PadInput("9999");
        Assert.Contains("登録できません", Text());
        Engine.Run(150);
        PadInput("1234");
        PadInput("5678");
        Assert.Contains("異なる暗証番号", Text());
        Engine.Run(150);
        PadInput("0000");
        Assert.Contains("失敗", Text());
        RunToEnd();
        Assert.Equal(false, result);
        Assert.Equal(EntrySceneData.BREAK_ENTEY.BINCORRECTPIN, EntrySceneData.BreakEntry);
        Assert.Equal(XrpcServer.StatusNotRegistered, XrpcServer.Inquire(Card, out _));
    }

    // A returning card's PIN is checked on the server: two wrong PINs are refused and the check goes on, the third ends the
    // entry with BAUTH.
    [Fact]
    public void ReturningCardWrongPinEndsEntryOnTheThird()
    {
        XrpcServer.Register(Card, "1234");
        StartEntry();
        Assert.True(RunTo("EntryCardScan"));
        IOBehaviour.Main.TouchCard(Card);
        Assert.True(RunTo("EntryPINCheck"));
        var dialog = AuthDialogCreator.AuthDialogComponent;
        for (int i = 0; i < 3; i++)
        {
            Assert.Equal(AuthDialog.Status.Processing, dialog.DialogStatus);
            PinKeys("4321");
        }
        Assert.Equal(AuthDialog.Status.Break, dialog.DialogStatus);
        RunToEnd();
        Assert.Equal(false, result);
        Assert.Equal(EntrySceneData.BREAK_ENTEY.BAUTH, EntrySceneData.BreakEntry);
    }

    // The name keyboard: the voicing keys turn は into ば and ぱ, a ninth letter replaces the eighth; an empty name and a name
    // holding a word of the screen's banned-word list are refused and leave the name unset; the next valid name is taken.
    [Fact]
    public void NameInputRefusesEmptyAndBannedNames()
    {
        NewCardTo("EntryNameSet");
        var nameSet = Object.FindObjectOfType<EntryNameSet>();
        string Typed() => Field<string>(nameSet, "playerName");
        NameDecide();
        Assert.Contains("入力</color>されていません", NameTitle());
        NameKeys("は゛");
        Assert.Equal("ば", Typed());
        var layout = Field<KeyboardLayoutAsset[]>(nameSet, "layouts")[0].keyList;
        Field<Button[]>(nameSet, "inputbButtons")[layout.FindIndex(k => k.keyType == KeyType.HalfDakuon)].onClick.Invoke();
        Assert.Equal("ぱ", Typed());
        Field<Button>(nameSet, "DeleteButton").onClick.Invoke();
        NameKeys("あくそ");
        NameDecide();
        Assert.Contains("使用できない単語", NameTitle());
        Assert.Equal("", XrpcDataManager.Instance.UserCustomize.Name);
        Assert.Equal("EntryNameSet", Top());
        Field<Button>(nameSet, "DeleteButton").onClick.Invoke();
        Field<Button>(nameSet, "DeleteButton").onClick.Invoke();
        NameKeys("いうえおかきくけ");
        Assert.Equal("あいうえおかきけ", Typed());
        NameDecide();
        Assert.Equal("あいうえおかきけ", XrpcDataManager.Instance.UserCustomize.Name);
    }

    // An empty name decided in the frame the entry timer runs out is refused too: the entry ends as a cancel.
    [Fact]
    public void EmptyNameDecidedAsTheTimerEndsIsRefused()
    {
        NewCardTo("EntryNameSet");
        while (EntrySceneData.TimerSystem.Now > 1.5f / 60) Engine.Step();
        NameDecide();
        RunToEnd();
        Assert.Equal("", XrpcDataManager.Instance.UserCustomize.Name);
        Assert.Equal(EntrySceneData.BREAK_ENTEY.BCANSEL, EntrySceneData.BreakEntry);
    }

    // Server refusals end the entry with false: a card checked in on another cabinet, and a save made by a newer version of
    // the game, which also shows the error dialog.
    [Fact]
    public void ServerRefusalsReturnFalse()
    {
        var card = XrpcServer.Register(Card, "1234");
        XrpcServer.CheckIn(card.refid, "OTHER0001");
        StartEntry();
        Assert.True(RunTo("EntryCardScan"));
        IOBehaviour.Main.TouchCard(Card);
        RunToEnd();
        Assert.Equal(false, result);
        Assert.Equal(EntrySceneData.BREAK_ENTEY.BCONNECTION, EntrySceneData.BreakEntry);

        XrpcServer.CheckOut(card.refid, "OTHER0001");
        XrpcServer.Save(card.refid, "{\"version\":" + (XrpcDataManager.DataVersion + 1) + "}", null);
        UJKPlaySession.Unload();
        StartEntry();
        Assert.True(RunTo("EntryCardScan"));
        IOBehaviour.Main.TouchCard(Card);
        Assert.True(RunTo("EntryPINCheck"));
        PinKeys("1234");
        bool Shown() => Object.FindObjectsOfType<TextMeshProUGUI>().Any(t => t.text.StartsWith("新しいバージョン"));
        for (int f = 0; f < 60 * 10 && !Shown(); f++) Engine.Step();
        Assert.True(Shown());
        RunToEnd();
        Assert.False(Shown());
        Assert.Equal(false, result);
        Assert.Equal(EntrySceneData.BREAK_ENTEY.BOLD_VERSION, EntrySceneData.BreakEntry);
    }

    // A returning card that is no longer bound shows the terms again after the PIN check and is bound again on the server; its
    // saved data stays (the profile shows the saved name).
    [Fact]
    public void UnboundCardAcceptsTermsAgainAndIsBound()
    {
        FirstPlay("はる");
        XrpcServer.Inquire(Card, out var record);
        record.binded = false;
        StartEntry();
        Assert.True(RunTo("EntryCardScan"));
        IOBehaviour.Main.TouchCard(Card);
        Assert.True(RunTo("EntryPINCheck"));
        PinKeys("1234");
        Assert.True(RunTo("EntryTOS"));
        Assert.False(record.binded);
        Press(BooleanInputType.Decision);
        Assert.True(RunTo("EntryShowPlayerData"));
        Assert.True(record.binded);
        Assert.Equal("はる", XrpcDataManager.Instance.UserCustomize.Name);
    }

    // A guest (decide at the card scan, no card) skips the card steps and pays with the test's coins: true, no card entry.
    [Fact]
    public void GuestPaysWithCoinsWithoutCard()
    {
        StartEntry();
        Assert.True(RunTo("EntryCardScan"));
        Press(BooleanInputType.Decision);
        Assert.True(RunTo("EaCoinConsume"));
        CreditManager.Instance.InsertCoin(UJKPlaySession.GetNeedCredits(UJKConsumeType.Charge) * CreditManager.GetTransInfoFromTestModeValue().coin2credit);
        RunToEnd();
        Assert.Equal(true, result);
        Assert.True(EntrySceneData.IsGuestPlayer);
        Assert.False(UJKPlaySession.Instance.isCardEntry);
        Assert.Equal(UJKPlaySession.GetNeedCredits(UJKConsumeType.Charge), UJKPlaySession.Instance.consumeCreditCount);
    }
}
