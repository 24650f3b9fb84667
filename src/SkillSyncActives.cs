/// <summary>
/// Packs 64 flags into a ulong so that flag i becomes bit i; Deserialize overwrites every flag from
/// those bits.
/// </summary>
public class SkillSyncActives
{
    public const int Max = 64;
    public bool[] Actives = new bool[Max];

    public ulong Serialize()
    {
        ulong val = 0;
        for (int i = 0; i < Max; i++) if (Actives[i]) val |= 1UL << i;
        return val;
    }

    public void Deserialize(ulong val)
    {
        for (int i = 0; i < Max; i++) Actives[i] = (val & (1UL << i)) != 0;
    }
}
