/*
 * Per-entry skill state: a unique and a common skill, each with parameters and a level, set
 * together by SetSkill. On the server side it handles input and fixed updates and collects active
 * skills and sync parameters; the client-side methods apply those same two types. Callbacks report
 * skill changes, role enablement, gauge sufficiency, gauge values and skill plays, all keyed by
 * entry number.
 */
using System;
using ChaseGame;

public interface ISkillDataStore
{
    /// <summary>
    /// Direct access to four concrete per-skill stores, beside the interface-typed ones in
    /// ISyncStageObjects.
    /// </summary>
    SkillDataStoreEnki SkillEnki { get; }
    SkillDataStoreTsubakiInvide SkillTsubakiInvide { get; }
    SkillDataStorePineBomb SkillPineBomb { get; }
    SkillDataStoreMiyomiChokurei SkillMiyomiChokurei { get; }
    Action<int, GameConstants.Skill> OnChangeSkill { get; set; }
    /// <summary>
    /// OnChangeEnableRole and OnChangeEnough each pass two flags after the entry number.
    /// </summary>
    Action<int, bool, bool> OnChangeEnableRole { get; set; }
    Action<int, bool, bool> OnChangeEnough { get; set; }
    Action<int, float, float, bool> OnChangeGauge { get; set; }
    Action<int, int> OnPlaySkill { get; set; }
    /// <summary>
    /// Passes the entry number, an int, the new SkillDataParam, another int and a flag.
    /// </summary>
    Action<int, int, SkillDataParam, int, bool> OnChange { get; set; }
    SkillDataParam UniqueSkillParam(int entryNumber);
    SkillDataParam CommonSkillParam(int entryNumber);
    float GetRecoveryRate(int entryNumber);
    int UniqueSkillLevel(int entryNumber);
    int CommonSkillLevel(int entryNumber);
    void SetSkill(int entryNumber, int uniqueSkillId, int uniqueSkillLevel, int commonSkillId, int commonSkillLevel);
    void ResetCurrentSkill(int entryNumber);
    /// <summary>
    /// NotAllowed, the Sakasama rate setter and the two ServerDebug helpers change how skills
    /// behave without changing which skills are set.
    /// </summary>
    void NotAllowed(int entryNumber, bool notAllowed);
    void SakasamaRuleChangeRecoveryRate(int entryNumber, float rate);
    void ServerDebugSkillGaugeSpeedUp();
    void ServerDebugSkillGaugeFullCharge();
    void OnServerInputUpdate(int entryNumber, IChaseBattleInput input);
    void OnServerFixedUpdate();
    void ServerActiveSkills(int entryNumber, SkillSyncActives actives);
    void ServerCollectSkillSyncParameters(int entryNumber, SkillSyncParameters parameters);
    void ClientApplyActiveSkills(int entryNumber, SkillSyncActives actives);
    void ClinetApplySkillSyncParameters(int entryNumber, SkillSyncParameters parameters);
}
