/*
 * Matching store: one IMatchingPlayerDataStore per player, an entry-number callback, and
 * MatchMakeFix, whose five arguments match OnMatchMakeFix's parameters.
 */
using System;
using ChaseGame;

public interface IMatchingStore
{
    IMatchingPlayerDataStore[] Players { get; }
    Action<int> OnEntryPlayer { get; set; }
    Action<int, string, int, GameConstants.Role, GameConstants.Role> OnMatchMakeFix { get; set; }
    void MatchMakeFix(int matchId, string stageId, int humanCount, GameConstants.Role aRole, GameConstants.Role bRole);
}
