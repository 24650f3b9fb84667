using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

// Loads one battle stage at a time: the stage's scene, whose root is named after the stage (its art is blank); its
// gameplay objects (charge points, check points, escape gate, item boxes, the skills' and items' pools) are the scene's
// content (Data/Scenes/<stage>.json).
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
        SceneManager.LoadSceneAsync(stageName, LoadSceneMode.Additive).completed += _ => loaded(stageName, onLoaded);
    }

    private void loaded(string stageName, Action onLoaded)
    {
        stageRoot = SceneManager.GetSceneByName(stageName).GetRootGameObjects().FirstOrDefault() ?? new GameObject(stageName);
        // The stage's group of respawn points, which the networking stage looks up by name: three for each role, the chasers'
        // across the stage from the runners'.
        var points = new GameObject("RespawnPoints");
        points.transform.SetParent(stageRoot.transform);
        foreach (var (name, user, x) in new[] { ("Oni", RespawnPoint.User.Chaser, -20f), ("Hito", RespawnPoint.User.Getter, 20f) })
        {
            var list = new GameObject(name);
            list.transform.SetParent(points.transform, false);
            list.AddComponent<RespawnPointList>();
            for (int i = 0; i < 3; i++)
            {
                var point = new GameObject(name + i);
                point.transform.SetParent(list.transform, false);
                point.transform.position = new Vector3(x, 0f, i * 3f);
                point.AddComponent<RespawnPoint>().user = user;
            }
        }
        // The root of the stage's outer walls (their colliders are art), under which the networking stage builds the ceiling.
        new GameObject("DontEntryObjects").transform.SetParent(stageRoot.transform);
        // The stage's objects that swap with the turns of the role changes.
        new GameObject("TurnedGameObjectRoot").AddComponent<TurnedGameObjectRoot>().transform.SetParent(stageRoot.transform);
        onLoaded?.Invoke();
    }

    public void Unload()
    {
        if (stageRoot != null) UnityEngine.Object.Destroy(stageRoot);
        if (StageName != null) SceneManager.UnloadSceneAsync(StageName);
        stageRoot = null;
        StageName = null;
    }
}
