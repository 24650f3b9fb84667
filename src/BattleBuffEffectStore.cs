/*
 * Holds two settable callbacks that report changes to hide buffs and other buffs, each passing the
 * source, the effect kind, an int and a float.
 */
using System;

public class BattleBuffEffectStore : IBattleBuffEffectStore
{
    public Action<BattleBuffConstants.BuffSource, BattleBuffConstants.EffectHideType, int, float> OnChangeHideBuff { get; set; }
    public Action<BattleBuffConstants.BuffSource, BattleBuffConstants.EffectOtherType, int, float> OnChangeOtherBuff { get; set; }
}
