/*
 * Keeps one member record per entry, plus the shared count of downs left and which team attacks
 * second. Server methods change roles, downs and respawn counts, then raise callbacks so other
 * code can follow. The ClientApply methods copy snapshot values in and raise the same role and
 * down callbacks only when a value actually changes. Friend and enemy flags are worked out on
 * every read from the client entry's team.
 */
using System;
using ChaseGame;

// Teams, roles and downs of the six entries. The server changes them; clients apply the snapshot.
public class BattleTeamStore : IBattleTeamStore
{
    /// <summary>
    /// The starting value of each team's respawn count and of DownRemain.
    /// </summary>
    public const int DownCountMax = 3;

    private class Member_ : IBattleTeamMember
    {
        public BattleTeamStore Owner;
        public int EntryNumber { get; set; }
        public BattleTeamDefs.EntryTeam Team { get; set; }
        public GameConstants.Role Role { get; set; }
        public GameConstants.Role NextRole { get; set; }
        public bool IsDown { get; set; }
        public int KillerEntryNumber { get; set; } = -1;
        public bool IsPlayer { get; set; }
        /// <summary>
        /// With no client entry, both flags are false. For example, if the client is entry 1 (team
        /// B), entry 3 is a friend and entry 2 an enemy.
        /// </summary>
        public bool IsClientFriend => Owner.ClientPlayerEntryNumber >= 0 && Owner.members[Owner.ClientPlayerEntryNumber].Team == Team;
        public bool IsClientEnemy => Owner.ClientPlayerEntryNumber >= 0 && !IsClientFriend;

        public void ResetDown()
        {
            // Only a downed member resets, so OnResetDown fires once per recovery.
            if (!IsDown) return;
            IsDown = false;
            KillerEntryNumber = -1;
            Owner.OnResetDown?.Invoke(EntryNumber);
        }
    }

    private readonly Member_[] members;

    public BattleTeamStore(int entryCount = GameConstants.MaxPlayerNum)
    {
        members = new Member_[entryCount];
        for (int i = 0; i < entryCount; i++)
        {
            // i % 2 alternates the teams: entries 0, 2 and 4 start in A, and 1, 3 and 5 in B.
            members[i] = new Member_ { Owner = this, EntryNumber = i, Team = (BattleTeamDefs.EntryTeam)(i % 2) };
        }
    }

    public int ClientPlayerEntryNumber { get; set; } = -1;
    public IBattleTeamMember[] Members => members;
    public int DownRemain { get; private set; } = DownCountMax;
    // Each team's downs while it runs (sakasama rules may change them); DownRemain starts from the runners' count.
    private readonly int[] respawnCounts = { DownCountMax, DownCountMax };
    /// <summary>
    /// Reads the count of the first runner's team. With no runner at all, it uses team A's count.
    /// </summary>
    private int runnersRespawnCount => respawnCounts[(int)(System.Array.Find(members, m => m.Role == GameConstants.Role.Hito)?.Team ?? BattleTeamDefs.EntryTeam.TeamA)];
    public BattleTeamDefs.EntryTeam SecondAttackTeam { get; private set; } = BattleTeamDefs.EntryTeam.TeamB;

    public Action<int, int, int> OnDown { get; set; }
    public Action<int> OnResetDown { get; set; }
    public Action<int, GameConstants.Role> OnClientApplyRole { get; set; }
    public Action<int, GameConstants.Role> OnServerChangeLobbyRole { get; set; }
    public Action<int> OnServerChangeCustomize { get; set; }
    public Action<BattleTeamStore> OnServerChangeTeamRole { get; set; }

    // A server with no player of its own (client entry -1) reads the first member, as the role change does.
    public IBattleTeamMember Member(int entryNumber) => members[Math.Max(entryNumber, 0)];
    /// <summary>
    /// Compares against the fixed DownCountMax, not the team's current respawn count.
    /// </summary>
    public bool IsDownCountMax() => DownRemain >= DownCountMax;
    /// <summary>
    /// Both lookups throw on an entry outside the member array.
    /// </summary>
    public bool IsFriend(int entryNumber) => members[entryNumber].IsClientFriend;
    public bool IsEnemy(int entryNumber) => members[entryNumber].IsClientEnemy;

