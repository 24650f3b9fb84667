// The unit's current speed multiplier, taken from the speed-rate rule for this entry.
public class PlayerSpeedRate : IPlayerSpeedRate
{
    private readonly int entryNumber;
    private readonly IRuleJudgements ruleJudgements;

    public PlayerSpeedRate(int entryNumber, IRuleJudgements judgements)
    {
        this.entryNumber = entryNumber;
        ruleJudgements = judgements;
    }

    public float Value => ruleJudgements?.SpeedrateNonMultiplayUpJudgement?.Value(entryNumber) ?? 1f;
}
