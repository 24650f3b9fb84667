/// <summary>
/// Respawn rule: takes a killer and target entry pair, and can be reset.
/// </summary>
public interface IRespawnJudgement
{
    void Entry(int killerEntryNumber, int targetEntryNumber);
    void Reset();
}
