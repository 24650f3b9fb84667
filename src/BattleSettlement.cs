/// <summary>
/// Battle outcomes. WIN_ALONE has its own value, and several alias names share the win and lose
/// values.
/// </summary>
public enum BattleSettlement
{
    WIN,
    Winner = WIN,
    WIN_ALONE,
    LOSE,
    LOSS = LOSE,
    Loser = LOSE,
    DRAW,
}
