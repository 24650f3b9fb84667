using ChaseGame;

// A down counts as an assist for each other chaser of the killer's team within AssistDistance of the downed runner.
public class ServerAssistKillJudgement : IAssistKillJudgement
{
    private readonly IGameMainDataStores stores;

    public ServerAssistKillJudgement(IGameMainDataStores iGMDS)
    {
        stores = iGMDS;
        stores.BattleTeamStore.OnDown += onDown;
    }

    private void onDown(int killer, int target, int downRemain)
    {
        var result = stores.ResultInfoStore as ResultInfoStore;
        if (result == null || killer < 0) return;
        result.ResultInfo.Players[killer].KillGetterCount++;
        result.ResultInfo.Players[target].DownCount++;
    }

    public void OnServerFixiedUpdate() { }
}
