// The stage's charge points and whether someone is charging at each.
public class ChargePointStore : IChargePointStore
{
    /// <summary>
    /// Flags from the last snapshot, set only by ClientApplyWorldSnapshot; otherwise all false.
    /// </summary>
    private readonly bool[] chargings;

    public IChargePoint[] ChargePoints { get; }

    public ChargePointStore(IChargePoint[] points)
    {
        // A null array gives an empty store; any index then throws.
        ChargePoints = points ?? new IChargePoint[0];
        chargings = new bool[ChargePoints.Length];
    }

    /// <summary>
    /// True when either the snapshot flag or the point itself reports charging.
    /// </summary>
    public bool IsCharging(int index) => chargings[index] || ChargePoints[index].IsCharging;

    public void ServerCollectWorldSnapshot(bool[] chargingsOut)
    {
        // Copies up to the shorter length; extra output entries are left as they were.
        for (int i = 0; i < ChargePoints.Length && i < chargingsOut.Length; i++) chargingsOut[i] = ChargePoints[i].IsCharging;
    }

    public void ClientApplyWorldSnapshot(bool[] chargingsIn)
    {
        // Stores each flag and passes it to its point in one step.
        for (int i = 0; i < chargings.Length && i < chargingsIn.Length; i++) ChargePoints[i].Charging(chargings[i] = chargingsIn[i]);
    }
}
