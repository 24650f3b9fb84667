/*
 * Declares the game master's data access: the phase controller and data stores, a settable
 * world-snapshot collection handler, skip-demo and debug flags, scene loading for two phases, and
 * a switch to single mode.
 */
using System;

public interface IDataAccessNetworkingGameMaster
{
    GameSubPhaseController GameSubPhaseController { get; }
    IGameMainDataStores GameMainDataStores { get; }
    Action<NetworkingGameMasterWorldSnapshot> ServerCollectWorldSnapshot { get; set; }
    bool CanServerDebug { get; }
    bool IsSkipDemo { get; }

    void ActionStart(IDataAccessNetworkingModules iNetDA, IGameMainDataStores iGMDS);
    void ServerCreateComPlayer(int entryNumber);
    void SetSkipDemo(bool isSkipDemo);
    void LoadMatchMakePhaseScene();
    void LoadEntryDemoEnterPhaseScene();
    void UnloadPhaseScene();
    void ChangeSingleMode();
}
