/*
 * Per-entry abilities: one unique and two common, each set with an id and a level, and read back
 * by set position. NotAllowed flags an entry, and a server tick drives updates. The snapshot pair
 * takes the same three caller-supplied containers, so one set of structures serves both
 * directions.
 */
using System.Collections.Generic;
using ChaseGame;

public interface IAbilityDataStore
{
    void SetAbility(int entryNumber, int uniqueAbilityId, int commonAbility1Id, int commonAbility2Id, int uniqueAbilityLevel, int commonAbility1Level, int commonAbility2Level);
    void NotAllowed(int entryNumber, bool notAllowed);
    int GetAbilityLevel(int entryNumber, GameConstants.AbilitySetPosition position);
    void OnServerFixedUpdate();
    void ServerCollectWorldSnapshot(Dictionary<(int entryNum, int abilityNum), bool[]> abilityEffectives, float[] uniqueAbilityPointRates, bool[][] relativeAbilityEffectives);
    void ClientApplyWorldSnapShot(Dictionary<(int entryNum, int abilityNum), bool[]> abilityEffectives, float[] uniqueAbilityPointRates, bool[][] relativeAbilityEffectives);
}
