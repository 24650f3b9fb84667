/*
 * One entry's team, its current and next role, and its down state with the killer's entry.
 * ResetDown and the IsPlayer setter are the only mutators.
 */
using ChaseGame;

public interface IBattleTeamMember
{
    int EntryNumber { get; }
    BattleTeamDefs.EntryTeam Team { get; }
    GameConstants.Role Role { get; }
    GameConstants.Role NextRole { get; }
    bool IsDown { get; }
    int KillerEntryNumber { get; }
    bool IsPlayer { get; set; }
    bool IsClientFriend { get; }
    bool IsClientEnemy { get; }
    void ResetDown();
}
