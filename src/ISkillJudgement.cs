public interface ISkillJudgement
{
}
