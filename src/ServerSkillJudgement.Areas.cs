using System.Collections;
using ChaseGame;
using UnityEngine;

// The skills whose areas follow or surround their user: Kagiko's fan, Jouka's slash, Ailes Maudites' areas,
// Botan's ghost and Chiamo's wings. The areas report the players they reach; the effect goes through the stores.
// Ailes Maudites', Botan's and Chiamo's stores start their areas themselves on every peer from the skill played.
public partial class ServerSkillJudgement
{
    // How long the areas that follow their user stay out.
    public const float FollowAreaTime = 5f;
    private const float JoukaHitTime = 0.5f;

    // The skill's effect value at the level the player has it (SkillData.effectLevel2).
    public static float Effect2(IGameMainDataStores stores, int entryNumber, int skillId)
    {
        var skills = stores.SkillDataStore;
        bool unique = skills.UniqueSkillParam(entryNumber)?.skillID == skillId;
        var param = unique ? skills.UniqueSkillParam(entryNumber) : skills.CommonSkillParam(entryNumber);
        return param?.GetEffect2(unique ? skills.UniqueSkillLevel(entryNumber) : skills.CommonSkillLevel(entryNumber)) ?? 0f;
    }

    private void subscribeAreaSkills()
    {
        var stage = stores.SyncStageObjects;
        if (stage == null) return;
        foreach (var area in stage.KagikoAoEDataStore?.SkillEffectAreas ?? new ISkillEffectArea[0]) area.OnTriggerEnterPlayer += onAreaEntered;
        foreach (var area in (stage.JoukaSlashDataStore as JoukaSlashDataStore)?.SkillEffectAreas ?? new ISkillEffectArea[0]) area.OnTriggerEnterPlayer += onAreaEntered;
        foreach (var area in (stage.AilesMauditasDataStore as AilesMauditesDataStore)?.SkillEffectAreas ?? new ISkillEffectArea[0]) area.OnTriggerEnterPlayer += onAreaEntered;
        foreach (var area in (stage.ChiamoHeavenWingsDataStore as ChiamoHeavenWingsDataStore)?.ChiamoHeavenWingsEffects ?? new ISkillEffectArea[0])
        {
            // Chiamo's wings drain the dash gauge of the other team's players reaching them.
            area.OnTriggerEnterPlayer += (a, col) => enemyOf(a.ActivatePlayerEntryNumber, col, t => stores.RuleJudgements.DashGauge.ActivateAreaEffect(t, a));
            area.OnTriggerExitPlayer += (a, col) => enemyOf(a.ActivatePlayerEntryNumber, col, t => stores.RuleJudgements.DashGauge.DeactivateAreaEffect(t, a));
        }
        // Botan's ghost stuns the other team's players touching it, for the skill's effect time.
        if (stage.BotanEquipGhostDataStore != null)
            stage.BotanEquipGhostDataStore.OnTriggerEnteredPlayer += (ghost, col) => enemyOf(ghost.ActivatePlayerEntryNumber, col, t =>
                stores.RuleJudgements.Stun.Stun(ghost.ActivatePlayerEntryNumber, t,
                    Effect2(stores, ghost.ActivatePlayerEntryNumber, (int)CharacterConst.SkillID.BotanEquipGhost)));
    }

    private void enemyOf(int actEntryNumber, Collider collider, System.Action<int> effect)
    {
        var target = collider != null ? collider.GetComponentInParent<BattlePlayerUnit>() : null;
        if (target == null || actEntryNumber < 0 || stores.BattleTeamStore.Member(actEntryNumber).Team == target.TeamMember.Team) return;
        effect(target.EntryNumber);
    }

    private void playAreaSkill(int entryNumber, int skillId, IBattlePlayerUnit unit, ISyncStageObjects stage)
    {
        switch ((CharacterConst.SkillID)skillId)
        {
            case CharacterConst.SkillID.JoukaSlash:
                run(stage.JoukaSlashDataStore, joukaSlash(stage.JoukaSlashDataStore, entryNumber, unit));
                break;
        }
    }

    private static void run(object store, IEnumerator routine) => (store as MonoBehaviour)?.StartCoroutine(routine);

    internal static IEnumerator deactivateAfter(float time, System.Action deactivate)
    {
        yield return new WaitForSeconds(time);
        deactivate();
    }

    // Jouka's slash charges while its user holds the special button (at most 2 s), then cuts a fan ahead as wide as the charge.
    private static IEnumerator joukaSlash(IJoukaSlashDataStore store, int entryNumber, IBattlePlayerUnit unit)
    {
        var body = unit.Rigidbody.transform;
        store.Prepare(entryNumber, body, body);
        for (float t = 0f; t < 2f && (unit.SyncUseCase?.ChaseBattleInput?.IsSpecialButtonOn() ?? false); t += Time.deltaTime) yield return null;
        if (store.Activate(entryNumber, entryNumber, unit.Rigidbody) < 0) yield break;
        yield return new WaitForSeconds(JoukaHitTime);
        store.Deactivate(entryNumber);
    }
}
