/// <summary>
/// Tracks whether the battle is in overtime or over, and moves it into overtime, sudden death or
/// the over state.
/// </summary>
public interface IGameMainPhaseJudge
{
    bool IsOverTime { get; }
    bool IsOverBattle { get; }
    void IntoOverTime();
    void IntoSuddenDeath();
    void SetBattleIsOver(bool isOver);
    void BattleIsOvered();
}
