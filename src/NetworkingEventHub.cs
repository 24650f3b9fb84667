/*
 * Scene component that serves as the shared lookup point for the networking modules. Serialized
 * references to controllers and data-access components are exposed read-only, several through
 * interface types. The plain event objects are created once per hub, so every subscriber and
 * invoker that reads them from the same hub shares one instance.
 */
using UnityEngine;

public class NetworkingEventHub : MonoBehaviour
{
    [SerializeField]
    private NetworkingModulesDataAccess FNetworkingModulesDataAccess;
    public NetworkingModulesDataAccess NetworkingModulesDataAccess
    {
        get { return FNetworkingModulesDataAccess; }
    }

    /// <summary>
    /// Created in the field initializer, so it exists before any Awake or OnEnable of other
    /// components, and they can subscribe as soon as they read the property.
    /// </summary>
    private NetworkingModulesControlEvent FNetworkingModulesControlEvent = new NetworkingModulesControlEvent();
    public NetworkingModulesControlEvent NetworkingModulesControlEventHub
    {
        get { return FNetworkingModulesControlEvent; }
    }


    private NetworkingModulesPresenterEvent FNetworkingModulesPresenterEvent = new NetworkingModulesPresenterEvent();
    public NetworkingModulesPresenterEvent NetworkingModulesPresenterEventHub
    {
        get { return FNetworkingModulesPresenterEvent; }
    }

    /// <summary>
    /// Unlike the other members, these two are settable and stay null until some component assigns
    /// them.
    /// </summary>
    public IInputBattleUI InputBattleUI { get; set; }
    public IInputBattleShortCut InputBattleShortCut { get; set; }
    private ClientCommandApplyEvent FClientCommandApplyEvent = new ClientCommandApplyEvent();
    public ClientCommandApplyEvent ClientCommandApplyEventHub
    {
        get { return FClientCommandApplyEvent; }
    }

    private FollowCameraEvent FFollowCameraEvent = new FollowCameraEvent();
    public FollowCameraEvent FollowCameraEventHub
    {
        get { return FFollowCameraEvent; }
    }

    [SerializeField]
    private NetworkingGameMasterController FGameMasterController;
    public NetworkingGameMasterController GameMasterController
    {
        get { return FGameMasterController; }
    }
    [SerializeField]
    private GameMasterDataAccess FGameMasterDataAccess;
    /// <summary>
    /// Returns the serialized component typed as its interface; callers such as the frame-time
    /// counter poll it and its nested stores for null before use.
    /// </summary>
    public IDataAccessNetworkingGameMaster GameMasterDataAccessEventHub
    {
        get { return FGameMasterDataAccess; }
    }
    private GameMasterPresenterEventSO FGameMasterPresenterEventSO = new GameMasterPresenterEventSO();
    public IOutputNetworkingGameMaster GameMasterPresenterEventHub
    {
        get { return FGameMasterPresenterEventSO; }
    }

    [SerializeField]
    private GameSubPhaseController FGameSubPhaseController;
    public GameSubPhaseController GameSubPhaseController
    {
        get { return FGameSubPhaseController; }
    }

    [SerializeField]
    private NetworkingSyncPlayerCharacterDataAccess FNetworkingSyncPlayerCharacterDataAccess;
    public IDataAccessNetworkingSyncPlayerCharacter NetworkingSyncPlayerCharacterDataAccess
    {
        get { return FNetworkingSyncPlayerCharacterDataAccess; }
    }
    void Awake()
    {

    }

}
