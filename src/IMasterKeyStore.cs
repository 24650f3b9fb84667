/*
 * Master key power kept per team. It offers queries (power, full state, server-side power), direct
 * changes (adding power, scaling the charge minimum and maximum by a rate), a full reset, and two
 * ServerDebug helpers. ClientSetMasterKeyPower writes one team's value. OnChangePower passes the
 * store itself; OnTeamIsFull passes the team that filled up.
 */
using System;

public interface IMasterKeyStore
{
    Action<IMasterKeyStore> OnChangePower { get; set; }
    Action<BattleTeamDefs.EntryTeam> OnTeamIsFull { get; set; }
    int MasterKeyPower(BattleTeamDefs.EntryTeam team);
    bool IsFull(BattleTeamDefs.EntryTeam team);
    void DirectChargePower(BattleTeamDefs.EntryTeam team, int power);
    void DirectAdjustChargeMin(BattleTeamDefs.EntryTeam team, float rate);
    void DirectAdjustChargeMax(BattleTeamDefs.EntryTeam team, float rate);
    void Reset();
    float ServerDebugChargeConvertRate(float add);
    void ServerDebugScore(int teamA, int teamB);
    int ServerGetMasterKeyPower(BattleTeamDefs.EntryTeam team);
    void ClientSetMasterKeyPower(BattleTeamDefs.EntryTeam team, int power);
}
