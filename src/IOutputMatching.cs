/// <summary>
/// マッチング情報のモジュール出力インターフェース
/// </summary>
public interface IOutputMatching
{
  /// <summary>
  /// Fills one numbered entry slot of a team with a player's info.
  /// </summary>
  void SetEntryPlayer(MatchingEntityDefines.MatchingTeams team, int number, MatchingEntityPlayerInfo playerInfo);
  void ChangeChatMode(MatchingChatMode.ChatMode mode);
  /// <summary>
  /// A chat arrives as a message number, not text, with the sender's team and entry number.
  /// </summary>
  void RecvChatMessage(MatchingEntityDefines.MatchingTeams team, int entryNumber, int messageNumber);
}
