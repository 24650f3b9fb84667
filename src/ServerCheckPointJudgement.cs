using System;
using ChaseGame;

// Only a runner can take a check point, and only one nobody has taken yet.
public class ServerCheckPointJudgement : ICheckPointJudgement
{
    private readonly IGameMainDataStores stores;

    public ServerCheckPointJudgement(IGameMainDataStores iGMDS) => stores = iGMDS;

    public void Check(int checkPointId, int entryNumber, GameConstants.Role role, BattleTeamDefs.EntryTeam team, Action okCallback)
    {
        if (role != GameConstants.Role.Hito) return;
        foreach (var cp in stores.CheckPointStore.CheckPoints)
        {
            if (cp.CheckPointID != checkPointId || cp.Checked) continue;
            stores.CheckPointStore.ServerCheck(checkPointId, entryNumber);
            okCallback?.Invoke();
            return;
        }
    }

    // When every check point is taken they all open again.
    public void CheckFull(Action okCallback)
    {
        foreach (var cp in stores.CheckPointStore.CheckPoints) if (!cp.Checked) return;
        stores.CheckPointStore.ServerAllCheckClear();
        okCallback?.Invoke();
    }
}
