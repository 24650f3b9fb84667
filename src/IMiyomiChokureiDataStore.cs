/*
 * Miyomi chokurei skill store: activated with a caster, level, sender team and list of target
 * entries. It also handles Down and RoleChange, and raises an event with a Collider and two ints.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ChaseGame;

public interface IMiyomiChokureiDataStore
{
    void Init(IGameMainDataStores iGMDS);
    void Activate(int entryNumber, int level, BattleTeamDefs.EntryTeam senderTeam, List<int> targetList);
    void Down(int entryNumber);
    void RoleChange();
    event Action<Collider, int, int> OnSkillActivate;
}
