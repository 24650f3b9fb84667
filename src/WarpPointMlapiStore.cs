// Warp points: each parent is locked per player while in use; a player staying long enough warps (counted).
public class WarpPointMlapiStore : IWarpPointMlapiStore
{
    /// <summary>
    /// Indexed [parent][entry]. Each inner array holds NetworkingModulesDataAccess.MaxEntry flags,
    /// so an entryNumber must be below that and an index below the parent count, or the indexing
    /// throws.
    /// </summary>
    private readonly bool[][] locks;
    private readonly bool[] stays;
    private readonly int[] successCounts;

    public IWarpPointParent[] WarpPointParents { get; }
    public System.Action<int, IWarpPointPlayer.State> OnChangePlayerWarpState { get; set; }

    public WarpPointMlapiStore(IWarpPointParent[] parents)
    {
        // A null parent list becomes empty, so every array has length zero and any index passed to
        // the methods throws.
        WarpPointParents = parents ?? new IWarpPointParent[0];
        locks = new bool[WarpPointParents.Length][];
        for (int i = 0; i < locks.Length; i++) locks[i] = new bool[NetworkingModulesDataAccess.MaxEntry];
        stays = new bool[WarpPointParents.Length];
        successCounts = new int[WarpPointParents.Length];
    }

    /// <summary>
    /// Server side: this sets the entry's lock and the parent's stay flag, then reports STAY for
    /// that entry. The report is skipped when no handler is set.
    /// </summary>
    public void ServerEnter(int index, int entryNumber, IWarpPointPlayer player)
    {
        locks[index][entryNumber] = true;
        stays[index] = true;
        player.WarpState = IWarpPointPlayer.State.STAY;
        OnChangePlayerWarpState?.Invoke(entryNumber, IWarpPointPlayer.State.STAY);
    }

    /// <summary>
    /// The stay flag is kept per parent, not per entry, so one warp clears it for the whole parent.
    /// The count grows by one per call: two warps through parent 0 leave successCounts[0] at 2.
    /// </summary>
    public void ServerWarp(int index, int entryNumber, IWarpPointPlayer player)
    {
        locks[index][entryNumber] = false;
        stays[index] = false;
        successCounts[index]++;
        player.WarpState = IWarpPointPlayer.State.SUCCESS;
        OnChangePlayerWarpState?.Invoke(entryNumber, IWarpPointPlayer.State.SUCCESS);
    }

    /// <summary>
    /// Nothing is done per tick. State changes come only from ServerEnter, ServerWarp and
    /// ClientApply.
    /// </summary>
    public void OnServerFixedUpdate() { }

    /// <summary>
    /// This copies this parent's stored state out for the snapshot, so locksOut must hold at least
    /// MaxEntry flags. The players argument is not read here.
    /// </summary>
    public void ServerCollectWorldSnapshot(int index, bool[] locksOut, IWarpPointPlayer[] players, ref bool stay, ref int successCount)
    {
        locks[index].CopyTo(locksOut, 0);
        stay = stays[index];
        successCount = successCounts[index];
    }

    /// <summary>
    /// After a snapshot is collected, any player left in SUCCESS is reset to NONE. The remaining
    /// arguments are not read.
    /// </summary>
    public void ServerCollectedWorldSnapshot(int index, bool[] locksIn, IWarpPointPlayer[] players, bool stay, int successCount)
    {
        foreach (var p in players) if (p.WarpState == IWarpPointPlayer.State.SUCCESS) p.WarpState = IWarpPointPlayer.State.NONE;
    }

    /// <summary>
    /// Client side: received values overwrite the stored ones. The copy fills the existing array,
    /// so a locksIn longer than MaxEntry throws, and a shorter one leaves the later flags as they
    /// were.
    /// </summary>
    public void ClientApply(int index, bool[] locksIn, IWarpPointPlayer[] players, bool stay, int successCount)
    {
        locksIn.CopyTo(locks[index], 0);
        stays[index] = stay;
        successCounts[index] = successCount;
    }
}
