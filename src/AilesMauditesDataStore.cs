using ChaseGame;
using System.Linq;
using UnityEngine;

/// <summary>
/// Keeps a fixed pool of hit areas reused in turn for each activation.
/// </summary>
public class AilesMauditesDataStore : MonoBehaviour, IAilesMauditasDataStore
{
    private IGameMainDataStores gameMainDataStores;
    private ISkillDataStore skillDataStore;

    [SerializeField]
    private AilesMauditesHitCollider ailesMauditasPrefabs;
    private AilesMauditesHitCollider[] ailesMauditesHitColliders;

    private int currentIndex = 0;

    public ISkillEffectArea[] SkillEffectAreas => ailesMauditesHitColliders;

    /// <summary>
    /// 天馬の守護を初期化する
    /// </summary>
    /// <param name="iGMDS"></param>
    public void Init(IGameMainDataStores iGMDS)
    {
        this.gameMainDataStores = iGMDS;
        // A pool of three: a fourth Activate reuses the oldest slot even if it is still active.
        int effectNum = 3;
        ailesMauditesHitColliders = new AilesMauditesHitCollider[effectNum];
        for (int i = 0; i < effectNum; i++)
        {
            var effect = Instantiate(ailesMauditasPrefabs, this.transform);
            ailesMauditesHitColliders[i] = effect;
            // Each slot starts deactivated, so its owner is the none value before Init assigns its
            // id.
            this.deactivateCollider(i);
            ailesMauditesHitColliders[i].Init(gameMainDataStores, i);
        }
        // Every peer hears the skill played (a client from the skill sync) and shows the areas on the caster; what
        // they reach is judged on the server.
        skillDataStore = iGMDS.SkillDataStore;
        skillDataStore.OnPlaySkill += onPlaySkill;
    }

    private void OnDisable()
    {
        if (skillDataStore != null) skillDataStore.OnPlaySkill -= onPlaySkill;
    }

    // The area grows by the skill's effect value and stays out for the follow time.
    private void onPlaySkill(int actEntryNumber, int skillId)
    {
        if (skillId != (int)CharacterConst.SkillID.AilesMaudites || gameMainDataStores.BattlePlayerUnitRoot?.BattlePlayerUnit(actEntryNumber)?.Rigidbody == null) return;
        Activate(actEntryNumber, ServerSkillJudgement.Effect2(gameMainDataStores, actEntryNumber, skillId), (GameConstants.SkillType)skillId);
        StartCoroutine(ServerSkillJudgement.deactivateAfter(ServerSkillJudgement.FollowAreaTime, () => Deactivate(actEntryNumber)));
    }

    /// <summary>
    /// 天馬の守護の当たり判定を生成する
    /// </summary>
    /// <param name="actEntryNumber"></param>
    /// <param name="size">当たり判定のサイズ倍率</param>
    /// <param name="type">アビリティの種類</param>
    public void Activate(int actEntryNumber, float size, GameConstants.SkillType type)
    {
        Debug.Log($"{this.GetType()} activate {actEntryNumber}");
        // The index advances before use, so the first activation takes slot 1 and then 2, 0, 1 and
        // so on.
        currentIndex = (currentIndex + 1) % ailesMauditesHitColliders.Length;
        ailesMauditesHitColliders[currentIndex].Activate(actEntryNumber, size, type);
    }

    /// <summary>
    /// entryNumberに対応する天馬の守護を非アクティブにする
    /// </summary>
    /// <param name="actEntryNumber"></param>
    public void Deactivate(int actEntryNumber)
    {
        Debug.Log($"{this.GetType()} deactivate {actEntryNumber}");
        // Only the first slot owned by this entry is deactivated; if one player owns two slots,
        // the other stays active.
        ailesMauditesHitColliders.FirstOrDefault(x => x.ActivatePlayerEntryNumber == actEntryNumber)?.Deactivate();
    }

    private void deactivateCollider(int index)
    {
        ailesMauditesHitColliders[index].Deactivate();
    }
}
