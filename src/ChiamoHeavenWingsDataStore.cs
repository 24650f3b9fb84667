/*
 * Keeps a pool of three wing effect areas parented under this object and starts one on the caster
 * each time the skill plays. Init creates the areas, switches each off, hands them the shared data
 * stores and subscribes to the skill data store's play event. When the played skill is
 * ChiamoHeavenWings, Activate moves to the next slot, gets a duration from
 * ServerSkillJudgement.Effect2 and starts that area. Deactivate stops the area owned by a given
 * entry number. Init must run before Activate, because the array only exists after Init.
 */
using System.Linq;
using UnityEngine;

public class ChiamoHeavenWingsDataStore : MonoBehaviour, IChiamoHeavenWingsDataStore
{
    /// <summary>
    /// The area array is returned through array covariance, so callers get the pool array itself;
    /// it is null until Init.
    /// </summary>
    public ISkillEffectArea[] ChiamoHeavenWingsEffects
    {
        get
        {
            ISkillEffectArea[] eff = chiamoHeavenWingsEffects;
            return eff;
        }
    }

    [SerializeField]
    ChiamoHeavenWingsEffectArea chiamoHeavenWingsEffectPrefab;
    ChiamoHeavenWingsEffectArea[] chiamoHeavenWingsEffects;
    IGameMainDataStores gameMainDataStores;
    ISkillDataStore skillDataStore;
    int currentIndex;

    public void Init(IGameMainDataStores iGMDS)
    {
        gameMainDataStores = iGMDS;
        // With three slots, up to three casts can show at once, and a fourth reuses the oldest
        // slot.
        int count = 3;
        chiamoHeavenWingsEffects = new ChiamoHeavenWingsEffectArea[count];

        for (int i = 0; i < chiamoHeavenWingsEffects.Length; i++)
        {
            ChiamoHeavenWingsEffectArea obj = Instantiate(chiamoHeavenWingsEffectPrefab, transform);
            chiamoHeavenWingsEffects[i] = obj;
            // This runs before the area's own Init, and the area's Deactivate checks its collider
            // list for null, so the order is tolerated.
            deactivateEffect(i);
            chiamoHeavenWingsEffects[i].Init(gameMainDataStores);
        }
        // Every peer hears the skill played (a client from the skill sync) and lands the wings on the caster; the
        // gauge they drain is judged on the server.
        skillDataStore = iGMDS.SkillDataStore;
        skillDataStore.OnPlaySkill += onPlaySkill;
    }

    void OnDisable()
    {
        // The null check covers a disable that happens before Init has run.
        if (skillDataStore != null) skillDataStore.OnPlaySkill -= onPlaySkill;
    }

    void onPlaySkill(int actEntryNumber, int skillId)
    {
        // No player skill is passed, and Activate does not read that argument.
        if (skillId == (int)CharacterConst.SkillID.ChiamoHeavenWings) Activate(actEntryNumber, null);
    }

    public void Dispose()
    {
        gameMainDataStores = null;
        chiamoHeavenWingsEffectPrefab = null;
        chiamoHeavenWingsEffects = null;
    }

    public void Activate(int actEntryNumber, IPlayerSkill playerSkill)
    {
        Debug.Log(string.Format("{0} activate {1}", GetType(), actEntryNumber));

        // currentIndex starts at 0, so the first cast uses slot 1, then 2, then 0.
        currentIndex = (currentIndex + 1) % chiamoHeavenWingsEffects.Length;

        float duration = ServerSkillJudgement.Effect2(gameMainDataStores, actEntryNumber, (int)CharacterConst.SkillID.ChiamoHeavenWings);
        chiamoHeavenWingsEffects[currentIndex].Activate(actEntryNumber, duration);
    }

    public void Deactivate(int actEntryNumber)
    {
        Debug.Log(string.Format("{0} deactivate {1}", GetType(), actEntryNumber));

        // Only the first area whose owner matches is stopped; when none matches, the
        // null-conditional call below does nothing.
        var skillEffectArea = chiamoHeavenWingsEffects.FirstOrDefault(x => x.ActivatePlayerEntryNumber == actEntryNumber);
        skillEffectArea?.Deactivate();
    }

    void deactivateEffect(int index)
    {
        chiamoHeavenWingsEffects[index].Deactivate();
    }
}
