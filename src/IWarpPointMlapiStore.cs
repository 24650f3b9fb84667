/// <summary>
/// Warp points: the parent list, a per-entry warp state callback, a server fixed update, and
/// per-index snapshot handling. ServerCollectWorldSnapshot fills the locks and players and returns
/// stay and success count through ref. ServerCollectedWorldSnapshot and ClientApply take those
/// values back by value.
/// </summary>
public interface IWarpPointMlapiStore
{
    IWarpPointParent[] WarpPointParents { get; }
    System.Action<int, IWarpPointPlayer.State> OnChangePlayerWarpState { get; set; }
    void OnServerFixedUpdate();
    void ServerCollectWorldSnapshot(int index, bool[] locks, IWarpPointPlayer[] players, ref bool stay, ref int successCount);
    void ServerCollectedWorldSnapshot(int index, bool[] locks, IWarpPointPlayer[] players, bool stay, int successCount);
    void ClientApply(int index, bool[] locks, IWarpPointPlayer[] players, bool stay, int successCount);
}
