using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ChaseGame;
using ChaseGame.UserData;
using GameServer;
using TestModeSkeleton;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static TestModeSkeleton.CabinetDef;

public class ModeSelectTests
{
    public ModeSelectTests() => Engine.Reset();

    static void Run(IEnumerator e) { while (e.MoveNext()) if (e.Current is IEnumerator inner) Run(inner); }

    // The state the entry leaves: system data from the server, a registered card checked in, new data saved and loaded,
    // and the practice settings object UJKGameRoot adds before mode select.
    static void CardPlayer(string card = "E004010000000007")
    {
        XrpcServer.Reset();
        CabinetManager.Game.unSaveData.PrivateMatch = GameOptionsDef.PrivateMatch.OFF;
        SystemDataManager.Instance.GetSystemData(null);
        MasterDataManager.LoadMasterData();
        var rec = XrpcServer.Register(card, "1357");
        UJKPlaySession.Instance.SetEntryResult(new CardUid(CardUid.CardType.FeliCa, card), true, true, rec.refid, rec.dataid, false);
        Run(XrpcDataManager.Instance.CoCheckIn());
        XrpcDataManager.Instance.SetNewData();
        Run(XrpcDataManager.Instance.CoSaveAll(true));
        Run(XrpcDataManager.Instance.CoLoadAll("", null));
        UJKGameRoot.AddPracticeSettings();
    }

