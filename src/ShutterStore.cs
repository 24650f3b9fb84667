// Shutters: a player's attack on a shutter counts a hit; the third hit breaks it open.
public class ShutterStore : IShutterStore
{
    /// <summary>
    /// After the third hit the shutter is Broken, and ServerHit ignores any further hits.
    /// </summary>
    public const int HitMax = 3;
    private readonly ISwitchedShutter[] shutters;

    public ShutterStore(ISwitchedShutter[] switchedShutters) => shutters = switchedShutters ?? new ISwitchedShutter[0];

    /// <summary>
    /// Entries that are not SwitchedShutter are never changed; the snapshot reports them as Open
    /// with no hits.
    /// </summary>
    private static SwitchedShutter s(ISwitchedShutter i) => i as SwitchedShutter;

    public void DebugAllShutterClose()
    {
        foreach (var sh in shutters) if (s(sh) != null) { s(sh).State = ISwitchedShutter.NetState.Closed; s(sh).HitCount = 0; }
    }

    public void ServerHit(int index)
    {
        // The index must lie within the shutter array.
        var sh = s(shutters[index]);
        if (sh == null || sh.State == ISwitchedShutter.NetState.Broken) return;
        sh.HitCount++;
        if (sh.HitCount >= HitMax) sh.State = ISwitchedShutter.NetState.Broken;
    }

    /// <summary>
    /// Shutters take no per-player input.
    /// </summary>
    public void OnServerInputUpdate(int entryNumber, IChaseBattleInput input) { }

    public void ServerCollectWorldSnapshot(ISwitchedShutter.NetState[] states, int[] hitCounts)
    {
        // The loops stop at the shorter of the shutter list and states; hitCounts must be at least
        // as long as states.
        for (int i = 0; i < shutters.Length && i < states.Length; i++)
        {
            states[i] = s(shutters[i])?.State ?? ISwitchedShutter.NetState.Open;
            // The mask keeps the low two bits, so counts 0 to 3 pass unchanged.
            hitCounts[i] = (s(shutters[i])?.HitCount ?? 0) & 3;
        }
    }

    public void ClientApply(ISwitchedShutter.NetState[] states, int[] hitCounts)
    {
        for (int i = 0; i < shutters.Length && i < states.Length; i++)
        {
            if (s(shutters[i]) == null) continue;
            s(shutters[i]).State = states[i];
            s(shutters[i]).HitCount = hitCounts[i];
        }
    }
}
