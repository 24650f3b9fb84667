/*
 * Holds one player's battle counters, turns them into a contribution score for the result screen,
 * and copies them to and from the network form. Floats are cut to whole numbers on the way out, so
 * a client sees MaxSurviveTime and DangerPoint without fractions.
 */
using ChaseGame;

// One player's battle record for the result screen.
public class ResultPlayerInfo : IResultPlayerInfo, IResultPlayerNetInfo
{
    public string Name { get; set; }
    public int CharacterId { get; set; }
    public bool IsCom { get; set; }
    public GameConstants.Team Team { get; set; }
    public GameConstants.MatchingRank MatchingRank { get; set; }
    public int MatchingPower { get; set; }
    public int KillGetterCount { get; set; }
    public int KillGetter3ComboCount { get; set; }
    public int AssistKillCount { get; set; }
    public int DownCount { get; set; }
    public int DownCountNonFullCharge { get; set; }
    public int ChargedKeyPower { get; set; }
    public int ChainCount { get; set; }
    public float MaxSurviveTime { get; set; }
    public float DangerPoint { get; set; }
    public int ShutterDestroyedCount { get; set; }
    public int ShutterHitCount { get; set; }
    public int WarpCount { get; set; }
    public int JumpPointCount { get; set; }
    public int MaxStealKeyPower { get; set; }
    public int RunDistance { get; set; }
    public bool IsBurst { get; set; }
    public int TitleId { get; set; }

    // Deeds weighed into one number: downs taken count against it, and it never goes below zero.
    public float GetContributionPreScore()
    {
        // Example: 2 kills, 1 assist and 3 downs with everything else zero gives 200 + 50 − 90 =
        // 160.
        float score = KillGetterCount * 100f + AssistKillCount * 50f + KillGetter3ComboCount * 100f + ChainCount * 20f
            + ChargedKeyPower * 0.1f + MaxSurviveTime + DangerPoint + ShutterDestroyedCount * 10f + WarpCount * 5f + JumpPointCount * 5f
            - DownCount * 30f;
        // A negative total such as 5 downs alone (−150) becomes 0.
        return score < 0f ? 0f : score;
    }

    // The share of the best pre-score among the players, 0 to 100.
    public int GetContributionScore(float[] preScores)
    {
        float max = 0f;
        foreach (var s in preScores) if (s > max) max = s;
        // With a best pre-score of 320 and this player at 160, the result is 50. When every
        // pre-score is zero or below, it is 0 rather than a division by zero.
        return max <= 0f ? 0 : (int)System.Math.Round(GetContributionPreScore() / max * 100f);
    }

    public void CopyTo(ResultPlayerNetInfo net)
    {
        net.NetChargedKeyPower = ChargedKeyPower;
        net.NetMaxStealKeyPower = MaxStealKeyPower;
        // The cast truncates: 12.7 seconds is sent as 12.
        net.NetMaxSurviveTime = (int)MaxSurviveTime;
        net.KillGetterCount = KillGetterCount; net.KillGetter3ComboCount = KillGetter3ComboCount; net.AssistKillCount = AssistKillCount;
        net.DownCount = DownCount; net.DownCountNonFullCharge = DownCountNonFullCharge; net.ChainCount = ChainCount; net.DangerPoint = (int)DangerPoint;
        net.ShutterDestroyedCount = ShutterDestroyedCount; net.ShutterHitCount = ShutterHitCount; net.WarpCount = WarpCount; net.JumpPointCount = JumpPointCount;
    }

    public void CopyFrom(ResultPlayerNetInfo net)
    {
        ChargedKeyPower = net.NetChargedKeyPower;
        MaxStealKeyPower = net.NetMaxStealKeyPower;
        // Values come back as whole numbers only, so the fraction lost in CopyTo is not restored.
        MaxSurviveTime = net.NetMaxSurviveTime;
        KillGetterCount = net.KillGetterCount; KillGetter3ComboCount = net.KillGetter3ComboCount; AssistKillCount = net.AssistKillCount;
        DownCount = net.DownCount; DownCountNonFullCharge = net.DownCountNonFullCharge; ChainCount = net.ChainCount; DangerPoint = net.DangerPoint;
        ShutterDestroyedCount = net.ShutterDestroyedCount; ShutterHitCount = net.ShutterHitCount; WarpCount = net.WarpCount; JumpPointCount = net.JumpPointCount;
    }
}
