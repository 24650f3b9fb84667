using System.Linq;
using ChaseGame;
using ChaseGame.UserData;
using GameServer;
using KAMUNITY;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class DebugQcTests
{
    public DebugQcTests() => Engine.Reset();

    // Loads a scene with the stand-in loader and answers its root object.
    internal static GameObject Load(string scene)
    {
        SceneManager.LoadSceneAsync(scene, LoadSceneMode.Additive);
        Engine.Run(3);
        return SceneManager.GetSceneByName(scene).GetRootGameObjects()[0];
    }

    internal static void Click(GameObject root, string button)
    {
        root.transform.Find(button).GetComponent<Button>().onClick.Invoke();
        Engine.Step();
    }

    // The data menu steps the matching rank by one within RANK_0001..RANK_0014 (its label spelled so) and the rank exp by
    // ten, not below 1 and, under RANK_0013, not above 99; a character's level-down from 1 stays within the EXP table.
    [Fact]
    public void DebugMenuDataEditsRankAndExpWithinTheirLimits()
    {
        XrpcServer.Reset();
        SystemDataManager.Instance.GetSystemData(null);
        XrpcDataManager.Instance.SetNewData();
        var play = XrpcDataManager.Instance.UserPlay;
        play.SetMatchingRank(GameConstants.MatchingRank.RANK_0013, 95);
        var menu = Load("DebugMenuData");
        Click(menu, "m_BtnMatchingRankExpUp");
        Assert.Equal(105, play.MatchExp);
        Click(menu, "m_BtnMatchingRankDown");
        Assert.Equal((GameConstants.MatchingRank.RANK_0012, 99), (play.MatchingRank, play.MatchExp));
        Click(menu, "m_BtnMatchingRankExpUp");
        Assert.Equal(99, play.MatchExp);
        for (int i = 0; i < 12; i++) Click(menu, "m_BtnMatchingRankExpDown");
        Assert.Equal(1, play.MatchExp);
        for (int i = 0; i < 13; i++) Click(menu, "m_BtnMatchingRankDown");
        Assert.Equal(GameConstants.MatchingRank.RANK_0001, play.MatchingRank);
        Assert.Equal("RANK_0001", Shown(menu, "m_TextMatchingRank"));
        for (int i = 0; i < 15; i++) Click(menu, "m_BtnMatchingRankUp");
        Assert.Equal(GameConstants.MatchingRank.RANK_0014, play.MatchingRank);
        Assert.Equal("RANK_0014", Shown(menu, "m_TextMatchingRank"));

        // the first character's level: down from 1 wraps to the last level of the EXP table
        Click(menu, "m_BtnCharaLevelLevelDown");
        Assert.Equal((10, "レベル:10"), (XrpcDataManager.Instance.CharaCustomize.GetLevel(1), Shown(menu, "m_TextCharaLevelCharaLevel")));
    }

    // The debug menu's buttons open each sub-menu scene.
    [Fact]
    public void DebugMenuSelectOpensEachSubMenu()
    {
        XrpcServer.Reset();
        SystemDataManager.Instance.GetSystemData(null);
        var menu = Load("DebugMenuSelect");
        var scenes = new[] { "DebugMenuData", "DebugMenuFrameRate", "DebugMenuQuality", "DebugMenuPlayerParams", "DebugMenuServerTime", "DebugMenuAi", "DebugMenuGacha" };
        foreach (var scene in scenes) { Click(menu, scene); Engine.Run(3); }
        Assert.All(scenes, s => Assert.True(SceneManager.GetSceneByName(s).isLoaded));
    }

    static string Shown(GameObject root, string path) => root.transform.Find(path).GetComponent<Text>().text;

    // The quick check opens at the cabinet's volume 80 and headphone volume 10; its volume slider and the trackball marker
    // move; it shows a button held on the cabinet and the card on the reader; its counter button pulses the coin counter output,
    // which the counter panel reads back; its reader, blocker and LED buttons switch those outputs; the network panel follows the
    // e-amusement status; the USB key check reads NG (no key here).
    [Fact]
    public void QuickCheckShowsDeviceInputsAndPulsesTheCoinCounter()
    {
        var qc = Load("QC");
        var roots = SceneManager.GetSceneByName("QC").GetRootGameObjects().ToDictionary(r => r.name);
        var io = IOBehaviour.Main;
        Assert.Equal((80, 10), (UJKAudio.Volume, io.GetInt(IntOutputType.HeadPhoneVolume)));
        qc.transform.Find("m_SliderAudioVlume").GetComponent<Slider>().value = 50;   // the slider dragged
        io.SetInput(IntInputType.Trackball_x, 30);
        Engine.Step();
        Assert.Equal((50, "SOUND VOLUME 50"), (UJKAudio.Volume, Shown(qc, "m_TextAudioVolume")));
        Assert.Equal(30f, roots["QCTrackball"].transform.Find("pointText").localPosition.x);
        io.SetInput(BooleanInputType.SkillButton, true);
        io.TouchCard("E004010000000777");
        Engine.Step();
        Assert.Equal("<color=red>ON</color>", Shown(qc, "m_IvSkillButton/m_TextValue"));
        Assert.Equal("OFF", Shown(qc, "m_IvJumpButton/m_TextValue"));
        Assert.Equal("E004010000000777", Shown(qc, "m_IvCardReaderUID/m_TextValue"));
        io.SetInput(BooleanInputType.SkillButton, false);
        Engine.Step();
        Assert.Equal("OFF", Shown(qc, "m_IvSkillButton/m_TextValue"));

        int counted = io.GetInt(IntOutputType.CoinCounter);
        Click(qc, "BtnCoinCounter");
        Assert.Equal(counted + 1, io.GetInt(IntOutputType.CoinCounter));
        Assert.Equal((counted + 1).ToString("#,0"), Shown(roots["QCCoinCounter"], "counterText"));
        Click(qc, "BtnCardReader");
        Click(qc, "BtnCoinBlocker");
        Assert.True(io.GetBoolean(BooleanOutputType.CardReader2) && io.GetBoolean(BooleanOutputType.CoinBlocker1));
        Click(qc, "BtnAllLedOn");
        Assert.True(io.GetBoolean(BooleanOutputType.SpecialButtonLed) && io.GetBoolean(BooleanOutputType.CameraLed));
        Assert.All(io.GetByteArray(ByteArrayOutputType.TitleLogo), b => Assert.Equal(0xff, b));
        Click(qc, "BtnCameraLed");
        Assert.False(io.GetBoolean(BooleanOutputType.CameraLed));

        Assert.Equal("CONNECTED", Shown(roots["QCNetwork"], "m_Status/m_TextValue"));
        try
        {
            AvsEa3.Status = AvsTypes.EA3_STATUS.NONE;
            Engine.Step();
            Assert.Equal("NOT CONNECTED", Shown(roots["QCNetwork"], "m_Status/m_TextValue"));
        }
        finally { AvsEa3.Status = AvsTypes.EA3_STATUS.EA3_STATUS_CONNECTED_NETWORK; }
        Assert.Equal("NG", Shown(roots["QCUsbKey"], "m_TextLicense"));
    }
}
