/// <summary>
/// Keeps the player entities from the latest world snapshot and passes each snapshot on to its
/// subscriber. The server-collect path and the client-apply path both overwrite the same field
/// before invoking their callback, so a handler that reads PlayerEntities sees the players of the
/// snapshot it was given. The other members are settable slots with no logic here.
/// </summary>
public class GameMasterPresenterEventSO : IOutputNetworkingGameMaster
{
    NetworkingGameMasterWorldSnapshotPlayerEntity[] _playerEntities;
    public NetworkingGameMasterWorldSnapshotPlayerEntity[] PlayerEntities => _playerEntities;
    public void ServerCollectedWorldSnapshot(NetworkingGameMasterWorldSnapshot ws)
    {
        _playerEntities = ws.Players;
        OnServerCollectedWorldSnapshot?.Invoke(ws);
    }
    public System.Action<NetworkingGameMasterWorldSnapshot> OnServerCollectedWorldSnapshot { get; set; }

    public void ClientApplyWorldSnapshot(NetworkingGameMasterWorldSnapshot ws)
    {
        _playerEntities = ws.Players;
        OnClientApplyWorldSnapshot?.Invoke(ws);
    }
    public System.Action<NetworkingGameMasterWorldSnapshot> OnClientApplyWorldSnapshot { get; set; }
    public System.Action OnBattleIsOver { get; set; }
    public System.Action<IResultInfo> OnSyncResult { get; set; }
    public IBattlePlayerForUIDataStore BattlePlayerForUIDataStore { get; set; }
    public System.Action OnGameMasterEnd { get; set; }
    public LogValue Trafic { get; set; }
    public LogValue Latency { get; set; }
    public LogValue FrameTime { get; set; }
}
