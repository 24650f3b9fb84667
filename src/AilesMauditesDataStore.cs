using ChaseGame;
using System.Linq;
using UnityEngine;

/// <summary>
/// Keeps a fixed pool of hit areas reused in turn for each activation.
/// </summary>
public class AilesMauditesDataStore : MonoBehaviour, IAilesMauditasDataStore
{
    private IGameMainDataStores gameMainDataStores;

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
