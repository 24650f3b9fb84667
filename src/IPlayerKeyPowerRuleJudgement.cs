/// <summary>
/// Key power rule judgement with a single cancel attempt per entry number.
/// </summary>
public interface IPlayerKeyPowerRuleJudgement
{
    void TryCancel(int entryNumber);
}