    static FieldInfo FieldOf(Type t, string name) => t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public) ?? FieldOf(t.BaseType, name);
    static object Field(object o, string name) => FieldOf(o.GetType(), name).GetValue(o);

    // The seven day slots of the login bonus sheet (the scene's content), kept for the assertions after the scene is gone.
    static List<LoginBonusRewardView> loginBonusDays;

    static void Press(BooleanInputType type)
    {
        IOBehaviour.Main.SetInput(type, true);
        Engine.Step();
        IOBehaviour.Main.SetInput(type, false);
    }

    // Loads "ModeSelect" under a scene stack root as UJKGameRoot.SelectMode does, then steps it until it hands back its
    // option, pressing decide every half second (when decide is set) and calling the script every frame.
    static ModeSelectOption? RunModeSelect(ModeSelectParameter param, Action<ModeSelectScene> script = null, bool decide = true, int seconds = 200)
    {
        var root = new GameObject("root").AddComponent<SceneStackBase>();
        object ret = null; bool done = false;
        root.StartCoroutine(root.co_scene_stack("ModeSelect", param, ud => ret = ud.sceneReturn, () => done = true));
        ModeSelectScene scene = null;
        for (int i = 0; i < 60 * seconds && !done; i++)
        {
            if (!scene && (scene = UnityEngine.Object.FindObjectOfType<ModeSelectScene>())) loginBonusDays = ((LoginBonusSheetView)Field(scene, "m_loginBonusSheet")).RewardViews.ToList();
            if (scene && script != null) script(scene);
            if (decide && i % 30 == 29) Press(BooleanInputType.Decision); else Engine.Step();
        }
        return done ? (ModeSelectOption?)ret : null;
    }

    static bool Operatable => IOBehaviour.Main.GetBoolean(BooleanOutputType.GAME_OPERATABLE);

    // Decides the mode under the cursor, then on the battle type prompt takes the left (local) side.
    static void LocalOnBattlePrompt(ModeSelectScene s)
    {
        if (!Operatable) return;
        if (!((ModeSel)Field(s, "m_modeSel")).IsDecided) Press(BooleanInputType.Decision);
        else if (!((ModeSelBattleSelect)Field(s, "m_battleSel")).IsDecided) { Press(BooleanInputType.MENU_LEFT); Press(BooleanInputType.Decision); }
    }

    // On a first visit the news, login bonus and presents are given, then decide picks the mode under the cursor
    // (practice for a new rank-1 player), its settings are saved, and the option is handed back.
    [Fact]
    public void J6_FirstVisitGrantsBonusesAndReturnsTheChosenMode()
    {
        CardPlayer();
        int gear = XrpcDataManager.Instance.PossessionData.GetGear(GameConstants.Gear.ExchangeToken);
        var result = RunModeSelect(new ModeSelectParameter(null, 0, false));
        Assert.Equal(ModeSelectOption.Practice, result);
        var data = XrpcDataManager.Instance;
        Assert.Equal(SystemDataManager.Instance.Informations.Max(i => i.start_date), data.UserCustomize.ReadLatestInformationVersion);
        Assert.Equal(gear + 10 + 50, data.PossessionData.GetGear(GameConstants.Gear.ExchangeToken));
        Assert.Empty(data.LoginBonusReceipts);
        // The receipt of the sheet's first content stamps the first day and points at the next.
        string State(int day) => ((Animator)Field(loginBonusDays[day], "m_markAnimator")).GetCurrentAnimatorClipInfo(0)[0].clip.name;
        Assert.Equal(("masu_gettoday_loop", "masu_next"), (State(0), State(1)));
        // The league trophy present is left for the league reset.
        Assert.Equal(new[] { ItemCategory.LEAGUE_TITLE }, data.PresentReceipts.Select(r => BaseID.GetCategory(r.baseid)));
        var practice = data.UserCustomize.SelectPracticeModeParameter;
        Assert.Contains(practice.Item2, SystemDataManager.Instance.GameConfigPractice.stage);
        var settings = UnityEngine.Object.FindObjectOfType<PracticeSettings>();
        Assert.Equal((practice.Item1, practice.Item2, practice.Item3), (settings.CPULv, settings.StageID, settings.StartRole));
    }

    // Later visits start on the battle mode (also after a local match); decide then the left side of the battle
    // prompt gives a local match. Private match turns local off: the prompt is skipped and the same input gives the
    // nationwide match.
    [Fact]
    public void J6_BattleGivesLocalOrNationwideAndPrivateMatchTurnsOffLocal()
    {
        CardPlayer();
        var later = new ModeSelectParameter(new[] { ModeSelectOption.Zenkoku }, 1, false);
        Assert.Equal(ModeSelectOption.Local, RunModeSelect(later, LocalOnBattlePrompt, decide: false));
        Assert.True(ModeSelectScene.isLocalMatch);
        XrpcDataManager.Instance.UserCustomize.SetSelectMode(GameConstants.Mode.Local);   // as UJKGameRoot keeps it
        Engine.Reset();
        CabinetManager.Game.unSaveData.PrivateMatch = GameOptionsDef.PrivateMatch.ON;
        try
        {
            UJKGameRoot.AddPracticeSettings();
            Assert.Equal(ModeSelectOption.Zenkoku, RunModeSelect(later, LocalOnBattlePrompt, decide: false));
            Assert.False(ModeSelectScene.isLocalMatch);
        }
        finally { CabinetManager.Game.unSaveData.PrivateMatch = GameOptionsDef.PrivateMatch.OFF; }
    }

    // The cursor starts on the last selected mode unless that mode is off (shop once a session). With no input the 30 s
    // timer decides the mode under the cursor.
    [Fact]
    public void CursorStartsOnLastModeUnlessOffAndTimerDecides()
    {
        CardPlayer();
        XrpcDataManager.Instance.UserCustomize.SetSelectMode(GameConstants.Mode.Shop);
        float start = Time.time;
        Assert.Equal(ModeSelectOption.Shop, RunModeSelect(new ModeSelectParameter(new[] { ModeSelectOption.Zenkoku }, 1, false), decide: false));
        Assert.InRange(Time.time - start, 30f, 40f);
        Engine.Reset();
        UJKGameRoot.AddPracticeSettings();
        Assert.Equal(ModeSelectOption.Zenkoku, RunModeSelect(new ModeSelectParameter(new[] { ModeSelectOption.Shop }, 1, false)));
    }

    // What the mode select's mission window shows, opened by a tap on the mission button on a later visit: the page
    // toggles (by title id) and each row's "count／target". Decide closes the window, then picks the mode.
    static (int[] pages, string[] rows) MissionWindowShows()
    {
        (int[], string[]) shown = (null, null);
        bool tapped = false;
        Assert.NotNull(RunModeSelect(new ModeSelectParameter(new[] { ModeSelectOption.Zenkoku }, 1, false), s =>
        {
            var window = (MissionWindow)Field(s, "m_missionWindow");
            if (!tapped && Operatable) { tapped = true; ((UnityEngine.UI.Button)Field(window, "m_missionButton")).onClick.Invoke(); }
            if (shown.Item1 != null || !window.IsOpen()) return;
            var page = Field(window, "m_missionPage");
            var toggles = (Dictionary<int, UnityEngine.UI.Toggle>)Field(Field(page, "m_selectToggles"), "m_pageTogglesDic");
            var rows = (List<ChaseGame.Mission.MissionList>)Field(page, "m_missionLists");
            shown = (toggles.Keys.ToArray(), rows.Select(r => ((TMPro.TMP_Text)Field(r, "m_missionNum")).text).ToArray());
        }));
        return shown;
    }

    // Progress is counted by mission type up to each target; a page shows once its prerequisite pages are all
    // clear; the save marks a cleared page rewarded, so it counts no more and leaves the window.
    [Fact]
    public void J7_MissionProgressPagesAndRewardedOnce()
    {
        CardPlayer();
        var missions = XrpcDataManager.Instance.MissionData;
        missions.AddMissionTypeCount(MissionParam.MISSION_TYPE.SOLO_PLAY, 5);
        missions.AddMissionTypeCount(MissionParam.MISSION_TYPE.SKILL_SET_NUM, 2);
        var (pages, rows) = MissionWindowShows();
        Assert.Equal(new[] { 1 }, pages);
        Assert.Equal(new[] { "３／３回", "２／５回", "０／１回" }, rows);
        missions.AddMissionTypeCount(MissionParam.MISSION_TYPE.SKILL_SET_NUM, 3);
        missions.AddMissionTypeCount(MissionParam.MISSION_TYPE.COORDINATE_TAKE);
        Assert.True(missions.IsAllClear(1));
        Assert.False(missions.GetAllCleared(1));
        Engine.Reset();
        UJKGameRoot.AddPracticeSettings();
        Assert.Equal(new[] { 1, 2 }, MissionWindowShows().pages);
        Assert.True(ResultGrantsMissionReward());
        Assert.True(XrpcDataManager.Instance.PossessionData.GetShogoPossession(2));
        Run(XrpcDataManager.Instance.CoSaveAll(false));
        Run(XrpcDataManager.Instance.CoLoadAll("", null));
        Assert.True(XrpcDataManager.Instance.MissionData.GetAllCleared(1));
        Assert.False(XrpcDataManager.Instance.MissionData.GetAllCleared(2));
        Engine.Reset();
        UJKGameRoot.AddPracticeSettings();
        Assert.Equal(new[] { 2 }, MissionWindowShows().pages);
        Assert.False(ResultGrantsMissionReward());
    }

    // A won ranked battle's result screen: whether its mission step granted a page's reward.
    static bool ResultGrantsMissionReward()
    {
        Engine.Reset();
        UnityEngine.SceneManagement.SceneManager.ReferencedAsset = ResultTests.MasterTable;
        IOBehaviour.Main.SetBoolean(BooleanOutputType.MissionFinished, false);
        Assert.NotNull(ResultTests.RunResult(ResultTests.MakeBattle(300, 200, (3, 4, 100))));
        return IOBehaviour.Main.GetBoolean(BooleanOutputType.MissionFinished);
    }

    // A visit in a stamp card's period stamps it once (the other card, not running, is not shown) and shows the mission
    // window; a stamp that reaches a border grants that border's reward, and the stamp count, visit count and progress are
    // saved in the event data. A full QMA card is not shown again.
    [Fact]
    public void J20_StampCardsStampOncePerVisitAndRewardAtBorders()
    {
        CardPlayer();
        var data = XrpcDataManager.Instance;
        var qma = data.EventData.Event2307QMA;
        var talbetor = data.EventData.Event2309TALBETOR;
        qma.stampCount = 4;       // left by four earlier visits
        talbetor.stampCount = 4;
        int gear = data.PossessionData.GetGear(GameConstants.Gear.ExchangeToken);
        bool windowShown = false;
        void Visit(string eventId)
        {
            EventTests.InPeriod(eventId);
            Engine.Reset();
            UJKGameRoot.AddPracticeSettings();
            Assert.NotNull(RunModeSelect(new ModeSelectParameter(null, 0, false), s => windowShown |= ((MissionWindow)Field(s, "m_missionWindow")).IsOpen()));
        }
        try
        {
            Visit("2307QMA");
            Assert.True(windowShown);
            Assert.Equal((5, 1, 1f, true), (qma.stampCount, qma.count, qma.progress, qma.dirty));
            Assert.True(data.PossessionData.GetShogoPossession(2));
            Assert.Equal((4, 0), (talbetor.stampCount, talbetor.count));

            Visit("2309TALBETOR2023");
            Assert.Equal((5, 1, 0.5f, true), (talbetor.stampCount, talbetor.count, talbetor.progress, talbetor.dirty));
            Assert.Equal(gear + 10 + 50 + 1, data.PossessionData.GetGear(GameConstants.Gear.ExchangeToken));

            Visit("2307QMA");
            Assert.Equal((5, 1), (qma.stampCount, qma.count));
        }
        finally { XrpcServer.Skew = TimeSpan.Zero; }
    }

    // League reset at the first visit of a new season: rank 4 and below kept with their exp; 5 to 4, 6-7 to 5,
    // 8 to 7, above 8 to 8, each with exp 50; the player's season becomes the running one and the league trophy
    // present is granted.
    [Fact]
    public void LeagueResetFollowsTheRankTable()
    {
        var table = new[] { (4, 4, 30), (5, 4, 50), (7, 5, 50), (8, 7, 50), (12, 8, 50) };
        foreach (var (before, after, exp) in table)
        {
            Engine.Reset();
            CardPlayer();
            var data = XrpcDataManager.Instance;
            data.UserPlay.IncrementPlayCount();
            data.UserPlay.IncrementPlayCount();
            data.UserPlay.SetMatchingRank((GameConstants.MatchingRank)before, 30);
            data.LeagueData.SeasonId = 0;   // last played in the season before
            Assert.NotNull(RunModeSelect(new ModeSelectParameter(null, 0, false)));
            Assert.Equal(((GameConstants.MatchingRank)after, exp), (data.UserPlay.MatchingRank, data.UserPlay.MatchExp));
            Assert.Equal(SystemDataManager.Instance.League.season_id, data.LeagueData.SeasonId);
            Assert.True(data.Check("TRPH00000001"));
            Assert.Empty(data.PresentReceipts);
        }
    }

    // News shows on a first visit only while a piece is newer than the read version, and is then marked read.
    [Fact]
    public void NewsShownUntilReadVersionReachesTheLatest()
    {
        CardPlayer();
        var customize = XrpcDataManager.Instance.UserCustomize;
        var dates = SystemDataManager.Instance.Informations.Select(i => i.start_date).OrderBy(d => d).ToList();
        bool NewsShown()
        {
            bool shown = false;
            Engine.Reset();
            UJKGameRoot.AddPracticeSettings();
            RunModeSelect(new ModeSelectParameter(null, 0, false), s => shown |= ((Animator)Field(Field(s, "m_informationPopup"), "m_animator")).GetCurrentAnimatorClipInfo(0)[0].clip.name.StartsWith("mode_information"));
            return shown;
        }
        Assert.True(NewsShown());
        Assert.Equal(dates.Last(), customize.ReadLatestInformationVersion);
        Assert.False(NewsShown());
        customize.ReadLatestInformationVersion = dates.First();
        Assert.True(NewsShown());
        Assert.Equal(dates.Last(), customize.ReadLatestInformationVersion);
    }

    // A birthday is shown on a first visit while one of its rewards is not owned, and every reward is granted.
    [Fact]
    public void BirthdayRewardsGrantedWhileNotOwned()
    {
        CardPlayer();
        var reward = SystemDataManager.Instance.Birthday[0].reward[0];
        Assert.False(XrpcDataManager.Instance.Check(reward));
        Assert.NotNull(RunModeSelect(new ModeSelectParameter(null, 0, false)));
        Assert.True(XrpcDataManager.Instance.Check(reward));
    }

    // On a first play the tutorial prompt comes before the modes; taking it hands back Tutorial with no mode select.
    // Tutorial is once a session.
    [Fact]
    public void FirstPlayTutorialPromptTakenReturnsTutorial()
    {
        CardPlayer();
        Assert.True(XrpcDataManager.Instance.UserPlay.IsFirstPlay);
        bool modeSelectShown = false;
        var result = RunModeSelect(new ModeSelectParameter(null, 0, false), s =>
        {
            var prompt = (ModeSelTutorialSel)Field(s, "m_tutorialSel");
            modeSelectShown |= ((ModeSel)Field(s, "m_modeSel")).IsDecided;
            if (Operatable && prompt.SelectMenu == ModeSelTutorialSel.Option.NoSelect && !prompt.IsDecided)
            {
                Press(BooleanInputType.MENU_LEFT);
                Press(BooleanInputType.Decision);
            }
        });
        Assert.Equal(ModeSelectOption.Tutorial, result);
        Assert.False(modeSelectShown);
        // Back from the tutorial (UJKGameRoot passes it in the history): its title is given, and it is off for the
        // session, so the cursor left on it moves to battle.
        XrpcDataManager.Instance.UserCustomize.SetSelectMode(GameConstants.Mode.Tutorial);
        Engine.Reset();
        UJKGameRoot.AddPracticeSettings();
        Assert.Equal(ModeSelectOption.Zenkoku, RunModeSelect(new ModeSelectParameter(new[] { ModeSelectOption.Tutorial }, 1, false)));
        Assert.True(XrpcDataManager.Instance.PossessionData.GetShogoPossession(5));
    }

    // Login bonus pairing: the day's receipt stamps the slot of its content; a fragment of a character already owned is
    // swapped for a title item, so the fragments stay as they were.
    [Fact]
    public void LoginBonusFragmentOfOwnedCharacterBecomesTitle()
    {
        CardPlayer();
        var data = XrpcDataManager.Instance;
        Assert.NotNull(RunModeSelect(new ModeSelectParameter(null, 0, false)));   // day 1
        data.CharaCustomize.UnlockChara(2, true);
        Run(data.CoSaveAll(false));
        try
        {
            XrpcServer.Skew = TimeSpan.FromDays(1);
            Run(data.CoLoadAll("", null));
            int fragments = data.CharaCustomize.GetCharaFragment(2), titles = data.PossessionData.GetGear(GameConstants.Gear.TITLE);
            Assert.Equal("FRAG00000002", data.LoginBonusReceipts.Single().baseid);   // day 2
            Engine.Reset();
            UJKGameRoot.AddPracticeSettings();
            Assert.NotNull(RunModeSelect(new ModeSelectParameter(null, 0, false)));
            Assert.Equal((fragments, titles + 1), (data.CharaCustomize.GetCharaFragment(2), data.PossessionData.GetGear(GameConstants.Gear.TITLE)));
        }
        finally { XrpcServer.Skew = TimeSpan.Zero; }
        Assert.Empty(data.LoginBonusReceipts);
        string State(int day) => ((Animator)Field(loginBonusDays[day], "m_markAnimator")).GetCurrentAnimatorClipInfo(0)[0].clip.name;
        Assert.Equal(("masu_gettoday_loop", "masu_next"), (State(1), State(2)));
    }
}
