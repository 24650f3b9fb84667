/// <summary>
/// Per-team time left and counts. The server reads both counts through out parameters, and clients
/// apply both.
/// </summary>
public interface IChainScoreStore
{
    float GetTimeLeft(BattleTeamDefs.EntryTeam team);
    void OnServerFixedUpdate();
    void ServerGetCount(out int countTeamA, out int countTeamB);
    void ClientApply(int countTeamA, int countTeamB);
}