    public void SetTeam(int entryNumber, BattleTeamDefs.EntryTeam team) => members[entryNumber].Team = team;

    // Friend flags are computed from the client's team on every read, so nothing is cached here.
    public void RenewTeamFriends() { }

    public void ServerChangeRole(GameConstants.Role teamARole, GameConstants.Role teamBRole)
    {
        foreach (var m in members)
        {
            m.Role = m.Team == BattleTeamDefs.EntryTeam.TeamA ? teamARole : teamBRole;
            // NextRole is always the opposite of Role, so ServerSwapRole flips every member.
            m.NextRole = m.Role == GameConstants.Role.Oni ? GameConstants.Role.Hito : GameConstants.Role.Oni;
        }
        // The count is refilled after the roles are set, so it follows the team that now runs.
        DownRemain = runnersRespawnCount;
        OnServerChangeTeamRole?.Invoke(this);
    }

    // Both teams trade roles; downs are cleared and the down count is refilled for the new round.
    public void ServerSwapRole()
    {
        foreach (var m in members)
        {
            m.Role = m.NextRole;
            m.NextRole = m.Role == GameConstants.Role.Oni ? GameConstants.Role.Hito : GameConstants.Role.Oni;
            // ResetDown clears only members that were down, firing OnResetDown for each.
            m.ResetDown();
        }
        DownRemain = runnersRespawnCount;
        OnServerChangeTeamRole?.Invoke(this);
    }

    public void ServerChangeLobbyRole(int entryNumber)
    {
        var m = members[entryNumber];
        m.Role = m.Role == GameConstants.Role.Oni ? GameConstants.Role.Hito : GameConstants.Role.Oni;
        OnServerChangeLobbyRole?.Invoke(entryNumber, m.Role);
    }

    public void ServerChangeCustomize(int entryNumber) => OnServerChangeCustomize?.Invoke(entryNumber);
    public void ServerSetSecondAttackTeam(BattleTeamDefs.EntryTeam team) => SecondAttackTeam = team;
    public void ServerDirectChangeRespawnCount(BattleTeamDefs.EntryTeam team, int count)
    {
        // Refills DownRemain at once, but only the running team's count affects it.
        respawnCounts[(int)team] = count;
        DownRemain = runnersRespawnCount;
    }

    // A runner taken down uses up one of the team's downs.
    public void ServerDown(int killerEntryNumber, int targetEntryNumber)
    {
        var m = members[targetEntryNumber];
        // A member already down is ignored, so a repeated down uses no extra count and raises no
        // callback.
        if (m.IsDown) return;
        m.IsDown = true;
        m.KillerEntryNumber = killerEntryNumber;
        // Only runners spend the count, and it stops at zero. For example, with 3 left, three
        // runner downs bring it to 0, and a fourth leaves it at 0.
        if (m.Role == GameConstants.Role.Hito && DownRemain > 0) DownRemain--;
        OnDown?.Invoke(killerEntryNumber, targetEntryNumber, DownRemain);
    }

    public void ClientApply(int downRemain, BattleTeamDefs.EntryTeam secondAttackTeam)
    {
        // Overwrites the count directly, with no callback.
        DownRemain = downRemain;
        SecondAttackTeam = secondAttackTeam;
    }

    public void ClientApply(int entryNumber, BattleTeamDefs.EntryTeam team, GameConstants.Role role, bool downed, int killerEntryNumber)
    {
        var m = members[entryNumber];
        m.Team = team;
        // The role callback fires only on a change, so reapplying the same snapshot stays quiet.
        if (m.Role != role)
        {
            m.Role = role;
            m.NextRole = role == GameConstants.Role.Oni ? GameConstants.Role.Hito : GameConstants.Role.Oni;
            OnClientApplyRole?.Invoke(entryNumber, role);
        }
        if (downed && !m.IsDown)
        {
            m.IsDown = true;
            m.KillerEntryNumber = killerEntryNumber;
            // Reports the DownRemain already held, which is the snapshot's count only if the count
            // overload ran first.
            OnDown?.Invoke(killerEntryNumber, entryNumber, DownRemain);
        }
        else if (!downed && m.IsDown)
        {
            m.ResetDown();
        }
    }
}
