/// <summary>
/// Lists the kinds of skill effect, with None as the default zero value.
/// </summary>
public enum SkillEffectType
{
    None,
    AddDamege,
    Confusion,
}
