/*
 * Exposes the latest attack outcome (target, killers and target list) and a switch for no-damage
 * mode.
 */
using System.Collections.Generic;

public interface IAttackJudgement
{
    BattlePlayerUnit LastTarget { get; }
    IBattlePlayerUnit LastKiller { get; }
    IBattlePlayerUnit SkillKiller { get; }
    List<IBattlePlayerUnit> TargetList { get; }
    void ChangeNoDamageMode(bool noDamage);
}
