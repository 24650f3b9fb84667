using ChaseGame;
using UnityEngine;

// Skills on the server: a played skill starts its stage objects, which every peer replays from the broadcast;
// their hits on the other team go through the attack judgement.
public partial class ServerSkillJudgement : ISkillJudgement
{
    private readonly IGameMainDataStores stores;

    public ServerSkillJudgement(IGameMainDataStores iGMDS)
    {
        stores = iGMDS;
        stores.SkillDataStore.OnPlaySkill += onPlaySkill;
        subscribeAreaSkills();
        var pineBomb = stores.SyncStageObjects?.PineBombDataStore;
        if (pineBomb != null) pineBomb.OnTriggerEnteredBlastPlayer += (blast, col) => skillHit(blast.ActEntryNumber, col);
        foreach (var area in stores.SyncStageObjects?.TsubakiInvideDataStore?.SkillEffectAreas ?? new ISkillEffectArea[0])
            area.OnTriggerEnterPlayer += onAreaEntered;
        var landMine = stores.SyncStageObjects?.WaterMelonLandMineDataStore;
        if (landMine != null)
        {
            // A mine broken by a touch or damage blows up.
            landMine.OnAttacked += mine => landMine.ActivateBlast(mine.Id);
            foreach (var area in landMine.SkillEffectAreas ?? new ISkillEffectArea[0]) area.OnTriggerEnterPlayer += onAreaEntered;
        }
    }

    // An attack area downs the players of the other team it reaches.
    private void onAreaEntered(ISkillEffectArea area, Collider collider)
    {
        if (area.EffectType == GameConstants.AreaEffectType.Attack) skillHit(area.ActivatePlayerEntryNumber, collider);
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
            case GameConstants.SkillType.Kageko:
                (stage.KagikoAoEDataStore as KagikoAoEDataStore)?.ActivateEffect(Mathf.Max(1, level(entryNumber, skillId)), entryNumber, unit.Rigidbody);
                break;
            case (GameConstants.SkillType)CharacterConst.SkillID.AilesMaudites:
            case (GameConstants.SkillType)CharacterConst.SkillID.BotanEquipGhost:
            case (GameConstants.SkillType)CharacterConst.SkillID.ChiamoHeavenWings:
            case (GameConstants.SkillType)CharacterConst.SkillID.JoukaSlash:
                playAreaSkill(entryNumber, skillId, unit, stage);
                break;
            case GameConstants.SkillType.PineBomb:
                stage.PineBombDataStore?.ActivateBombs(Mathf.Max(1, level(entryNumber, skillId)), entryNumber, unit.Rigidbody);
                break;
            // The skill each area declares: Tsubaki's invide areas are Mei_Skill_2.
            case GameConstants.SkillType.Mei_Skill_2:
                stage.TsubakiInvideDataStore?.Activate(entryNumber, null);
                break;
            case GameConstants.SkillType.Lemon_Skill_3:
                stage.WaterMelonLandMineDataStore?.Activate(Mathf.Max(1, level(entryNumber, skillId)), entryNumber, unit.Rigidbody);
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
