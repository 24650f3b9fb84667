using System;

// When the runners' downs are used up, the roles are ready to change (in overtime the last down ends the battle instead);
// the change runs from ChangeStarted to ChangeCompleted (the game master counts it when the RoleChange phase starts).
public class ServerRoleJudgement : IRoleJudgement
{
    private readonly IGameMainDataStores stores;
    private bool changing;

    public Action OnReady { get; set; }

    public ServerRoleJudgement(IGameMainDataStores iGMDS)
    {
        stores = iGMDS;
        stores.BattleTeamStore.OnDown += onDown;
    }

    private void onDown(int killer, int target, int downRemain)
    {
        if (changing || downRemain > 0 || stores.RuleJudgements.Phase?.IsOverBattle == true || stores.RuleJudgements.Phase?.IsOverTime == true) return;
        changing = true;
        OnReady?.Invoke();
    }

    public void ChangeStarted() => changing = true;

    public void ChangeCompleted() => changing = false;
}
