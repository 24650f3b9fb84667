// Decides how the battle ends when the clock runs out: a tie goes to overtime, a tie after overtime to sudden death.
public class ServerPhaseJudgement : IGameMainPhaseJudge
{
    private readonly IGameMainDataStores stores;
    private bool suddenDeath;

    public bool IsOverTime { get; private set; }
    public bool IsOverBattle { get; private set; }

    public ServerPhaseJudgement(IGameMainDataStores iGMDS)
    {
        stores = iGMDS;
        stores.BattleTimerStore.OnServerChangeTimeLeft += onTimeLeft;
    }

    private void onTimeLeft(int time)
    {
        if (time > 0 || IsOverBattle) return;
        var phase = stores.PhaseStore as PhaseStore;
        if (!stores.RuleJudgements.WinLoseTeamJudgement.IsDraw || suddenDeath) phase?.ReadyBattleIsOver();
        else if (!IsOverTime) phase?.ReadyOverTime();
        else phase?.ReadySuddenDeath();
    }

    public void IntoOverTime() => IsOverTime = true;
    public void IntoSuddenDeath() => suddenDeath = true;
    // Overtime finished: the battle is over and goes to its result.
    public void SetBattleIsOver(bool isOver)
    {
        bool ready = isOver && !IsOverBattle;
        IsOverBattle = isOver;
        if (ready) (stores.PhaseStore as PhaseStore)?.ReadyBattleIsOver();
    }

    public void BattleIsOvered()
    {
        IsOverBattle = true;
        (stores.BattleTimerStore as BattleTimerStore)?.Stop();
        (stores.ResultInfoStore as ResultInfoStore)?.PreFixResult();
    }
}
