// Speed rates from skills, which replace rather than multiply the unit's speed (1 = unchanged).
public class SpeedrateNonMultiplayUpJudgement : ISpeedrateNonMultiplayUpJudgement
{
    private readonly float[] values = { 1f, 1f, 1f, 1f, 1f, 1f };

    public void SetValue(int entryNumber, float value) => values[entryNumber] = value;
    public float Value(int entryNumber) => values[entryNumber];
}
