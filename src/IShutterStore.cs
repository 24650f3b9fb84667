/// <summary>
/// Switched shutters: a debug close-all, per-entry input handling, and snapshot sync of shutter
/// states and hit counts.
/// </summary>
public interface IShutterStore
{
    void DebugAllShutterClose();
    void OnServerInputUpdate(int entryNumber, IChaseBattleInput input);
    void ServerCollectWorldSnapshot(ISwitchedShutter.NetState[] states, int[] hitCounts);
    void ClientApply(ISwitchedShutter.NetState[] states, int[] hitCounts);
}
