/// <summary>
/// Wire form of one player's result: key powers and survive time as whole numbers, and the counters
/// packed into two integers. Contribute data puts six counters in one byte each from bit 0 up, with
/// danger point in the top 16 bits; achievement data puts four counters in one byte each. Each
/// field keeps only its low bits, so a count of 300 comes back as 44, −1 as 255, and a danger point
/// of 70000 as 4464.
/// </summary>
public class ResultPlayerNetInfo : IResultPlayerNetInfo
{
    public int NetChargedKeyPower { get; set; }
    public int NetMaxStealKeyPower { get; set; }
    public int NetMaxSurviveTime { get; set; }

    public int KillGetterCount { get; set; }
    public int KillGetter3ComboCount { get; set; }
    public int AssistKillCount { get; set; }
    public int DownCount { get; set; }
    public int DownCountNonFullCharge { get; set; }
    public int ChainCount { get; set; }
    public int DangerPoint { get; set; }
    public int ShutterDestroyedCount { get; set; }
    public int ShutterHitCount { get; set; }
    public int WarpCount { get; set; }
    public int JumpPointCount { get; set; }

    public ulong SerializeContributeData()
        => (ulong)(KillGetterCount & 0xff)
        | (ulong)(KillGetter3ComboCount & 0xff) << 8
        | (ulong)(AssistKillCount & 0xff) << 16
        | (ulong)(DownCount & 0xff) << 24
        | (ulong)(DownCountNonFullCharge & 0xff) << 32
        | (ulong)(ChainCount & 0xff) << 40
        | (ulong)(DangerPoint & 0xffff) << 48;

    public void DeserializeContributeData(ulong val)
    {
        KillGetterCount = (int)(val & 0xff);
        KillGetter3ComboCount = (int)(val >> 8 & 0xff);
        AssistKillCount = (int)(val >> 16 & 0xff);
        DownCount = (int)(val >> 24 & 0xff);
        DownCountNonFullCharge = (int)(val >> 32 & 0xff);
        ChainCount = (int)(val >> 40 & 0xff);
        DangerPoint = (int)(val >> 48 & 0xffff);
    }

    public int SerializeBattleAchivementData()
        => (ShutterDestroyedCount & 0xff)
        | (ShutterHitCount & 0xff) << 8
        | (WarpCount & 0xff) << 16
        | (JumpPointCount & 0xff) << 24;

    public void DeserializeBattleAchivementData(int val)
    {
        ShutterDestroyedCount = val & 0xff;
        ShutterHitCount = val >> 8 & 0xff;
        WarpCount = val >> 16 & 0xff;
        JumpPointCount = val >> 24 & 0xff;
    }
}
