/*
 * Plain data of a finished battle: per-player records, the winning team and draw flag, roles,
 * match details, action counts and log values. The store fills it in, and readers get read-only
 * views of the same lists and arrays.
 */
using System;
using System.Collections.Generic;
using ChaseGame;

// The battle's outcome handed to the result screen.
public class ResultInfo : IResultInfo
{
    public int ListIndexClientPlayer { get; set; }
    public List<ResultPlayerInfo> Players { get; } = new List<ResultPlayerInfo>();
    /// <summary>
    /// Same list as Players, exposed read-only through the interface type.
    /// </summary>
    public IReadOnlyList<IResultPlayerInfo> ResultPlayerInfoList => Players;
    public GameConstants.Team WinTeam { get; set; }
    public bool IsDraw { get; set; }
    public List<GameConstants.Role> Roles { get; } = new List<GameConstants.Role>();
    public IReadOnlyList<GameConstants.Role> TeamRoles => Roles;
    public GameConstants.Role aFirstRole { get; set; }
    public GameConstants.Role bFirstRole { get; set; }
    public string MatchingId { get; set; }
    public string StageId { get; set; }
    public int HumCount { get; set; }
    public int RoleChangeCount { get; set; }
    public float TimeRemain { get; set; }
    /// <summary>
    /// Slot 0 holds team A's master key power, slot 1 team B's, as the result store fills them.
    /// </summary>
    public int[] MasterKeyList { get; } = new int[2];
    public IReadOnlyList<int> MasterKeys => MasterKeyList;
    public int[] EscapeBlockCountList { get; } = new int[2];
    public IReadOnlyList<int> EscapeBlockCount => EscapeBlockCountList;
    public int KeyPowertGetCount { get; set; }
    public int MainSkillCount { get; set; }
    public int SubSkillCount { get; set; }
    public int DashCount { get; set; }
    public int ChatCount { get; set; }
    public int MainSkillToKill { get; set; }
    public int MainAbilityCount { get; set; }
    /// <summary>
    /// MinValue is the start value until some code sets a time.
    /// </summary>
    public DateTimeOffset ChangeSingleTimestamp { get; set; } = DateTimeOffset.MinValue;
    public IResultSakasamaTower SakasamaResult { get; set; }
    public LogValue Trafic { get; set; }
    public LogValue Latency { get; set; }
    public LogValue FrameTime { get; set; }

    public BattleSettlement GetBattleSettlement(GameConstants.Team team)
    {
        // Draw is checked first, because a tie still leaves WinTeam set to B.
        if (IsDraw) return BattleSettlement.DRAW;
        return team == WinTeam ? BattleSettlement.WIN : BattleSettlement.LOSE;
    }
}
