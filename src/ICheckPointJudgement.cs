/*
 * Check and CheckFull report success through okCallback instead of a return value.
 */
using System;
using ChaseGame;

public interface ICheckPointJudgement
{
    void Check(int checkPointId, int entryNumber, GameConstants.Role role, BattleTeamDefs.EntryTeam team, Action okCallback);
    void CheckFull(Action okCallback);
}
