/*
 * Team and role state for all entries, with server calls that change it and client calls that
 * apply it. The server side changes roles per team, swaps them, and changes one entry's lobby role
 * or customization, each with a matching OnServer callback. It also sets the second attack team
 * and respawn counts. ClientApply has two overloads: one for the team-wide down remain and second
 * attack team, one per entry with team, role, down flag and killer.
 */
using System;
using ChaseGame;

public interface IBattleTeamStore
{
    int ClientPlayerEntryNumber { get; set; }
    IBattleTeamMember[] Members { get; }
    int DownRemain { get; }
    BattleTeamDefs.EntryTeam SecondAttackTeam { get; }
    Action<int, int, int> OnDown { get; set; }
    Action<int> OnResetDown { get; set; }
    Action<int, GameConstants.Role> OnClientApplyRole { get; set; }
    Action<int, GameConstants.Role> OnServerChangeLobbyRole { get; set; }
    Action<int> OnServerChangeCustomize { get; set; }
    Action<BattleTeamStore> OnServerChangeTeamRole { get; set; }
    IBattleTeamMember Member(int entryNumber);
    bool IsDownCountMax();
    bool IsFriend(int entryNumber);
    bool IsEnemy(int entryNumber);
    void SetTeam(int entryNumber, BattleTeamDefs.EntryTeam team);
    void RenewTeamFriends();
    void ServerChangeRole(GameConstants.Role teamARole, GameConstants.Role teamBRole);
    void ServerSwapRole();
    void ServerChangeLobbyRole(int entryNumber);
    void ServerChangeCustomize(int entryNumber);
    void ServerSetSecondAttackTeam(BattleTeamDefs.EntryTeam team);
    void ServerDirectChangeRespawnCount(BattleTeamDefs.EntryTeam team, int count);
    void ClientApply(int downRemain, BattleTeamDefs.EntryTeam secondAttackTeam);
    void ClientApply(int entryNumber, BattleTeamDefs.EntryTeam team, GameConstants.Role role, bool downed, int killerEntryNumber);
}
