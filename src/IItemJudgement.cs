/// <summary>
/// Item rule entry points: open a given box, or use the held item, for one entry number.
/// </summary>
public interface IItemJudgement
{
    void OpenBox(int entryNumber, IItemBox box);
    void UseItem(int entryNumber);
}
