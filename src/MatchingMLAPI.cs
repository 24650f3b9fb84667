using System.Collections;
using System.Threading.Tasks;
using ChaseGame;
using ChaseGame.System;
using ChaseGame.UserData;
using UnityEngine;

/// <summary>
/// The lobby root (scene "MatchingMLAPI", loaded by the game master at the match-make phase): builds the matching use case on
/// the networking modules of the NetworkingMLAPI scene and drives it from the match mode choice to the match fix. Its statics
/// are the lobby settings chosen on the operator menu for local matches.
/// </summary>
public class MatchingMLAPI : MonoBehaviour
{
    public static bool MenuIsHost;
    public static bool menuMapRandom = true;
    public static string mapidstring = "Shibuya01";
    public static string[] MapNamesSafe = { "Shibuya01" };
    public static int menuBotLevel = 1;

    [SerializeField] MatchingMLAPIDataAccess FDataAccess;
    [SerializeField] MatchingMLAPIPresenter FPresenter;
    [SerializeField] MatchingMLAPIController FController;

    MatchingMLAPIUseCase useCase;
    NetworkingEventHub eventHub;
    NetworkingModulesDataAccess net;
    bool isReady;
    MatchingMlapiEntityDefines.ReadyType readyType;
    bool isHeartbeat;

    IEnumerator Start()
    {
        eventHub = FindObjectOfType<NetworkingEventHub>();
        net = eventHub.NetworkingModulesDataAccess;
        FDataAccess.InjectionInterfaces(eventHub, eventHub.NetworkingModulesControlEventHub, net, eventHub.NetworkingModulesPresenterEventHub);
        FPresenter.SetEnv(eventHub);
        useCase = new MatchingMLAPIUseCase(net, FDataAccess, FPresenter);
        FController.UseCase = useCase;
        // The local player's ready ends the customizing, which the next heartbeat reports to the server as fixed.
        FPresenter.OnReady = rt =>
        {
            readyType = rt;
            isReady = true;
            if (net.MyEntryNumber >= 0) useCase.SetSkipDemo(FPresenter.IsSkipDemo);
        };
        // The heartbeat reports the local character as loaded once its model is.
        eventHub.NetworkingSyncPlayerCharacterDataAccess.OnLoadedMyCharaModel += FDataAccess.SetModelLoaded;

        yield return wait(useCase.SelectMatchMakeMode(null));
        startNetworking(FPresenter.SelectedMode);
        bool isServerSide = net.IsHost || net.IsServer || net.IsSingle;
        useCase.HostMode(isServerSide);
        if (isServerSide)
        {
            useCase.SetMatchId(Random.Range(1, int.MaxValue));
            eventHub.GameSubPhaseController.SetParameter(GameSubPhaseController.Parameters.MatchMakeStartTrigger);
        }

        yield return wait(useCase.LoadStage(null));
        yield return FDataAccess.coLoadBGM();
        FDataAccess.SetPresenterReady();
        if (net.MyEntryNumber >= 0)
        {
            eventHub.GameMasterController.UseCase.ClientPlayerEntryNumber(net.MyEntryNumber);
            // The lobby's customize screens open for the local player once its entry (and so its role) is known.
            useCase.LoadedUI();
            useCase.SendClientCustomize(true);
        }
        isHeartbeat = true;
        useCase.SelectReadyType();

        if (isServerSide)
        {
            // The lobby closes when the players are ready or its time is up; a server with no player waits for none.
            yield return new WaitUntil(() => isReady || net.ApprovalRemainSec() <= 0 || net.IsServer && net.ConnectCount == 0);
            if (!isReady) readyType = MatchingMlapiEntityDefines.ReadyType.Normal;
            yield return new WaitUntil(() => FDataAccess.IsAllClientFixed || net.ApprovalRemainSec() <= 0);
            FDataAccess.DisconnectNotFixedClient();
            useCase.ReadyType(readyType);
            createComPlayers();
            // The CPUs' data reaches every member with the next heartbeats before the teams are made.
            yield return new WaitUntil(() => FDataAccess.IsAllApplyed);
            var players = eventHub.GameMasterDataAccessEventHub.GameMainDataStores.MatchingStore.Players;
            for (int i = 0; i < players.Length; i++) useCase.SetMatchingGroupId(i, players[i].PlayerData.GroupId, players[i].PlayerData.Power);
            useCase.TeamMake(FPresenter.TeamMake);
            eventHub.GameSubPhaseController.SetParameter(GameSubPhaseController.Parameters.toMatchTeamMaking);
        }
        else
        {
            yield return new WaitUntil(() => FDataAccess.LastPhase == GameMainPhaseDefine.Phase.MatchMakingEnd);
        }
        // With the teams made, each member's place on the result screen follows its team.
        eventHub.GameMasterController.UseCase.RenewTeamFriends();
        eventHub.NetworkingSyncPlayerCharacterDataAccess.BattlePlayerUnitRoot.CreateName(eventHub.GameMasterDataAccessEventHub.GameMainDataStores.BattlePlayerForUIDataStore);
        yield return wait(useCase.MachMakeResultShowFlow(null));
        isHeartbeat = false;
        if (isServerSide)
        {
            eventHub.GameSubPhaseController.SetParameter(GameSubPhaseController.Parameters.leaveMatchMake);
        }
    }

