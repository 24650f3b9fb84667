/*
 * Keeps, per team, a chain count and its remaining time, indexed by the team cast to int. The
 * server tick counts the time down and clears the count when it runs out. Clients receive counts
 * only, so their timeLeft stays zero.
 */
using UnityEngine;

// Downs in quick succession chain: each team's chain lasts ChainTime after its last down.
public class ChainScoreStore : IChainScoreStore
{
    public const float ChainTime = 10f;
    /// <summary>
    /// Index 0 is team A and 1 is team B, as ServerGetCount reads them; any other index throws.
    /// </summary>
    private readonly int[] counts = new int[2];
    private readonly float[] timeLeft = new float[2];

    public float GetTimeLeft(BattleTeamDefs.EntryTeam team) => timeLeft[(int)team];

    public void ServerAddChain(BattleTeamDefs.EntryTeam team)
    {
        counts[(int)team]++;
        // Each down resets the full ChainTime, e.g. downs at 0 and 8 seconds keep the chain until
        // 18.
        timeLeft[(int)team] = ChainTime;
    }

    public void OnServerFixedUpdate()
    {
        for (int t = 0; t < 2; t++)
        {
            if (timeLeft[t] <= 0f) continue;
            timeLeft[t] -= Time.fixedDeltaTime;
            if (timeLeft[t] <= 0f) counts[t] = 0;
        }
    }

    public void ServerGetCount(out int countTeamA, out int countTeamB)
    {
        countTeamA = counts[0];
        countTeamB = counts[1];
    }

    public void ClientApply(int countTeamA, int countTeamB)
    {
        counts[0] = countTeamA;
        counts[1] = countTeamB;
    }
}
