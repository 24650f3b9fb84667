/*
 * Debug menu that opens sub-menu scenes. Each configured button loads its Addressables scene
 * additively, and Ctrl+H clears the background and hides the parameter object. Button listeners
 * are added on enable and removed on disable; on disable, the last loaded sub-scene is also
 * unloaded if it is still valid.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.UI;

public class DebugMenuSelect : MonoBehaviour
{
    [System.Serializable]
    public struct t_subMenu
    {
        public AssetReference FMenuScene;

        public Button m_Button;
    }

    [SerializeField]
    private t_subMenu[] FSubMenus;

    private SceneInstance subScene;

    [SerializeField]
    private Image backGroundImage;

    [SerializeField]
    private GameObject parametaer;
    private void Awake()
    {
    }

    private void OnEnable()
    {
        t_subMenu[] fSubMenus = FSubMenus;
        for (int i = 0; i < fSubMenus.Length; i++)
        {
            // Copying the element into a variable declared inside the loop gives each click
            // handler its own entry rather than a shared one.
            t_subMenu subMenu = fSubMenus[i];
            subMenu.m_Button.onClick.AddListener(delegate
            {
                StartCoroutine(coDebugMenu(subMenu.FMenuScene));
            });
        }
    }

    private System.Collections.IEnumerator coDebugMenu(AssetReference arScene)
    {
        AsyncOperationHandle<SceneInstance> op = Addressables.LoadSceneAsync(arScene, UnityEngine.SceneManagement.LoadSceneMode.Additive, activateOnLoad: true, 100);
        yield return op;
        // Each load overwrites subScene, so OnDisable can unload only the most recent sub-scene.
        subScene = op.Result;
        // Keeps the coroutine running until that scene is unloaded and no longer valid.
        yield return new WaitWhile(() => subScene.Scene.IsValid());
    }

    private void OnDisable()
    {
        t_subMenu[] fSubMenus = FSubMenus;
        for (int i = 0; i < fSubMenus.Length; i++)
        {
            // RemoveAllListeners also drops any listeners that other code has added to these
            // buttons.
            fSubMenus[i].m_Button.onClick.RemoveAllListeners();
        }
        if (subScene.Scene.IsValid())
        {
            Addressables.UnloadSceneAsync(subScene);
        }
    }

    private void Update()
    {
        if ((Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)) && Input.GetKeyDown(KeyCode.H))
        {
            backGroundImage.color = Color.clear;
            parametaer.SetActive(false);
        }
    }
}
