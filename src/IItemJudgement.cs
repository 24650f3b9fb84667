public interface IItemJudgement
{
}
