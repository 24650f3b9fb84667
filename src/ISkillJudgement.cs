/// <summary>
/// Skill rule: applies one entry's input to skill use.
/// </summary>
public interface ISkillJudgement
{
    void Use(int entryNumber, IChaseBattleInput input);
}
