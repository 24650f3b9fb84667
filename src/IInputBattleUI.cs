/*
 * Battle UI input: a chat button is reported by its integer index, and a skill-change button by a
 * GameConstants.Skill value.
 */
using ChaseGame;

public interface IInputBattleUI
{
    void ChatButtonPressed(int index);
    void SkillChangeButtonPressed(GameConstants.Skill skill);
}
