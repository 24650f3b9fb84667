// The gate opens while the runners' master key is full in a playing phase; a runner reaching the open gate escapes,
// the first one is recorded and the battle is over.
public class ServerEscapeJudgement : IEscapeJudgement
{
    private readonly IGameMainDataStores stores;

    public ServerEscapeJudgement(IGameMainDataStores iGMDS)
    {
        stores = iGMDS;
        stores.MasterKeyStore.OnChangePower += _ => updateCondition();
        stores.PhaseStore.OnChange += (_, __) => updateCondition();
        if (stores.EscapeButtonStore.EscapeButton != null)
            stores.EscapeButtonStore.EscapeButton.OnTriggerEnteredPlayer += (_, col) =>
            {
                var unit = col != null ? col.GetComponentInParent<BattlePlayerUnit>() : null;
                if (unit != null && unit.TeamMember?.Role == ChaseGame.GameConstants.Role.Hito) Enter(unit.EntryNumber);
            };
    }

    private static bool isPlaying(GameMainPhaseDefine.Phase p) =>
        p == GameMainPhaseDefine.Phase.Normal || p == GameMainPhaseDefine.Phase.BattleOverTime || p == GameMainPhaseDefine.Phase.BattleSuddenDeath;

    private void updateCondition()
    {
        var runners = BattleTeamDefs.EntryTeam.TeamA;
        foreach (var m in stores.BattleTeamStore.Members)
            if (m.Role == ChaseGame.GameConstants.Role.Hito) { runners = m.Team; break; }
        (stores.EscapeButtonStore as EscapeButtonStore)?.ServerSetCondition(isPlaying(stores.PhaseStore.Phase), stores.MasterKeyStore.IsFull(runners));
    }

    public void Enter(int entryNumber)
    {
        var store = stores.EscapeButtonStore as EscapeButtonStore;
        if (store == null || store.Escaped || !store.IsEscapePossible) return;
        store.ServerEscape(entryNumber);
        (stores.PhaseStore as PhaseStore)?.ReadyBattleIsOver();
    }

    // Debug: the client's player escapes as if it reached the gate, opening it first if needed.
    public void DebugEnter()
    {
        var store = stores.EscapeButtonStore as EscapeButtonStore;
        store?.ServerSetCondition(true, true);
        Enter(stores.BattleTeamStore.ClientPlayerEntryNumber);
    }
}
