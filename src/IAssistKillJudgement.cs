/// <summary>
/// Judgement exposing only a server fixed-update tick.
/// </summary>
public interface IAssistKillJudgement
{
    void OnServerFixiedUpdate();
}
