/*
 * Declares one settable UnityAction callback that receives the GameConstants.Skill value to switch
 * to.
 */
using UnityEngine.Events;
using ChaseGame;

public interface IInputBattleShortCut
{
    UnityAction<GameConstants.Skill> OnChangeSkill { get; set; }
}
