/*
 * Holds settable callbacks for player entry, chat mode, chat message, coin toss and model change
 * events, without invoking any of them itself.
 */
using System;
using ChaseGame;

public class MatchingPresenterEventSO
{
    public Action<MatchingEntityDefines.MatchingTeams, int, MatchingEntityPlayerInfo> EntryPlayer { get; set; }

    public Action<MatchingChatMode.ChatMode> ChangeChatMode { get; set; }

    public Action<MatchingEntityDefines.MatchingTeams, int, int> ChatMessage { get; set; }

    public Action<GameConstants.Role> Cointoss { get; set; }

    public Action<GameConstants.Role> ModelChange { get; set; }
}
