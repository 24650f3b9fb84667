using ChaseGame;
using UnityEngine;

// Skills on the server: a played skill starts its stage objects, which every peer replays from the broadcast;
// their hits on the other team go through the attack judgement.
public class ServerSkillJudgement : ISkillJudgement
{
    private readonly IGameMainDataStores stores;

    public ServerSkillJudgement(IGameMainDataStores iGMDS)
    {
        stores = iGMDS;
        stores.SkillDataStore.OnPlaySkill += onPlaySkill;
        var pineBomb = stores.SyncStageObjects?.PineBombDataStore;
        if (pineBomb != null) pineBomb.OnTriggerEnteredBlastPlayer += (blast, col) => skillHit(blast.ActEntryNumber, col);
    }

    public void Use(int entryNumber, IChaseBattleInput input) => stores.SkillDataStore.OnServerInputUpdate(entryNumber, input);

    private int level(int entryNumber, int skillId) =>
        stores.SkillDataStore.UniqueSkillParam(entryNumber)?.skillID == skillId
            ? stores.SkillDataStore.UniqueSkillLevel(entryNumber) : stores.SkillDataStore.CommonSkillLevel(entryNumber);

    private void onPlaySkill(int entryNumber, int skillId)
    {
        var unit = stores.BattlePlayerUnitRoot?.BattlePlayerUnit(entryNumber);
        var stage = stores.SyncStageObjects;
        if (unit?.Rigidbody == null || stage == null) return;
        switch ((GameConstants.SkillType)skillId)
        {
            case GameConstants.SkillType.PineBomb:
                stage.PineBombDataStore?.ActivateBombs(Mathf.Max(1, level(entryNumber, skillId)), entryNumber, unit.Rigidbody);
                break;
        }
    }

    private void skillHit(int actEntryNumber, Collider collider)
    {
        var target = collider != null ? collider.GetComponentInParent<BattlePlayerUnit>() : null;
        var actor = stores.BattlePlayerUnitRoot?.BattlePlayerUnit(actEntryNumber);
        if (target != null && actor != null) (stores.RuleJudgements.Attack as ServerAttackJudgement)?.ServerSkillHit(actor, target);
    }
}
