/*
 * Respawn position selection: sets up team ranking, renews ranks from per-player kill, danger and
 * down figures plus the role change count, and syncs three indices. Collect writes them through
 * ref parameters; apply reads them by value.
 */
using System.Collections.Generic;

public interface IRespawnPositionStore
{
    void SetupTeamRanking();
    void RenewPlayRank(List<(int index, int KillGetterCount, float DangerPoint, int DownCount)> ranks, int roleChangeCount);
    void RenewRespawnPos();
    void ServerCollectWorldSnapshot(ref int patternIndex, ref int chaserIndex, ref int getterIndex);
    void ClientApplyWorldSnapShot(int patternIndex, int chaserIndex, int getterIndex);
}
