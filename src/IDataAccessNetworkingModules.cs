/// <summary>
/// Network role flags, connection count, per-entry entry and connection checks, disconnect calls,
/// and remaining approval seconds.
/// </summary>
public interface IDataAccessNetworkingModules
{
    bool IsHost { get; }
    bool IsServer { get; }
    bool IsClient { get; }
    bool IsSingle { get; }
    int ConnectCount { get; }
    bool IsEntry(int entryNumber);
    bool IsConnectClient(int entryNumber);
    void DisconnectClient(int entryNumber);
    void DisconnectFromServer();
    int ApprovalRemainSec();
}
