/// <summary>
/// Per-entry speed rate and speed buff values, updated each fixed step from the dash gauge and team
/// store, with debug and Sakasama adjusters.
/// </summary>
public interface ISpeedrateMultiplayUpJudgement
{
    float Value(int entryNumber);
    UnitSpeedBuffValues GetUnitSpeedBuffValues(int entryNumber);
    void ChangeDebugSpeedUpMyself(bool enable);
    void OnFixedUpdate(IDashGauge dashGauge, IBattleTeamStore battleTeamStore);
    void SakasamaRuleUnitSpeedBuffRate(int entryNumber, float rate);
}
