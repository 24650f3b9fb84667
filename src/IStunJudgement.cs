/// <summary>
/// Stun rule: stuns a target for a time, plus a Sakasama key reduce rate.
/// </summary>
public interface IStunJudgement
{
    void Stun(int actEntryNumber, int targetEntryNumber, float time);
    void SakasamaStunKeyReduceRate(int entryNumber, int rate);
}
