/// <summary>
/// Serializable struct holding a StatisticsValue's ave, max, mod and med integers, which From
/// copies over.
/// </summary>
[System.Serializable]
public struct LogValue
{
    public int ave;
    public int max;
    public int mod;
    public int med;

    public static LogValue From(StatisticsValue s) => new LogValue { ave = s.ave, max = s.max, mod = s.mod, med = s.med };
}
