using System.Linq;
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
        // Kureha's slash downs with its blade and stuns with its confusing edge for the skill's effect time.
        var kureha = stores.SyncStageObjects?.KurehaIssenDataStore;
        if (kureha != null) kureha.OnTriggerEnteredPlayer += (slash, col, effect) =>
        {
            if (effect == SkillEffectType.AddDamege) skillHit(slash.ActEntryNumber, col);
            else stun(slash.ActEntryNumber, col, Effect2(stores, slash.ActEntryNumber, (int)CharacterConst.SkillID.KurehaIssen));
        };
        var miroku = stores.SyncStageObjects?.MirokuThunderboltDataStore;
        if (miroku != null)
        {
            foreach (var area in miroku.SkillAtttackEffectAreas) area.OnTriggerEnterPlayer += onAreaEntered;
            foreach (var area in miroku.SkillSpeedChangeAreaEffectAreas)
            {
                area.OnTriggerEnterPlayer += onAreaEntered;
                area.OnTriggerExitPlayer += (a, col) => slow(a, col, 1f);
            }
        }
        foreach (var area in stores.SyncStageObjects?.ThrowSakuraMochiDataStore?.SkillEffectAreas ?? new ISkillEffectArea[0])
            area.OnTriggerEnterPlayer += onAreaEntered;
        // Everyone inside a Miyomi circle when it closes is held for the skill's effect time.
        var miyomi = stores.SyncStageObjects?.MiyomiChokureiDataStore;
        if (miyomi != null) miyomi.OnSkillActivate += (col, actor, lv) =>
            stun(actor, col, MasterDataManager.GetInstance().SkillData.GetSkillData(GameConstants.SkillType.MiyomiChokurei)?.GetEffect2(lv) ?? 0f);
    }

    // An area's effect on the players of the other team it reaches: an attack downs them.
    private void onAreaEntered(ISkillEffectArea area, Collider collider)
    {
        switch (area.EffectType)
        {
            case GameConstants.AreaEffectType.Attack: skillHit(area.ActivatePlayerEntryNumber, collider); break;
            // A lightning strike or a sakura mochi stuns for its first effect value in seconds.
            case GameConstants.AreaEffectType.Lightning:
            case GameConstants.AreaEffectType.float1: stun(area.ActivatePlayerEntryNumber, collider, area.EffectValues.x); break;
            // Miroku's field slows by its first effect value while the player stays in it.
            case GameConstants.AreaEffectType.Mingdi: slow(area, collider, 1f + area.EffectValues.x); break;
        }
    }

    private void stun(int actEntryNumber, Collider collider, float time) => enemyOf(actEntryNumber, collider, t =>
    {
        if (!stores.BattleTeamStore.Member(t).IsDown) stores.RuleJudgements.Stun?.Stun(actEntryNumber, t, time);
    });

    private void slow(ISkillEffectArea area, Collider collider, float rate) => enemyOf(area.ActivatePlayerEntryNumber, collider, t =>
        (stores.RuleJudgements.SpeedrateNonMultiplayUpJudgement as SpeedrateNonMultiplayUpJudgement)?.SetValue(t, rate));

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
            // Kureha's omen starts from the skill store; the unit aims while the button is held and slashes on release.
            case (GameConstants.SkillType)CharacterConst.SkillID.KurehaIssen:
                unit.PlayerSkill006?.Start(entryNumber, Mathf.Max(1, level(entryNumber, skillId)));
                break;
            case GameConstants.SkillType.QIN_MIROKULIGHTNING:
                stage.MirokuThunderboltDataStore?.Activate(entryNumber, unit.Rigidbody.transform, null);
                break;
            // One circle chases each opponent still up (the debug toggle aims at the user's own team).
            case GameConstants.SkillType.MiyomiChokurei:
                var team = unit.TeamMember.Team;
                bool own = stores.SkillDataStore.SkillMiyomiChokurei.IsTargetOwnTeam;
                var targets = stores.BattleTeamStore.Members.Where(x => (x.Team == team) == own && !x.IsDown).Select(x => x.EntryNumber).ToList();
                stage.MiyomiChokureiDataStore?.Activate(entryNumber, Mathf.Max(1, level(entryNumber, skillId)), team, targets);
                break;
            // The skill the sakura mochi declares.
            case GameConstants.SkillType.TsubakiInvite:
                stage.ThrowSakuraMochiDataStore?.Activate(entryNumber, null);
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
