/// <summary>
/// Four consume kinds; every other name is an alias sharing one of their values.
/// </summary>
public enum UJKConsumeType
{
    Charge,
    Coin = Charge,
    Game,
    GACHA1,
    GACHA_NORMAL = GACHA1,
    Point = GACHA1,
    GACHA10,
    GACHA_5REN = GACHA10,
    Credit = GACHA10,
}
