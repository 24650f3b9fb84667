/*
 * Two buff-change callbacks, each carrying a source, an effect type, an int and a float.
 */
using System;

public interface IBattleBuffEffectStore
{
    Action<BattleBuffConstants.BuffSource, BattleBuffConstants.EffectHideType, int, float> OnChangeHideBuff { get; set; }
    Action<BattleBuffConstants.BuffSource, BattleBuffConstants.EffectOtherType, int, float> OnChangeOtherBuff { get; set; }
}
