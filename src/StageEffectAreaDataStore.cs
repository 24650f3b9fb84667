// Which stage effect area each player is in (0 = none, else area id + 1); sakasama rules may switch areas off per player.
public class StageEffectAreaDataStore : IStageEffectAreaDataStore
{
    private const int N = NetworkingModulesDataAccess.MaxEntry;
    /// <summary>
    /// For each entry, 0 means no area and anything else is area Id + 1, so Id 2 is stored as 3.
    /// </summary>
    private readonly byte[] entered = new byte[N];
    private readonly bool[] invalid = new bool[N];

    public IStageEffectArea[] Areas { get; }

    public StageEffectAreaDataStore(IStageEffectArea[] areas) => Areas = areas ?? new IStageEffectArea[0];

    /// <summary>
    /// An invalid entry or a null area records 0, so EnteredArea then returns -1.
    /// </summary>
    public void ServerEnter(int entryNumber, IStageEffectArea area) => entered[entryNumber] = invalid[entryNumber] || area == null ? (byte)0 : (byte)(area.Id + 1);
    public int EnteredArea(int entryNumber) => entered[entryNumber] - 1;
    public void FixedUpdateOnServer()
    {
        // Clears invalid entries on every server tick, which catches entries marked invalid after
        // they had already entered an area.
        for (int i = 0; i < N; i++) if (invalid[i]) entered[i] = 0;
    }
    public void SetInvalidStageAreaEffectState(int entryNumber, bool value) => invalid[entryNumber] = value;
    /// <summary>
    /// Copies at most N bytes, so a shorter snapshot buffer receives only the first entries.
    /// </summary>
    public void ServerCollectWorldSnapshot(byte[] enteredAreas) => System.Array.Copy(entered, enteredAreas, System.Math.Min(N, enteredAreas.Length));
    public void ClientApplyWorldSnapShot(byte[] enteredAreas) => System.Array.Copy(enteredAreas, entered, System.Math.Min(N, enteredAreas.Length));
}
