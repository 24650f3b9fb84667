/*
 * Wraps Unity scene loading and unloading in a ContentsAssetLoadOperator that completes with a
 * SceneInstance when the scene operation ends.
 */
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;

public static class SceneLoader
{
    public static ContentsAssetLoadOperator<SceneInstance> LoadSceneAsync(string name, LoadSceneMode mode)
    {
        var op = new ContentsAssetLoadOperator<SceneInstance>(name);
        SceneManager.LoadSceneAsync(name, mode).completed += _ =>
        {
            // The scene is looked up by name after loading, so the result refers to the loaded
            // scene.
            op.Complete(new SceneInstance { Scene = SceneManager.GetSceneByName(name) });
        };
        return op;
    }

    public static ContentsAssetLoadOperator<SceneInstance> UnloadSceneAsync(Scene scene)
    {
        var op = new ContentsAssetLoadOperator<SceneInstance>(scene.name);
        var unload = SceneManager.UnloadSceneAsync(scene);
        // Unity returns no operation when it can't unload the scene; completing right away keeps
        // callers from waiting forever.
        if (unload == null)
        {
            op.Complete(new SceneInstance { Scene = scene });
        }
        else
        {
            unload.completed += _ => op.Complete(new SceneInstance { Scene = scene });
        }
        return op;
    }
}