    void Update()
    {
        if (!isHeartbeat) return;
        if (net.MyEntryNumber >= 0) useCase.ClientHeartbeat();
        if (net.IsHost || net.IsServer || net.IsSingle) useCase.ServerHeartbeat();
    }

    void OnDestroy()
    {
        if (eventHub != null) eventHub.NetworkingSyncPlayerCharacterDataAccess.OnLoadedMyCharaModel -= FDataAccess.SetModelLoaded;
        // The controller drops its reference when disabled, before this; the root that built the use case disposes it.
        useCase?.Dispose();
    }

    // Single plays here alone; a local match is hosted here (or served, headless) unless the menu names another host;
    // a global match joins the server at the chosen address.
    void startNetworking(SelectMatchMakeModePresenter.Mode mode)
    {
        var modules = FindObjectOfType<NetworkingModulesControler>().UseCase;
        if (mode == SelectMatchMakeModePresenter.Mode.Single) modules.Start(NetworkingModulesDataAccess.Mode.Single);
        else if (NetworkingsCommandLineArgs.IsHeadlessServer)
        {
            // The headless server hosts the local matches and chooses their stage itself.
            ModeSelectScene.isLocalMatch = MenuIsHost = true;
            modules.Start(NetworkingModulesDataAccess.Mode.Server, NetworkingsCommandLineArgs.ServerAddress);
        }
        else if (mode == SelectMatchMakeModePresenter.Mode.GlobalMatch || !MenuIsHost && NetworkingLoopback.IsListening(NetworkingsCommandLineArgs.ServerAddress))
            modules.Start(NetworkingModulesDataAccess.Mode.Client, mode == SelectMatchMakeModePresenter.Mode.GlobalMatch ? FPresenter.SelectedServerIpAddress : NetworkingsCommandLineArgs.ServerAddress);
        else modules.Start(NetworkingModulesDataAccess.Mode.Host, NetworkingsCommandLineArgs.ServerAddress);
    }

    // CPU players for the empty seats: practice at the level chosen for it, the tower against its enemy sets, else by rank.
    void createComPlayers()
    {
        var mode = XrpcDataManager.Instance.UserCustomize.SelectMode;
        if (mode == GameConstants.Mode.Practice) useCase.ServerCreatePracticeComPlayer(FindObjectOfType<PracticeSettings>()?.CPULv ?? menuBotLevel);
        else if (mode == GameConstants.Mode.Sakasama) useCase.ServerCreateComPlayerInPvEMode();
        else useCase.ServerCreateComPlayer();
    }

    static IEnumerator wait(Task task)
    {
        yield return new WaitUntil(() => task.IsCompleted);
        if (task.IsFaulted) Debug.LogException(task.Exception.InnerException);
    }
}
