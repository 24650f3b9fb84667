/*
 * Toggles an Addressables debug menu scene with Ctrl+D. The Start coroutine polls input once per
 * frame. A press unloads the scene if its instance is valid; otherwise it loads the scene
 * additively and waits for the load to finish before polling again.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;

public class GameDebugMenu : MonoBehaviour
{
    [SerializeField]
    private AssetReference FGameDebugMenuScene;

    private void Awake()
    {
        Object.Destroy(base.gameObject);
    }

    private IEnumerator Start()
    {
        SceneInstance debugMenuScene = default(SceneInstance);
        while (true)
        {
            if ((Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)) && Input.GetKeyDown(KeyCode.D))
            {
                if (debugMenuScene.Scene.IsValid())
                {
                    Addressables.UnloadSceneAsync(debugMenuScene);
                }
                else
                {
                    AsyncOperationHandle<SceneInstance> op = Addressables.LoadSceneAsync(FGameDebugMenuScene, UnityEngine.SceneManagement.LoadSceneMode.Additive, activateOnLoad: true, 100);
                    yield return op;
                    // Keeping the result lets the next Ctrl+D find a valid scene and unload it.
                    debugMenuScene = op.Result;
                }
            }
            yield return null;
        }
    }
}
