/*
 * Drives one battle session, networked or single-play, by wiring a shared use case to the
 * networking modules and running per-frame work chosen by the session's role. OnEnable creates the
 * use case on the controller and gives that same instance to the snapshot and client-command
 * helpers. ActionStart must run next: it stores the modules, subscribes the use case to the
 * presenter's mode, connection and snapshot events, and sets isStarted. Until then FixedUpdate,
 * Update and LateUpdate do nothing; afterwards they branch on the data-access role flags.
 * OnDisable removes the same subscriptions and clears every module reference.
 */
using static ChaseGame.GameConstants;
using UnityEngine;

/// <summary>ネットワーク対戦の手順の制御（シングルはプロセスのみ）</summary>
public partial class NetworkingGameMaster : MonoBehaviour
{
    /// <summary>
    /// Set by ActionStart and cleared by OnDisable; the frame methods and the unsubscribe blocks
    /// check it so they do not touch modules before they are assigned.
    /// </summary>
    private bool isStarted = false;
    /// <summary>バトル情報保存</summary>
    private GameMasterWorldSnapshot worldSnapshot;
    private GameMasterClientCommand clientCommand;
    private IInputNetworkingModules netUseCase { get; set; }
    private IDataAccessNetworkingModules netDataAccess { get; set; }
    private IOutputNetworkingModules netPresenter { get; set; }
    [SerializeField] private NetworkingEventHub FEventHub;
    [SerializeField] private NetworkingGameMasterController FController;
    private IGameMainDataStores gameMainDataStores;

