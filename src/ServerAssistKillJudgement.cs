using System.Collections.Generic;
using ChaseGame;
using UnityEngine;

// A down counts as an assist for each other chaser of the killer's team within AssistDistance of the downed runner.
// A killer's chain count is the longest chain of its team's downs that it took part in.
public class ServerAssistKillJudgement : IAssistKillJudgement
{
    public const float AssistDistance = 20f;
    private readonly IGameMainDataStores stores;
    private readonly List<int> killers = new List<int>();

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
        killers.Add(killer);
        var units = stores.BattlePlayerUnitRoot?.BattlePlayerUnits;
        if (units == null) return;
        var team = stores.BattleTeamStore;
        var at = units[target].Rigidbody.position;
        foreach (var unit in units)
        {
            var m = team.Member(unit.EntryNumber);
            if (unit.EntryNumber == killer || m.Team != team.Member(killer).Team || m.IsDown) continue;
            if ((unit.Rigidbody.position - at).sqrMagnitude <= AssistDistance * AssistDistance) result.ResultInfo.Players[unit.EntryNumber].AssistKillCount++;
        }
    }

    // The chain store counts a down after it is reported, so the killers' chains are read on the next step.
    public void OnServerFixiedUpdate()
    {
        if (killers.Count == 0 || !(stores.ResultInfoStore is ResultInfoStore result)) return;
        stores.ChainScoreStore.ServerGetCount(out int a, out int b);
        foreach (var killer in killers)
        {
            var p = result.ResultInfo.Players[killer];
            p.ChainCount = Mathf.Max(p.ChainCount, stores.BattleTeamStore.Member(killer).Team == BattleTeamDefs.EntryTeam.TeamA ? a : b);
        }
        killers.Clear();
    }
}
