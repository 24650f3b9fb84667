/*
 * Sets up the battle scene around a shared networking event hub and loads its game UI. OnEnable
 * finds the hub, hands it to the data access and the presenter, and puts a new use case on the
 * controller; Unity calls OnEnable before Start, so Start can rely on both. Start subscribes
 * network handlers by role, hooks phase changes and store disposal, loads and links the UI prefab,
 * and then starts the battle through the controller. Phase changes and dispose undo those
 * subscriptions.
 */
using System.Collections;
using MLAPI.SceneManagement;
using System.Collections.Generic;
using MLAPI.Serialization;
using MLAPI.Serialization.Pooled;
using UnityEngine;
using UnityEngine.AddressableAssets;

public class BattleRootMlapi : MonoBehaviour
{
    [SerializeField]
    BattleController FBattleController = default;

    [SerializeField]
    BattleDataAccess FBattleDataAccess = default;

    [SerializeField]
    BattlePresenter FBattlePresenter = default;

    [SerializeField]
    AssetReferenceGameObject FGameUIEventReceiverAsset;

    [SerializeField]
    Camera FBattleUICamera = default;

    NetworkingEventHub eventHub;

    void Awake()
    {
    }

    void OnEnable()
    {
        eventHub = FindObjectOfType<NetworkingEventHub>();
        FBattleDataAccess.SetEventHub(eventHub);
        FBattlePresenter.SetEnv(eventHub);
        // Start reads this use case back from the controller to subscribe its network handlers.
        FBattleController.UseCase =
            new BattleUseCase(eventHub, FBattlePresenter, FBattleDataAccess);
    }

    /// <summary>
    /// Set on the first dispose call and never reset, so later calls return at once.
    /// </summary>
    bool _disposed = default;

    /// <summary>
    /// 破棄処理（このクラスを使い回すことはできません）
    /// </summary>
    void dispose()
    {
        if (_disposed)
        {
            return;
        }
        _disposed = true;

        FBattleController.Dispose();
        // If dispose runs before Start began loading, gameUIAop is still null and nothing is
        // released.
        gameUIAop?.Release();

        if (eventHub != null)
        {
            var phaseStore = eventHub.GameMasterDataAccessEventHub.GameMainDataStores;
            phaseStore.OnDispose -= dispose;
            eventHub = null;
        }
    }

    /// <summary>バトルロードを開始する</summary>
    IEnumerator Start()
    {
        var networkingModulesDataAccess = eventHub.NetworkingModulesDataAccess;
        var networkingModulesPresenterEvent = eventHub.NetworkingModulesPresenterEventHub;
        //サーバーは独自の接続情報の通知が必要
        if (networkingModulesDataAccess.IsHost || networkingModulesDataAccess.IsServer)
        {
            // A host matches the first test, so it never reaches the client branch and never
            // subscribes OnSingleChanged.
            networkingModulesPresenterEvent.OnClientDisconnected +=
                FBattleController.UseCase.OnClientDisconnected;
        }
        //クライアントは単一プレイヤーへの変更通知が必要
        else if (networkingModulesDataAccess.IsClient)
        {
            networkingModulesPresenterEvent.OnSingleChanged +=
                FBattleController.UseCase.OnSingleChanged;
        }

        var dataStores = eventHub.GameMasterDataAccessEventHub.GameMainDataStores;
        // dispose is tied to the data stores' own disposal and removes itself from that event
        // there.
        dataStores.OnDispose += dispose;
        var phaseStore = eventHub.GameMasterDataAccessEventHub.GameMainDataStores.PhaseStore;
        phaseStore.OnChange += onChangePhase;

        this.gameUIAop = ContentsAssetLoader.LoadAssetsByKey<GameObject>(
            FGameUIEventReceiverAsset.RuntimeKey);

        // The coroutine waits here until the asset is loaded, so the Instantiate below has a
        // resource.
        yield return this.gameUIAop;

        GameObject gameUIObject = Instantiate(
            gameUIAop.resource,
            this.transform);

        // The prefab needs a child named MainCanvas that holds a Canvas, and that canvas is given
        // the battle UI camera.
        Canvas mainCanvas = gameUIObject.transform.Find("MainCanvas").GetComponent<Canvas>();
        mainCanvas.worldCamera = this.FBattleUICamera;

        ChaseGame.UISkillSwitch uiSkillSwitch = gameUIObject.GetComponentInChildren<ChaseGame.UISkillSwitch>();
        if (uiSkillSwitch != null)
        {
            // Each skill-change press asks the mission store to judge a skill switch; the skill
            // argument is not used.
            uiSkillSwitch.SkillChangeButtonCallback += (ChaseGame.GameConstants.Skill _skill) =>
            {
                var dataStore = eventHub.GameMasterDataAccessEventHub.GameMainDataStores;
                {
                    dataStore.MissionDataStore.JudgeSwitchSkill();
                }
            };
        }

        ChaseGame.GameUIInputSender uiInputSender;
        uiInputSender = gameUIObject.GetComponent<ChaseGame.GameUIInputSender>();

        Debug.Log($"{this.GetType()} guiER:[{uiInputSender}]");
        uiInputSender.SetInputUI(
            eventHub.InputBattleUI,
            eventHub.InputBattleShortCut
        );

        ChaseGame.GameUIEventReceiver guiER;
        guiER = gameUIObject.GetComponent<ChaseGame.GameUIEventReceiver>();
        Debug.Log($"{this.GetType()} guiER:[{guiER}]");

        BattleConditionVoiceEventReceiver bcvER;
        bcvER = FindObjectOfType<BattleConditionVoiceEventReceiver>();
        Debug.Log($"{this.GetType()} bcvER:[{bcvER}]");

        // The coroutine does not wait for the returned task, so it ends while UI loading and
        // battle start go on.
        FBattleController.ActionStart(guiER, bcvER);
    }

    /// <summary>
    /// Phaseの変更時
    /// </summary>
    /// <param name="beforePhase">変更前のフェーズ</param>
    /// <param name="afterPhase">変更後のフェーズ</param>
    void onChangePhase(
        GameMainPhaseDefine.Phase beforePhase,
        GameMainPhaseDefine.Phase afterPhase)
    {

        //ロビーへ戻る
        if (afterPhase == GameMainPhaseDefine.Phase.DisConnectReady)
        {
            NetworkingModulesPresenterEvent networkingModulesPresenterEvent =
                eventHub.NetworkingModulesPresenterEventHub;

            // Both handlers are removed whatever the role; removing a handler that was never added
            // leaves the event unchanged.
            networkingModulesPresenterEvent.OnClientDisconnected
                -= FBattleController.UseCase.OnClientDisconnected;
            networkingModulesPresenterEvent.OnSingleChanged
                -= FBattleController.UseCase.OnSingleChanged;

        }
        //ゲーム終了
        else if (afterPhase == GameMainPhaseDefine.Phase.GameEnd)
        {
            var phaseStore = eventHub.GameMasterDataAccessEventHub.GameMainDataStores.PhaseStore;
            // This handler unsubscribes itself on GameEnd, so no later phase change reaches it.
            phaseStore.OnChange -= onChangePhase;
        }
    }

    ContentsAssetLoadOperator<GameObject> gameUIAop;
}
