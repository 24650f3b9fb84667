/// <summary>
/// Matching operations: accept a use case, send a chat message, and set up a player by team and
/// entry.
/// </summary>
public interface IDataAccessMatching
{
    void UseCase(IInputMatching useCase);
    void SendChatMessage(int chatNumber);
    void SetupPlayer(MatchingEntityDefines.MatchingTeams team, int entryNumber, int networkPlayerId);
}
