using System;
using System.Collections.Generic;
using System.Linq;
using ChaseGame;
using ChaseGame.Customize;
using ChaseGame.UserData;
using GameServer;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class CustomizeTests
{
    public CustomizeTests() => Engine.Reset();

    List<string> exits = new List<string>();

    void Open(Action<XrpcDataManager> before = null)
    {
        XrpcServer.Reset();
        ContinueTests.EnterWithCard("E004010000000901");
        before?.Invoke(XrpcDataManager.Instance);
        var root = new GameObject("root").AddComponent<SceneStackBase>();
        root.StartCoroutine(root.co_scene_stack("CustomizeSelectRoot", null, ud => exits.Add("exit " + ud.sceneReturn), () => exits.Add("unloaded")));
        Engine.Run(60 * 3);
    }

    // One step of the stick to the right: pushed for a frame, let go, and the list left to settle.
    static void StickRight()
    {
        IOBehaviour.Main.SetInput(Vector2InputType.ARENA_STICK, new Vector2(1f, 0f));
        Engine.Step();
        IOBehaviour.Main.SetInput(Vector2InputType.ARENA_STICK, Vector2.zero);
        Engine.Run(60 * 2);
    }

    // Yes on the level-up dialog: the cabinet's decide button, the dialog's cursor starting on yes.
    static void Yes() { ContinueTests.Press(BooleanInputType.Decision); Engine.Run(30); }
    static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();
    static XrpcDataManager Data => XrpcDataManager.Instance;

    // A blank child of a blank object, carrying a blank T (the engine's scene content).
    internal static T Child<T>(Component under, string path) where T : Component => under.transform.Find(path).gameObject.GetComponent<T>();

    // A touch on one of the screen's own buttons, then the screen left to settle.
    static void Touch(Component button, int frames = 30) { button.GetComponent<Button>().onClick.Invoke(); Engine.Run(frames); }
    // A tap on the screen's own button that the scene pairs with a data slot.
    static void Tap(Component data, Type buttonType) => Touch(Child<Button>(data.gameObject.GetComponent(buttonType), "m_button"));
    static Component Slot(Component ui, string list, int i, Type type) => ui.transform.Find(list + i).gameObject.GetComponent(type);
    // A tap on the header's tab button for a mode.
    static void Mode(CustomizeConstants.SettingMode mode) => Touch(Child<Button>(Find<CustomizeSubUIHeader>(), "ItemButtons" + (int)mode));
    // A touch on a button of character select ("CustomizeButton" dress up, "ChangeButton" hito/oni, "EnterButton" decide).
    static void Select(string button) => Touch(Child<Button>(Find<CharacterSelect>(), button), 60 * 3);
    static void Exit() => Touch(Find<CustomizeSubUIExitButton>(), 60 * 3);
    static string Shown(CustomizeSubUIDressUp dress) => string.Join(" ", Enumerable.Range(0, 3).Select(i => (DressUpItemData)Slot(dress, "itemDataList", i, typeof(DressUpItemData))).Where(d => d.IsEnable).Select(d => d.ItemID));

    // From character select (the stick one step right, then the dress-up button) into customize main.
    void ToCustomize(Action<XrpcDataManager> before = null, bool oni = false)
    {
        Open(before);
        StickRight();
        if (oni) Select("ChangeButton");
        Select("CustomizeButton");
    }

    // A character chosen in character select, then a head part (marked as worn), a body part from the body tab, a skill and two skill
    // level-ups (paid with bonus points, the second's cost redrawn) in customize main, each written to the user data; the exit returns to
    // character select, whose decide ends the scene with NON.
    [Fact]
    public void SelectedCharacterDressSkillAndLevelUpLandInUserData()
    {
        ToCustomize(d => { d.Add("HEAD00000005", 1); d.Add("BODY00000005", 1); d.Add("SKIL00000002", 1); d.CharaCustomize.AddLevelBonus(2, 3); });
        Assert.Equal(2, Data.UserCustomize.SelectCharacterID);

        var dress = Find<CustomizeSubUIDressUp>();
        var head = (DressUpItemData)Slot(dress, "itemDataList", 0, typeof(DressUpItemData));
        Tap(head, typeof(DressUpItemButton));
        Assert.Equal("HEAD00000005", Data.CharaCustomize.GetCharaData(2).HitoHeadAccessaryId);
        Assert.True(head.Selected);
        Tap(Slot(dress, "categoryList", 1, typeof(DressUpTabData)), typeof(DressUpTabButton));
        Tap(Slot(dress, "itemDataList", 0, typeof(DressUpItemData)), typeof(DressUpItemButton));
        Assert.Equal("BODY00000005", Data.CharaCustomize.GetCharaData(2).HitoBodyAccessaryId);

        Mode(CustomizeConstants.SettingMode.SKILL);
        Tap(Slot(Find<CustomizeSubUISkill>(), "itemDataList", 0, typeof(SkillSettingItemData)), typeof(SkillSettingItemButton));
        Assert.Equal(2, Data.CharaCustomize.GetSkillID(2));

        Mode(CustomizeConstants.SettingMode.LEVELUP);
        var lvup = Find<CustomizeSubUILvup>();
        Tap(Slot(lvup, "skillDataList", 1, typeof(LvupSettingItemData)), typeof(LvupSettingItemButton));
        Yes();
        Tap(Slot(lvup, "skillDataList", 2, typeof(LvupSettingItemData)), typeof(LvupSettingItemButton));
        Yes();
        int unique = MasterDataManager.GetInstance().CharaData.GetCharaData(2).skillIDs[0];
        Assert.Equal(3, Data.PossessionData.GetSkillLevel(unique));
        Assert.Equal(0, Data.CharaCustomize.GetLevelBonus(2));

        Assert.Equal((1, 1, 2), (Data.MissionData.GetMissionCount(1, 3), Data.MissionData.GetMissionCount(1, 2), Data.MissionData.GetMissionCount(2, 2)));

        Exit();
        Select("EnterButton");
        Assert.Equal(new[] { "exit NON", "unloaded" }, exits);
        ContinueTests.RunToEnd(Data.CoSaveAll(false));
        var saved = Newtonsoft.Json.JsonConvert.DeserializeObject<XrpcDataManager.SaveData>(XrpcServer.Load(UJKPlaySession.Instance.refId));
        Assert.Equal((2, "HEAD00000005", 2), (saved.UserCustomize.SelectCharacterID, saved.CharaCustomize.GetCharaData(2).HitoHeadAccessaryId, saved.CharaCustomize.GetCharaData(2).skillID));
    }

    // Equip rules: the list offers a part only in a role its master row allows and on a character the row lists. The oni look chosen
    // in character select opens customize on the oni; its reset slot puts the default back; the hito/oni switch there turns the list
    // and the taps to the hito.
    [Fact]
    public void DressPartsFollowTheirRowsRoleAndCharacters()
    {
        ToCustomize(d => { d.Add("HEAD00000001", 1); d.Add("HEAD00000005", 1); d.Add("HEAD00000006", 1); }, oni: true);
        Assert.Equal(CustomizeConstants.DisplayRole.Oni, CustomizeSceneData.CharaRole);
        var chara = Data.CharaCustomize.GetCharaData(2);
        var dress = Find<CustomizeSubUIDressUp>();
        Assert.Equal("HEAD00000006", Shown(dress));
        Tap(Slot(dress, "itemDataList", 0, typeof(DressUpItemData)), typeof(DressUpItemButton));
        Assert.Equal(("HEAD00000006", "HEAD00000002"), (chara.OniHeadAccessaryId, chara.HitoHeadAccessaryId));
        var weaponTab = (DressUpTabData)Slot(dress, "categoryList", 3, typeof(DressUpTabData));
        Assert.True(weaponTab.IsEnable);
        Tap(Child<DressUpItemData>(dress, "resetButton"), typeof(DressUpItemButton));
        Assert.Equal("HEAD00000002", chara.OniHeadAccessaryId);

        Touch(Find<CustomizeSubUIChangeRoleButton>());
        Assert.Equal(CustomizeConstants.DisplayRole.Hito, CustomizeSceneData.CharaRole);
        Assert.Equal("HEAD00000005", Shown(dress));
        Tap(Slot(dress, "itemDataList", 0, typeof(DressUpItemData)), typeof(DressUpItemButton));
        Assert.Equal(("HEAD00000002", "HEAD00000005"), (chara.OniHeadAccessaryId, chara.HitoHeadAccessaryId));
        Assert.False(weaponTab.IsEnable);
    }

    // The dress list shows owned parts the character can wear in the role, newest first; the sort buttons switch to name order and
    // reverse it, and the choice is kept in the user data.
    [Fact]
    public void DressListSortedByRecordOrNameAndKept()
    {
        ToCustomize(d => { d.PossessionData.SetAccessaryPossession("HEAD00000005", 100); d.PossessionData.SetAccessaryPossession("HEAD00000004", 200); d.Add("HEAD00000006", 1); });
        var dress = Find<CustomizeSubUIDressUp>();
        Assert.Equal("HEAD00000004 HEAD00000005", Shown(dress));
        Child<Button>(dress, "sortUI/SortTypeButton").onClick.Invoke();
        Assert.Equal("HEAD00000005 HEAD00000004", Shown(dress));
        Child<Button>(dress, "sortUI/SortOrderButton").onClick.Invoke();
        Assert.Equal("HEAD00000004 HEAD00000005", Shown(dress));
        Assert.Equal(((int)DressUpSort.SortType.NAME, (int)DressUpSort.SortOrderType.UP), (Data.UserCustomize.SelectDressSortType, Data.UserCustomize.SelectDressSortOrderType));
    }

    // A level-up that costs more bonus points than the character holds opens no dialog and changes nothing.
    [Fact]
    public void LevelUpRefusedWhenBonusIsShort()
    {
        ToCustomize(d => d.CharaCustomize.AddLevelBonus(2, 1));
        Mode(CustomizeConstants.SettingMode.LEVELUP);
        var lvup = Find<CustomizeSubUILvup>();
        Tap(Slot(lvup, "skillDataList", 1, typeof(LvupSettingItemData)), typeof(LvupSettingItemButton));
        Yes();
        int unique = MasterDataManager.GetInstance().CharaData.GetCharaData(2).skillIDs[0];
        Assert.Equal(0, Data.PossessionData.GetSkillLevel(unique));
        Assert.Equal(1, Data.CharaCustomize.GetLevelBonus(2));
    }

    // A character that is neither unlocked nor released by the server is not in the list: stick steps pass from the last selectable
    // character back to the first. Once unlocked it can be chosen. After the steps the dress-up button still opens dress up.
    [Fact]
    public void LockedCharacterNotSelectable()
    {
        var file = System.IO.Path.GetTempFileName();
        var path = XrpcServer.SystemDataPath;
        var sys = Newtonsoft.Json.Linq.JObject.Parse(System.IO.File.ReadAllText(path));
        sys["enableCharacter"]["enable_chara_list"] = new Newtonsoft.Json.Linq.JArray(1, 2);
        System.IO.File.WriteAllText(file, sys.ToString());
        try
        {
            XrpcServer.SystemDataPath = file;
            foreach (var unlocked in new[] { false, true })
            {
                Engine.Reset();
                Open(d => d.CharaCustomize.UnlockChara(3, unlocked));
                var seen = new List<int>();
                for (int i = 0; i < 3; i++)
                {
                    StickRight();
                    seen.Add(Data.UserCustomize.SelectCharacterID);
                }
                Assert.Equal(unlocked ? new[] { 2, 3, 1 } : new[] { 2, 1, 2 }, seen);
                Assert.Null(Find<CustomizeSubUIDressUp>());
                // the change clip has given the controls back: the dress-up button opens dress up
                Select("CustomizeButton");
                Assert.NotNull(Find<CustomizeSubUIDressUp>());
            }
        }
        finally { XrpcServer.SystemDataPath = path; XrpcServer.Reset(); System.IO.File.Delete(file); }
    }

    // The other tabs: an ability into slot 3, two chat slots swapped, a title (counted for its mission) and a BGM; the new marks of the
    // shown items are released when the screen closes.
    [Fact]
    public void AbilityChatTitleAndBgmLandInUserData()
    {
        ToCustomize(d => { d.Add("ABIL00000006", 1); foreach (var c in new[] { 1, 2, 3, 4 }) d.Add("CHAT0000000" + c, 1); d.Add("SHOG00000002", 1); d.Add("BGMU00000102", 1); });

        Mode(CustomizeConstants.SettingMode.ABILITY);
        var ability = Find<CustomizeSubUIAbility>();
        Tap(Slot(ability, "customizeDataList", 1, typeof(AbilitySettingData)), typeof(AbilitySettingButton));
        Tap(Slot(ability, "itemDataList", 0, typeof(AbilitySettingData)), typeof(AbilitySettingButton));
        Assert.Equal((4, 6), (Data.CharaCustomize.GetAbilityID(2, 2), Data.CharaCustomize.GetAbilityID(2, 3)));

        Mode(CustomizeConstants.SettingMode.CHAT);
        var chat = Find<CustomizeSubUIChat>();
        Tap(Slot(chat, "customizeDataList", 4, typeof(ChatCustomizeData)), typeof(ChatCustomizeButton));
        Tap(Slot(chat, "itemDataList", 1, typeof(ChatCustomizeData)), typeof(ChatCustomizeButton));
        Assert.Equal((GameConstants.ChatCategory)1, Data.CharaCustomize.GetChatCategory(2, GameConstants.Role.Hito, 4));
        Assert.Equal(GameConstants.ChatCategory.Invalid, Data.CharaCustomize.GetChatCategory(2, GameConstants.Role.Hito, 1));

        Mode(CustomizeConstants.SettingMode.SHOGO);
        Tap(Slot(Find<CustomizeSubUIShogo>(), "itemDataList", 0, typeof(ShogoSettingItemData)), typeof(ShogoSettingItemButton));
        Assert.Equal(2, Data.CharaCustomize.GetShogoID(2));
        Assert.Equal(1, Data.MissionData.GetMissionCount(2, 1));

        Mode(CustomizeConstants.SettingMode.BGM);
        Tap(Slot(Find<CustomizeSubUIBGM>(), "itemDataList", 0, typeof(BGMSettingItemData)), typeof(BGMSettingItemButton));
        Assert.Equal(102, Data.UserCustomize.SelectBGM);

        Assert.True(Data.PossessionData.IsAbilityNew(6));
        Exit();
        Assert.False(Data.PossessionData.IsAbilityNew(6));
        Assert.False(Data.PossessionData.IsShogoNew(2));
    }

    // Character select's icons are eased by frame (and the helper also eases by time): a second ease on a Transform that is
    // still moving takes it over at once, so the first stops where it is and the second runs to its own end.
    [Fact]
    public void SecondEaseOnAMovingIconTakesItOver()
    {
        var icon = new GameObject("icon").AddComponent<Image>();
        icon.StartCoroutine(icon.transform.EasingPerFrame(new Vector3(10, 0, 0), 10, TransformEasing.ParamMode.Position));
        Engine.Run(3);
        icon.StartCoroutine(icon.transform.EasingPerFrame(new Vector3(-10, 0, 0), 10, TransformEasing.ParamMode.Position));
        Engine.Run(30);
        Assert.Equal(new Vector3(-10, 0, 0), icon.transform.localPosition);

        icon.StartCoroutine(icon.transform.Easing(new Vector3(10, 0, 0), 0.2f));
        Engine.Run(3);
        icon.StartCoroutine(icon.transform.Easing(new Vector3(0, 5, 0), 0.2f));
        Engine.Run(30);
        Assert.Equal(new Vector3(0, 5, 0), icon.transform.localPosition);
    }
}
