/// <summary>
/// Enumerations that name a buff's source and the hide and other effect kinds it can apply.
/// </summary>
public static class BattleBuffConstants
{
    public enum BuffSource { ITEM, SKILL, ABILITY, STAGE }
    public enum EffectHideType { HIDE, FORCE_VISUAL }
    public enum EffectOtherType { BIG_FOV }
}
