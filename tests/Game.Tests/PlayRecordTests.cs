using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ChaseGame;
using ChaseGame.UserData;
using GameServer;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class PlayRecordTests
{
    public PlayRecordTests()
    {
        Engine.Reset();
        XrpcServer.Reset();
        GameOverReserve.Clear();
        KAMUNITY.AvsEa3Coin.SetBalance(0);
    }

    // The root's steps after a play are its own coroutines; the root stays inactive (its attract loop
    // ends in the licence error) and holds what the play's scenes handed it.
    internal static UJKGameRoot RootAfterPlay(Dictionary<string, object> sceneArguments)
    {
        var go = new GameObject("UJKGameRoot");
        go.SetActive(false);
        var root = go.AddComponent<UJKGameRoot>();
        typeof(UJKGameRoot).GetField("m_SceneArguments", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(root, sceneArguments);
        return root;
    }

    internal static IEnumerator Step(UJKGameRoot root, string name, params object[] args)
    {
        return (IEnumerator)typeof(UJKGameRoot).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(root, args);
    }

    // What the battle (ResultInfo) and the result scene hand the root after one local play.
    internal static Dictionary<string, object> OnePlay(int contributePoint)
    {
        var info = new ResultInfo { ListIndexClientPlayer = 0, WinTeam = GameConstants.Team.A, MatchingId = "M1", HumCount = 1, TimeRemain = 12.5f };
        info.Players.Add(new ResultPlayerInfo { Team = GameConstants.Team.A, KillGetterCount = 3, MatchingPower = 1200 });
        info.Players.Add(new ResultPlayerInfo { Team = GameConstants.Team.B, IsCom = true });
        info.Roles.Add(GameConstants.Role.Human);
        info.Roles.Add(GameConstants.Role.Oni);
        info.MasterKeyList[0] = 35;
        return new Dictionary<string, object>
        {
            ["mode_select"] = (int)ModeSelectOption.Local,
            ["entry_play_count"] = 1,
            ["battle_result"] = info,
            ["result"] = new Dictionary<string, object>
            {
                ["ContributePoint"] = contributePoint, ["medals"] = new List<MedalDataParam>(), ["Exp"] = 150, ["StageId"] = "STAGE01",
                ["IsAllChara"] = false, ["mvp"] = true, ["mvpEntryNumber"] = 0,
            },
        };
    }

    // After a play with a card the root saves the player's data to the server, sends the play and
    // income logs, the IO counts and the memory status; the next entry with the same card loads the saved data back.
    [Fact]
    public void PlayIsSavedByCardAndLogged()
    {
        const string card = "E004010000000201";
        ContinueTests.EnterWithCard(card);
        string refId = UJKPlaySession.Instance.refId;
        var ioCount = new GameObject("io").AddComponent<UJKIOCount>();
        CreditManager.Instance.InsertCoin(1);
        var billing = new BillingOperator(new GameObject("billing").AddComponent<BillingDialog>(), UJKConsumeType.Charge, null);
        Assert.False(billing.keepWaiting);
        UJKPlaySession.Instance.GameStartEvent();

        XrpcDataManager.Instance.UserPlay.AddContributePointHistory(77);
        XrpcDataManager.Instance.UserCustomize.SetHeadphoneVolume(7);
        IOBehaviour.Main.SetInput(BooleanInputType.Decision, true);
        Engine.Step();
        var root = RootAfterPlay(OnePlay(77));
        ContinueTests.RunToEnd(Step(root, "CoUserDataSave"));
        ContinueTests.RunToEnd(Step(root, "SendPlayLog"));
        ContinueTests.RunToEnd(Step(root, "CoSendIncomeLog"));
        ContinueTests.RunToEnd(Step(root, "CoSendIOCount", ioCount));
        ContinueTests.RunToEnd(Step(root, "CoReleaseGameResource"));
        ContinueTests.RunToEnd(Step(root, "CoSendMemoryStatus", "game end"));

        var play = JObject.Parse(XrpcServer.Logs.Single(l => l.kind == "playlog").json);
        Assert.Equal(refId, (string)play["refId"]);
        Assert.Equal((77, "STAGE01", 3, 0, true), ((int)play["data"]["contributePoint"], (string)play["data"]["stageId"],
            (int)play["data"]["killCount"], (int)play["data"]["result"], (bool)play["data"]["isMvp"]));
        var income = JObject.Parse(XrpcServer.Logs.Single(l => l.kind == "income").json);
        Assert.Equal((refId, 1, 100), ((string)income["refId"], (int)income["credit"], (int)income["icPoint"]));
        Assert.Equal(1, (int)JObject.Parse(XrpcServer.Logs.Single(l => l.kind == "iocount").json)["JoyStickButtonOp"]);
        Assert.Equal("game end", (string)JObject.Parse(XrpcServer.Logs.Last(l => l.kind == "memory").json)["timing"]);

        ContinueTests.EnterWithCard(card);
        Assert.Equal(refId, UJKPlaySession.Instance.refId);
        Assert.Equal(new[] { 77 }, XrpcDataManager.Instance.UserPlay.ContributePointHistory);
        Assert.Equal(7, XrpcDataManager.Instance.UserCustomize.GetHeadphoneVolume());
    }

    // SettingSync, live from entry to game end, copies the saved settings into the setting objects of the
    // HeadPhonesSetting scene and writes each change back; unplugging the headphones keeps their volume, and its end
    // writes none of the neutral values it leaves in the setting objects.
    [Fact]
    public void SettingsFollowSavedDataAndWriteChangesBack()
    {
        ContinueTests.EnterWithCard("E004010000000202");
        var saved = XrpcDataManager.Instance.UserCustomize;
        saved.SetCameraSensitivity(4);
        saved.SetHeadphoneVolume(6);
        saved.SetAutoChangeSkill(true);
        var root = new GameObject("UJKGameRoot").AddComponent<SceneStackBase>();
        root.StartCoroutine(root.co_scene_stack("HeadPhonesSetting"));
        Engine.Run(2);
        var sync = root.gameObject.AddComponent(typeof(UJKGameRoot).Assembly.GetType("SettingSync"));
        var headphones = Object.FindObjectOfType<HeadPhonesSetting>();
        var camera = Object.FindObjectOfType<CameraSpeedSetting>();
        var skill = Object.FindObjectOfType<SkillChangeSetting>();
        Assert.Equal((6, 4, true), (headphones.volume, camera.Speed, skill.AutoChangeSkill));

        camera.Speed = 2;
        skill.AutoChangeSkill = false;
        Assert.False(saved.GetAutoChangeSkill());
        skill.AutoChangeSkill = true;
        IOBehaviour.Main.SetInput(BooleanInputType.AnalogThreeTriger3, true);
        Engine.Step();
        headphones.volume = 9;
        Engine.Step();
        Assert.Equal(9, IOBehaviour.Main.GetInt(IntOutputType.HeadPhoneVolume));
        IOBehaviour.Main.SetInput(BooleanInputType.AnalogThreeTriger3, false);
        Engine.Step();
        Object.Destroy(sync);
        Engine.Step();
        Assert.Equal((9, 2, true), (saved.GetHeadphoneVolume(), saved.GetCameraSensitivity(), saved.GetAutoChangeSkill()));
        Assert.Equal((1, false), (headphones.volume, headphones.EnableSetting));
    }
}
