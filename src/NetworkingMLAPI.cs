/*
 * Wires the scene's networking parts together when the scene starts. Start creates one
 * GameMainDataStores instance and gives it to both the synced player root and the game master. It
 * builds a use case from the presenter event hub and the data access, hands that use case to the
 * controller and the game master, and subscribes the debug view and the game master to presenter
 * events. OnDisable removes those same two subscriptions. A gamepad battle input is given to the
 * game master and also published on the event hub. NetworkingUpdateCounter counts calls and
 * reports the count once per second.
 */
using System;
using UnityEngine;

using Debug = UnityEngine.Debug;

/// <summary>
/// <para>MainScene内のネットワーク関連モジュールを初期化し、各イベントを接続するクラス。</para>
/// </summary>
public class NetworkingMLAPI : MonoBehaviour {
    #region serializeField
    [SerializeField] NetworkingEventHub FEventHub;
    [SerializeField] NetworkingModulesControler FNetworkingModulesController;
    [SerializeField] NetworkingModulesDataAccess FNetworkingModulesDataAccess;
    [SerializeField] DebugViewCanvas FView;
    [SerializeField] NetworkingStage FStage;
    [SerializeField] NetworkingGameMaster FGameMaster;
    [SerializeField] SyncPlayerCharacterRoot FSyncPlayerCharacterRoot;
    #endregion
    #region public
    public NetworkingEventHub EventHub { get { return FEventHub; } }
    #endregion
    #region UnityCycles
    void Awake() {
    }
    /// <summary>
    /// Removes exactly the two handlers that Start adds. If Start gains another presenter
    /// subscription, remove it here too, or the handler stays attached after the object is
    /// disabled.
    /// </summary>
    void OnDisable() {
        var networModulesPresenterEvtHub = FEventHub.NetworkingModulesPresenterEventHub;
        networModulesPresenterEvtHub.WorldSnapshotPacketView -= FView.WorldSanpshotPacketApply;
        networModulesPresenterEvtHub.OnServerShutdown -= FGameMaster.ServerGameIsOver;
    }

    void Start() {
        // The player root and the game master receive this same instance, so they read and write
        // shared game state.
        var mainDataStore = new GameMainDataStores();

        FSyncPlayerCharacterRoot.ActionStart(EventHub, mainDataStore);

        var networModulesPresenterEvtHub = FEventHub.NetworkingModulesPresenterEventHub;
        networModulesPresenterEvtHub.WorldSnapshotPacketView += FView.WorldSanpshotPacketApply;
        networModulesPresenterEvtHub.OnServerShutdown += FGameMaster.ServerGameIsOver;
        var useCaseNetModules = new NetworkingModulesUseCase(networModulesPresenterEvtHub, FNetworkingModulesDataAccess);
        FNetworkingModulesController.SetUseCase(EventHub.NetworkingModulesControlEventHub, useCaseNetModules);
        FGameMaster.ActionStart(useCaseNetModules, FNetworkingModulesDataAccess, networModulesPresenterEvtHub, mainDataStore);

        // By default the debug view shows only in development builds; DebugView below can override
        // this at run time.
        FView.SetEnable(Debug.isDebugBuild);

        var chaseBattleInput = new ChaseBattleInputGamePad();
        FGameMaster.ChaseBattleClientInput(chaseBattleInput);    // テストログ出したりするかもしれないので注入
        FEventHub.InputBattleShortCut = chaseBattleInput;   // EventHub経由でClientPlayerがShortcutを使用できるように
    }

    public void DebugView(bool enabled) {
        FView.SetEnable(enabled);
    }
    #endregion
}

public class NetworkingUpdateCounter {
    int Counter;
    long lastTick;
    /// <summary>
    /// 呼び出し回数を数え、1秒ごとにログ出力してリセットする
    /// </summary>
    /// <returns>カウントのタイミングがTrue</returns>
    public bool OnUpdate() {
        Counter++;
        long currentTick = DateTime.Now.Ticks;
        // DateTime ticks are 100 ns each, so 10,000,000 ticks is one second. lastTick starts at 0,
        // so the first call always reports, returns true and resets the count from 1 to 0.
        if (10000000 <= currentTick - lastTick) {
            Debug.Log($"nuc:{Counter}");
            Counter = 0;
            lastTick = currentTick;
            return true;
        }
        return false;
    }
}
