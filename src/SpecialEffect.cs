/// <summary>
/// Lists the kinds of special effect, with None as the default zero value.
/// </summary>
public enum SpecialEffect
{
    None,
    ShortHair,
}
