/*
 * Read-only end-of-match result. It holds the player list and the local player's index in it, the
 * winning team or a draw, team roles and first roles, match and stage ids, match-wide counters,
 * time left, per-team master keys and escape block counts, and a Sakasama tower result. The three
 * network log values are the only settable members. GetBattleSettlement returns the settlement for
 * a given team.
 */
using System;
using System.Collections.Generic;
using ChaseGame;

public interface IResultInfo
{
    /// <summary>
    /// Index into ResultPlayerInfoList for this client's own player.
    /// </summary>
    int ListIndexClientPlayer { get; }
    IReadOnlyList<IResultPlayerInfo> ResultPlayerInfoList { get; }
    GameConstants.Team WinTeam { get; }
    bool IsDraw { get; }
    IReadOnlyList<GameConstants.Role> TeamRoles { get; }
    GameConstants.Role aFirstRole { get; }
    GameConstants.Role bFirstRole { get; }
    string MatchingId { get; }
    string StageId { get; }
    int HumCount { get; }
    int RoleChangeCount { get; }
    float TimeRemain { get; }
    IReadOnlyList<int> MasterKeys { get; }
    IReadOnlyList<int> EscapeBlockCount { get; }
    int KeyPowertGetCount { get; }
    int MainSkillCount { get; }
    int SubSkillCount { get; }
    int DashCount { get; }
    int ChatCount { get; }
    int MainSkillToKill { get; }
    int MainAbilityCount { get; }
    DateTimeOffset ChangeSingleTimestamp { get; }
    IResultSakasamaTower SakasamaResult { get; }
    LogValue Trafic { get; set; }
    LogValue Latency { get; set; }
    LogValue FrameTime { get; set; }
    BattleSettlement GetBattleSettlement(GameConstants.Team team);
}
