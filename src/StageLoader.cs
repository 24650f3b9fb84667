using System;
using UnityEngine;

// Loads one battle stage at a time; the stage art itself is a blank root named after the stage.
public class StageLoader
{
    private static StageLoader instance;
    private GameObject stageRoot;

    public string StageName { get; private set; }

    public static StageLoader CreateInstance() => instance ??= new StageLoader();

    public static void DestroyInstance()
    {
        instance?.Unload();
        instance = null;
    }

    public void Load(string stageName, Action onLoaded)
    {
        Unload();
        StageName = stageName;
        stageRoot = new GameObject(stageName);
        // The stage's group of respawn points, which the networking stage looks up by name.
        new GameObject("RespawnPoints").transform.SetParent(stageRoot.transform);
        onLoaded?.Invoke();
    }

    public void Unload()
    {
        if (stageRoot != null) UnityEngine.Object.Destroy(stageRoot);
        stageRoot = null;
        StageName = null;
    }
}
