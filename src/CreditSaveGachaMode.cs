/// <summary>
/// Five gacha modes; NONE is first, so it is the default value.
/// </summary>
public enum CreditSaveGachaMode
{
    NONE,
    GACHA1,
    GACHA10,
    FREEGACHA1,
    FREEGACHA10,
}
