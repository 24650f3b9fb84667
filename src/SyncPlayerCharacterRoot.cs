/*
 * Builds the player-character sync use case from its serialized presenter and data access, and
 * ties its lifetime to the game's data stores. ActionStart creates and starts the use case, then
 * waits for the stores' OnSetup to attach its handlers to the game master's snapshot events and
 * the client command events. The stores' OnDispose, or OnDisable while the stores are still
 * attached, detaches them again before the use case is disposed.
 */
using UnityEngine;

public class SyncPlayerCharacterRoot : MonoBehaviour
{
    [SerializeField]
    private NetworkingSyncPlayerCharacterController FController;
    [SerializeField]
    private NetworkingSyncPlayerCharacterDataAccess FDataAccess;
    [SerializeField]
    private NetworkingSyncPlayerCharacterPresenter FPresenter;
    private IDataAccessNetworkingGameMaster dataGameMaster;
    private IOutputNetworkingGameMaster outputGameMaster;
    private ClientCommandApplyEvent clientCommandApplyEvent;
    private IGameMainDataStores gameMainDataStores;
    public NetworkingSyncPlayerCharacterController Controller
    {
        get { return FController; }
    }
    void Awake()
    {

    }

    /// <summary>
    /// Unhooks the store handlers before disposing the use case;
    /// onGameMainDataStoreDispose reads FController.UseCase, so it runs here while the use case
    /// still exists and is no longer raised by the stores afterwards.
    /// </summary>
    private void OnDisable()
    {
        // onGameMainDataStoreDispose sets gameMainDataStores to null, so this check keeps the
        // detach from running twice when the stores have already raised OnDispose.
        if (gameMainDataStores != null && FController.UseCase != null) { onGameMainDataStoreDispose(); }
        FController.UseCase?.Dispose();
        if (dataGameMaster != null) { dataGameMaster = null; }
        if (outputGameMaster != null) { outputGameMaster = null; }
        if (FController.UseCase != null) { FController.UseCase = null; }
    }
    public void ActionStart(NetworkingEventHub eventHub, IGameMainDataStores iGMDS)
    {
        ClientCommandApplyEvent ccae = eventHub.ClientCommandApplyEventHub;
        IDataAccessNetworkingGameMaster dagm = eventHub.GameMasterDataAccessEventHub;
        IOutputNetworkingGameMaster ongm = eventHub.GameMasterPresenterEventHub;

        gameMainDataStores = iGMDS;
        // The use case is created before the events below are subscribed, because both handlers
        // read FController.UseCase to get their method targets.
        FController.UseCase = new NetworkingSyncPlayerCharacterUseCase(FPresenter, FDataAccess, iGMDS);
        dataGameMaster = dagm;
        outputGameMaster = ongm;
        clientCommandApplyEvent = ccae;
        FController.UseCase.ActionStart(eventHub);

        // The use case's constructor also subscribes to OnSetup, so both it and this root react to
        // the same setup.
        gameMainDataStores.OnSetup += onGameMainDataStoreSetup;
        gameMainDataStores.OnDispose += onGameMainDataStoreDispose;
    }
    private void onGameMainDataStoreSetup()
    {
        // マスターロジックからえたワールドスナップショットから状態更新を行う
        dataGameMaster.ServerCollectWorldSnapshot += FController.UseCase.ServerCollectWorldSnapshot;
        // meoryPackとかに変換してクライアントに送る
        outputGameMaster.OnClientApplyWorldSnapshot += FController.UseCase.OnClientApplyWorldSnapshot;
        // クライアントからのデータを受け取れた
        outputGameMaster.OnServerCollectedWorldSnapshot += FController.UseCase.ServerCollectedWorldSnapshot;

        // プレイヤーの入力アップデート
        clientCommandApplyEvent.OnPlayerInputFixedUpdate += FController.UseCase.OnPlayerInputFixedUpdate;
        clientCommandApplyEvent.OnPlayerFixedUpdate += FController.UseCase.OnPlayerFixedUpdate;


    }
    /// <summary>
    /// Removing a delegate that was never added leaves the event unchanged, so this is harmless if
    /// OnSetup never fired. It must run while UseCase is non-null, because each removal reads it.
    /// </summary>
    private void onGameMainDataStoreDispose()
    {
        // マスターロジックからえたワールドスナップショットから状態更新を行う
        dataGameMaster.ServerCollectWorldSnapshot -= FController.UseCase.ServerCollectWorldSnapshot;
        // meoryPackとかに変換してクライアントに送る
        outputGameMaster.OnClientApplyWorldSnapshot -= FController.UseCase.OnClientApplyWorldSnapshot;
        // クライアントからのデータを受け取れた
        outputGameMaster.OnServerCollectedWorldSnapshot -= FController.UseCase.ServerCollectedWorldSnapshot;

        // プレイヤーの入力アップデート
        clientCommandApplyEvent.OnPlayerInputFixedUpdate -= FController.UseCase.OnPlayerInputFixedUpdate;
        clientCommandApplyEvent.OnPlayerFixedUpdate -= FController.UseCase.OnPlayerFixedUpdate;

        gameMainDataStores.OnSetup -= onGameMainDataStoreSetup;
        gameMainDataStores.OnDispose -= onGameMainDataStoreDispose;
        gameMainDataStores = null;
    }

}
