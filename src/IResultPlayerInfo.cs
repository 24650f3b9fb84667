/*
 * One player's end-of-match figures: identity, team, matching rank and power, kill, assist and
 * down counts, key power charged, chains, longest survive time, shutter, warp and jump counts, and
 * run distance. DangerPoint is the only settable member.
 */
using ChaseGame;

public interface IResultPlayerInfo
{
    string Name { get; }
    int CharacterId { get; }
    bool IsCom { get; }
    GameConstants.Team Team { get; }
    GameConstants.MatchingRank MatchingRank { get; }
    int MatchingPower { get; }
    int KillGetterCount { get; }
    int KillGetter3ComboCount { get; }
    int AssistKillCount { get; }
    int DownCount { get; }
    int DownCountNonFullCharge { get; }
    int ChargedKeyPower { get; }
    int ChainCount { get; }
    float MaxSurviveTime { get; }
    float DangerPoint { get; set; }
    int ShutterDestroyedCount { get; }
    int ShutterHitCount { get; }
    int WarpCount { get; }
    int JumpPointCount { get; }
    int RunDistance { get; }
    bool IsBurst { get; }
    int TitleId { get; }
    float GetContributionPreScore();
    /// <summary>
    /// Takes every player's pre-score as an array, so each player's GetContributionPreScore must be
    /// collected first.
    /// </summary>
    int GetContributionScore(float[] preScores);
}
