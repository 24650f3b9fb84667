/*
 * Holds one player data slot per seat and the fixed match. The constructor creates every slot, and
 * each slot starts with empty custom data until SetPlayerData replaces it. MatchMakeFix records
 * the match id, stage, human count and both first roles, then raises OnMatchMakeFix.
 */
using System;
using ChaseGame;

// The six lobby entries' player data and the match once it is made.
public class MatchingStore : IMatchingStore
{
    /// <summary>
    /// Private, so callers reach a slot only through the IMatchingPlayerDataStore interface.
    /// </summary>
    private class PlayerDataStore : IMatchingPlayerDataStore
    {
        // An entry nobody has taken yet holds empty data (character 0).
        public IMatchingPlayerDataStore.IMatchingPlayerData PlayerData { get; private set; } = new MatchingMlapiEntityDefines.NetCommandPlayerCustomData();
        public void SetPlayerData(IMatchingPlayerDataStore.IMatchingPlayerData playerData) => PlayerData = playerData;
    }

    public IMatchingPlayerDataStore[] Players { get; }
    public Action<int> OnEntryPlayer { get; set; }
    public Action<int, string, int, GameConstants.Role, GameConstants.Role> OnMatchMakeFix { get; set; }
    public int MatchId { get; private set; }
    public string StageId { get; private set; }
    public int HumanCount { get; private set; }
    public GameConstants.Role FirstRoleA { get; private set; }
    public GameConstants.Role FirstRoleB { get; private set; }

    public MatchingStore()
    {
        // Sized by MaxPlayerNum, and every slot is filled at once, so Players never holds null.
        Players = new IMatchingPlayerDataStore[GameConstants.MaxPlayerNum];
        for (int i = 0; i < Players.Length; i++) Players[i] = new PlayerDataStore();
    }

    public void MatchMakeFix(int matchId, string stageId, int humanCount, GameConstants.Role aRole, GameConstants.Role bRole)
    {
        MatchId = matchId;
        StageId = stageId;
        HumanCount = humanCount;
        FirstRoleA = aRole;
        FirstRoleB = bRole;
        // The properties are set before the callback, so handlers that read the store see the
        // fixed values.
        OnMatchMakeFix?.Invoke(matchId, stageId, humanCount, aRole, bRole);
    }
}
