/// <summary>
/// A per-entry speed rate value.
/// </summary>
public interface ISpeedrateNonMultiplayUpJudgement
{
    float Value(int entryNumber);
}
