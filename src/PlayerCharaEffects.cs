/// <summary>
/// Enemy is an alias with the same value as ENEMY.
/// </summary>
public static class PlayerCharaEffects
{
    public enum ArrowDisplayType
    {
        OBJECTIVE,
        ENEMY,
        Enemy = ENEMY,
        FLOAT,
    }
}
