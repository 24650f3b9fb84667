/*
 * Keeps the current spawn pattern, a chaser and a getter start index, and a ranking of entry
 * numbers. The server renews these and copies them into world snapshots; clients overwrite them
 * from snapshots, so both sides index the same lists.
 */
using System.Collections.Generic;
using System.Linq;

// Chooses where downed players come back: a pattern per turn, and start points ordered by the players' ranking.
public class RespawnPositionStore : IRespawnPositionStore
{
    private readonly ISyncStageObjects stage;
    private List<int> ranking = new List<int>();

    public int PatternIndex { get; private set; }
    public int ChaserIndex { get; private set; }
    public int GetterIndex { get; private set; }
    public IReadOnlyList<int> Ranking => ranking;

    public RespawnPositionStore(ISyncStageObjects sso) => stage = sso;

    /// <summary>
    /// Resets the ranking to entry order: 0, 1, … up to MaxPlayerNum minus one.
    /// </summary>
    public void SetupTeamRanking() => ranking = Enumerable.Range(0, ChaseGame.GameConstants.MaxPlayerNum).ToList();

    // More kills rank higher, then more danger, then fewer downs.
    public void RenewPlayRank(List<(int index, int KillGetterCount, float DangerPoint, int DownCount)> ranks, int roleChangeCount)
    {
        ranking = ranks.OrderByDescending(r => r.KillGetterCount).ThenByDescending(r => r.DangerPoint).ThenBy(r => r.DownCount).Select(r => r.index).ToList();
        // The pattern follows the role-change count, so each new turn selects a new pattern.
        PatternIndex = roleChangeCount;
    }

    public void RenewRespawnPos()
    {
        int chasers = stage?.ChaserRespawnTransformList?.Count ?? 0;
        int getters = stage?.GetterRespawnTransformList?.Count ?? 0;
        // Steps round-robin: with three chaser points the index goes 0, 1, 2, 0. With no stage or
        // no points, it stays 0.
        ChaserIndex = chasers == 0 ? 0 : (ChaserIndex + 1) % chasers;
        GetterIndex = getters == 0 ? 0 : (GetterIndex + 1) % getters;
    }

    public void ServerCollectWorldSnapshot(ref int patternIndex, ref int chaserIndex, ref int getterIndex)
    {
        patternIndex = PatternIndex;
        chaserIndex = ChaserIndex;
        getterIndex = GetterIndex;
    }

    public void ClientApplyWorldSnapShot(int patternIndex, int chaserIndex, int getterIndex)
    {
        PatternIndex = patternIndex;
        ChaserIndex = chaserIndex;
        GetterIndex = getterIndex;
    }
}
