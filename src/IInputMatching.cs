/// <summary>
/// Matching use case: switch the chat mode, send and receive chat by number, and set or enter
/// players by team and entry number.
/// </summary>
public interface IInputMatching
{
    void ChangeChatMode();
    void SendChatMessage(int chatNubmer);
    void RecvChatMessage(MatchingEntityDefines.MatchingTeams team, int entryNumber, int chatNubmer);
    void SetPlayer(MatchingEntityDefines.MatchingTeams team, int entryNumber, int networkPlayerId);
    void EntryPlayer(MatchingEntityDefines.MatchingTeams team, int number, MatchingEntityPlayerInfo playerInfo);
}
