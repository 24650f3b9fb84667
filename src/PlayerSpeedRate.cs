// The unit's current speed multiplier, taken from the speed-rate rules for this entry.
public class PlayerSpeedRate : IPlayerSpeedRate
{
    private readonly int entryNumber;
    private readonly IRuleJudgements ruleJudgements;

    public PlayerSpeedRate(int entryNumber, IRuleJudgements judgements)
    {
        this.entryNumber = entryNumber;
        ruleJudgements = judgements;
    }

    // A skill's rate replaces the multiplied speed (dash, items, rules) while it is set; 1 leaves that speed.
    public float Value
    {
        get
        {
            float skill = ruleJudgements?.SpeedrateNonMultiplayUpJudgement?.Value(entryNumber) ?? 1f;
            return skill != 1f ? skill : ruleJudgements?.SpeedrateMultiplayUpJudgement?.Value(entryNumber) ?? 1f;
        }
    }
}
