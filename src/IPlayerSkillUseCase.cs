/*
 * Read access to a player's unique and common skill parameters.
 */
using ChaseGame;

public interface IPlayerSkillUseCase
{
    SkillDataParam UniqueSkill { get; }
    SkillDataParam CommonSkill { get; }
}
