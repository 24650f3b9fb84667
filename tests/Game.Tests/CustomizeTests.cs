using System;
using System.Collections.Generic;
using System.Linq;
using ChaseGame;
using ChaseGame.Customize;
using ChaseGame.UserData;
using GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class CustomizeTests
{
    public CustomizeTests() => Engine.Reset();

    // How many rows the scene files give a list, where it is not the usual eight.
    static readonly Dictionary<string, int> Rows = new Dictionary<string, int> { ["m_abilities"] = 3, ["m_abilityInfoText"] = 3, ["customizeDataList"] = 2, ["categoryList"] = 5 };

    List<string> exits = new List<string>();

    void Open()
    {
        XrpcServer.Reset();
        SystemDataManager.Instance.GetSystemData(null);
        XrpcDataManager.Instance.SetNewData();
        XrpcDataManager.Instance.Add("HEAD00000005", 1);
        SceneManager.sceneFile += (scene, r) =>
        {
            var master = MasterDataManager.GetInstance();
            SceneFile.AllRows(r, f => Rows.TryGetValue(f, out var n) ? n : 8);
            foreach (var table in typeof(MasterDataManager).GetFields()) SceneFile.Asset(r, table.GetValue(master));
        };
        var root = new GameObject("root").AddComponent<SceneStackBase>();
        root.StartCoroutine(root.co_scene_stack("CustomizeSelectRoot", null, ud => exits.Add("exit " + ud.sceneReturn), () => exits.Add("unloaded")));
        Engine.Run(60 * 3);
    }

    // The change animation's clip raises its signals when it plays; the blank clip's are raised here.
    static void Clip(Component under, string path)
    {
        var events = SceneFile.Child<AnimationEventManager>(under, path);
        events.OnAnimationSignal(AnimationEventManager.AnimationSignal.Signal0);
        events.OnAnimationSignal(AnimationEventManager.AnimationSignal.Signal1);
        Engine.Run(30);
    }

    [Fact]
    public void Probe()
    {
        Open();
        var cs = UnityEngine.Object.FindObjectOfType<CharacterSelect>();
        cs.OnPressRight();
        Engine.Run(60 * 2);
        Console.WriteLine("DBG chara " + XrpcDataManager.Instance.UserCustomize.SelectCharacterID);
        Clip(cs, "m_charaInfoAnimeEvent");
        cs.OnPressCustomizeButton();
        Engine.Run(60 * 5);
        var dress = UnityEngine.Object.FindObjectOfType<CustomizeSubUIDressUp>();
        var item = dress.transform.Find("itemDataList0").GetComponent<DressUpItemData>();
        Console.WriteLine($"DBG item {item.ItemID} {item.IsEnable} {item.Selected}");
        var button = (DressUpItemButton)SceneFile.Part(item, "button", typeof(DressUpItemButton), ("m_data", item));
        SceneFile.Child<Button>(button, "m_button").onClick.Invoke();
        Engine.Run(30);
        Console.WriteLine($"DBG head {XrpcDataManager.Instance.CharaCustomize.GetCharaData(2).HitoHeadAccessaryId}");
        for (int i = 0; i < SceneManager.sceneCount; i++) Console.WriteLine("DBG scene " + SceneManager.GetSceneAt(i).name);
        Engine.Run(60 * 70);
        Console.WriteLine("DBG " + string.Join(",", exits));
    }
}
