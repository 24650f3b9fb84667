/// <summary>
/// Carries the result snapshot between server and client: the two fix flags pack into one byte (bit
/// 0 pre-fix, bit 1 fix, so both set gives 3), beside six player slots that are all filled at
/// construction.
/// </summary>
public class ResultNetInfo
{
    public const int PlayerMax = 6;

    public bool IsPreFix { get; set; }
    public bool IsFix { get; set; }
    public ResultPlayerNetInfo[] PlayerNetInfos { get; } = new ResultPlayerNetInfo[PlayerMax];

    public ResultNetInfo()
    {
        for (int i = 0; i < PlayerMax; i++) PlayerNetInfos[i] = new ResultPlayerNetInfo();
    }

    public byte Serialize() => (byte)((IsPreFix ? 1 : 0) | (IsFix ? 2 : 0));

    public void Deserialize(byte val)
    {
        IsPreFix = (val & 1) != 0;
        IsFix = (val & 2) != 0;
    }
}
