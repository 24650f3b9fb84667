/// <summary>
/// Holds one settable flag, IsFriendlyFireMode, with no logic of its own.
/// </summary>
public class SkillDataStorePineBomb
{
    public bool IsFriendlyFireMode { get; set; }
}
