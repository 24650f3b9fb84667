/// <summary>
/// Judgement exposing only DebugEnter.
/// </summary>
public interface IEscapeJudgement
{
    void DebugEnter();
}