    private void Awake()
    {
    }
    private void OnEnable()
    {
        // The use case has to exist before ActionStart, which subscribes its methods. Both helpers
        // get this same instance, so they work on one shared use case.
        FController.UseCase = new NetworkingGameMasterUseCase(
            FEventHub.GameMasterPresenterEventHub, FEventHub.GameMasterDataAccessEventHub);
        worldSnapshot = new GameMasterWorldSnapshot(FController.UseCase, FEventHub);
        clientCommand = new GameMasterClientCommand(FController.UseCase, FEventHub);
    }
    private void OnDisable()
    {
        // Only a started session has these handlers attached, so the -= calls are paired with the
        // += calls in ActionStart and use the same method references.
        if(FController.UseCase != null && isStarted)
        {
            netPresenter.OnHostStarted -= FController.UseCase.ChangeServerMode;
            netPresenter.OnServerStarted -= FController.UseCase.ChangeServerMode;
            netPresenter.OnSingleStarted -= FController.UseCase.ChangeServerMode;
            netPresenter.OnSingleChanged -= FController.UseCase.ChangeSingleMode;
            netPresenter.OnClientConnected -= FController.UseCase.ClientConnected;
            netPresenter.OnClientDisconnected -= FController.UseCase.ClientDisconnected;
            netPresenter.WorldSnapshotPacketView -= FController.UseCase.WorldSnapshotPacketView;
            FController.UseCase.Dispose();
        }
        if(gameMainDataStores != null && isStarted)
        {
            gameMainDataStores.OnSetup -= onGameMainDataStoreSetup;
            gameMainDataStores.OnDispose -= onGameMainDataStoreDispose;
        }
        // These two calls do not depend on isStarted and run on every disable.
        worldSnapshot.OnDisable(FEventHub);
        clientCommand.OnDisable(FEventHub);
        // Clearing the modules and the flag lets a later ActionStart bind a fresh set of modules.
        netUseCase = null;
        netDataAccess = null;
        netPresenter = null;
        gameMainDataStores = null;
        isStarted = false;
    }
    public void ActionStart(
        IInputNetworkingModules uc,
        IDataAccessNetworkingModules da,
        IOutputNetworkingModules output,
        IGameMainDataStores iGMDS)
    {
        netUseCase = uc;
        netDataAccess = da;
        netPresenter = output;
        gameMainDataStores = iGMDS;
        // Host, server and single start all map to ChangeServerMode. Only OnSingleChanged goes to
        // ChangeSingleMode.
        netPresenter.OnHostStarted += FController.UseCase.ChangeServerMode;
        netPresenter.OnServerStarted += FController.UseCase.ChangeServerMode;
        netPresenter.OnSingleStarted += FController.UseCase.ChangeServerMode;
        netPresenter.OnSingleChanged += FController.UseCase.ChangeSingleMode;
        netPresenter.OnClientConnected += FController.UseCase.ClientConnected;
        netPresenter.OnClientDisconnected += FController.UseCase.ClientDisconnected;
        netPresenter.WorldSnapshotPacketView += FController.UseCase.WorldSnapshotPacketView;
        isStarted = true;
        // Runs after the presenter subscriptions and before the data-store subscriptions.
        FController.UseCase.ActionStart(netDataAccess, gameMainDataStores);
        gameMainDataStores.OnSetup += onGameMainDataStoreSetup;
        gameMainDataStores.OnDispose += onGameMainDataStoreDispose;
    }
    public void ServerGameIsOver()
    {
        Debug.Log($"{GetType()} GameIsOver");
        FController.UseCase.GameIsOver();
    }
    /// <summary>
    /// フレーム単位（FixedUpdate→AIの内部更新→Update）
    /// </summary>
    void Update()
    {
        if(isStarted == false) { return; }
        // The host branch returns early, so the client checks below never run for a host.
        if(netDataAccess.IsHost)
        {
            clientCommand.OnClientUpdate(netUseCase, FEventHub.ClientCommandApplyEventHub);
            return;
        }
        if(netDataAccess.IsClient)
        {
            // A client sends commands only while IsAsClientConnecting is true. Otherwise nothing
            // happens this frame.
            if(netUseCase.IsAsClientConnecting(out _))
            {
                clientCommand.OnClientUpdate(netUseCase, FEventHub.ClientCommandApplyEventHub);
                return;
            }
        }
        else if(netDataAccess.IsServer == false
            && netDataAccess.IsSingle)
        {
            clientCommand.OnClientUpdate(netUseCase, FEventHub.ClientCommandApplyEventHub);
            return;
        }
    }
    /// <summary>
    /// フレーム単位（FixedUpdate→AIの内部更新→Update→LateUpdate）
    /// </summary>
    void LateUpdate()
    {
        if(isStarted == false) { return; }
        // Host, server and single publish the snapshot after Update. A client matches none of
        // these branches and produces none.
        if(netDataAccess.IsHost)
        {
            worldSnapshot.OnServerSnapshotUpdate(netUseCase);
            return;
        }
        if(netDataAccess.IsClient == false)
        {
            if(netDataAccess.IsServer)
            {
                worldSnapshot.OnServerSnapshotUpdate(netUseCase);
                return;
            }
            if(netDataAccess.IsSingle)
            {
                worldSnapshot.OnServerSnapshotUpdate(netUseCase);
                return;
            }
        }
    }
    /// <summary>
    /// 物理演算単位（FixedUpdate→AIの内部更新→Update）
    /// </summary>
    void FixedUpdate()
    {
        if(isStarted == false) { return; }
        // AIの内部処理をしながらの入力なのでUpdateよりも先に動かす
        if(netDataAccess.IsHost)
        {
            // Host and single pass their own entry number. A server passes int.MinValue in place
            // of an entry number.
            worldSnapshot.OnServerInputFixedUpdate(netUseCase, FEventHub.ClientCommandApplyEventHub, netUseCase.GetMyEntryNumber());
        }
        else if(netDataAccess.IsClient)
        {
            // A client only feeds its own input through the command helper and never calls the
            // snapshot input step.
            clientCommand.OnClientInputFixedUpdate(netUseCase, FEventHub.ClientCommandApplyEventHub);
        }
        else if(netDataAccess.IsServer)
        {
            worldSnapshot.OnServerInputFixedUpdate(netUseCase, FEventHub.ClientCommandApplyEventHub, int.MinValue);
        }
        else if(netDataAccess.IsSingle)
        {
            worldSnapshot.OnServerInputFixedUpdate(netUseCase, FEventHub.ClientCommandApplyEventHub, netUseCase.GetMyEntryNumber());
        }
    }
    /// <summary>Chaseに入力を行うためのクラスを受け渡し</summary>
    /// <param name="cBI">Chaseに入力を行うためのクラス</param>
    public void ChaseBattleClientInput(IChaseBattleInput cBI)
    {
        // SetClientInputEnable reads BattleInput, so this has to be called first.
        clientCommand.BattleInput = cBI;
    }
    /// <summary>ChaseBattleInput側の入力の有効無効を受け渡し、内部でChaseBattleInputのEnableを操作する</summary>
    /// <param name="isEnable">true=【遷移・結果】入力の有効, false=【状態維持】入力の無効 </param>
    public void SetClientInputEnable(bool isEnable)
    {
        clientCommand.BattleInput.SetEnable(isEnable);
    }
}
