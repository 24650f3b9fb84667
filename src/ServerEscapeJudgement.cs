// A runner reaching the open gate escapes; the first one is recorded.
public class ServerEscapeJudgement : IEscapeJudgement
{
    private readonly IGameMainDataStores stores;

    public ServerEscapeJudgement(IGameMainDataStores iGMDS) => stores = iGMDS;

    public void Enter(int entryNumber) => (stores.EscapeButtonStore as EscapeButtonStore)?.ServerEscape(entryNumber);

    // Debug: the client's player escapes as if it reached the gate, opening it first if needed.
    public void DebugEnter()
    {
        var store = stores.EscapeButtonStore as EscapeButtonStore;
        store?.ServerSetCondition(true, true);
        Enter(stores.BattleTeamStore.ClientPlayerEntryNumber);
    }
}
