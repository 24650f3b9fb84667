/*
 * Keeps a fixed pool of six smoke objects, each tagged with its slot index. GetNextSpawnItemIndex
 * picks a slot, and ActivateObject and DeactivateObject find objects by that id. LateUpdate ticks
 * the active objects and raises OnDeactivateObject when a life runs out; the actual deactivation
 * is left to whoever handles that callback. Init must run first, because it creates the array.
 */
using System;
using System.Linq;
using ChaseGame;
using UnityEngine;

/// <summary>
/// アイテム煙オブジェ管理
/// </summary>
public class ItemSmokeObjectManager : MonoBehaviour, ISyncBattleItemObjectManager
{
    /// <summary>アイテムのプレハブ</summary>
    [SerializeField]
    ItemSmokeObject itemSmokePrefab = default;

    /// <summary>アイテムの生成位置までの距離</summary>
    const float SPAWN_DISTANCE = 1.0f;

    /// <summary> アイテムを出せる数 </summary>
    int itemSpawnMax;
    /// <summary> アイテムオブジェ </summary>
    ItemSmokeObject[] itemSmokeObjects;

    /// <summary> アイテムのタイプ </summary>
    public GameConstants.ItemType ItemType { get; } = GameConstants.ItemType.SmokeItem;
    /// <summary>オブジェクトのライフタイムが0になったときのコールバック</summary>
    public Action<int> OnDeactivateObject { get; set; }

    /// <summary> 初期化 </summary>
    public void Init()
    {
        itemSpawnMax = 6;
        itemSmokeObjects = new ItemSmokeObject[itemSpawnMax];
        for (int i = 0; i < itemSmokeObjects.Length; i++)
        {
            ItemSmokeObject item = Instantiate(itemSmokePrefab, transform);
            item.Init(i);
            itemSmokeObjects[i] = item;
        }
    }

    /// <summary> 破棄 </summary>
    public void Dispose()
    {
        // After this the array is null, so LateUpdate stops at its null check.
        foreach (IBattleItemObject obj in itemSmokeObjects)
        {
            obj.Dispose();
        }
        OnDeactivateObject = null;
        itemSmokeObjects = null;
    }

    /// <summary> 次に生成するアイテムのインデックスを取得 </summary>
    public int GetNextSpawnItemIndex()
    {
        float leastLife = float.MaxValue;
        int leastIndex = 0;
        for (int i = 0; i < itemSmokeObjects.Length; i++)
        {
            float life = itemSmokeObjects[i].LifeTime;
            // A free slot is returned at once. Otherwise the active slot with the least remaining
            // life is reused; for example, lives of 2.0, 0.5 and 1.2 with all three active give
            // index 1.
            if (!itemSmokeObjects[i].IsActive)
            {
                return i;
            }
            else if (life < leastLife)
            {
                leastLife = life;
                leastIndex = i;
            }
        }
        return leastIndex;
    }

    /// <summary> アイテムオブジェの出現位置を計算 </summary>
    public Vector3 CalcSpawnPosition(IBattlePlayerUnit playerUnit)
    {
        Vector3 pos = playerUnit.Rigidbody.position;
        Vector3 dir = playerUnit.Rigidbody.transform.forward;
        // The smoke appears one unit in front of the player along its facing.
        return pos + dir * SPAWN_DISTANCE;
    }

    /// <summary>アイテムオブジェをアクティブにする</summary>
    public void ActivateObject(int itemIndex, Vector3 spawnPosition, Vector3 spawnAngle)
    {
        // The lookup is by Id rather than by array position; the two match because Init gives each
        // object its own index.
        itemSmokeObjects.FirstOrDefault(x => x.Id == itemIndex).Activate(spawnPosition, spawnAngle);
    }

    /// <summary>アイテムオブジェを削除する</summary>
    public void DeactivateObject(int itemIndex)
    {
        itemSmokeObjects.FirstOrDefault(x => x.Id == itemIndex).Deactivate();
    }

    /// <summary>全てのアイテムオブジェを削除する</summary>
    public void DeactivateAllObject()
    {
        foreach (var obj in itemSmokeObjects)
        {
            obj.Deactivate();
        }
    }

    /// <summary>Awake</summary>
    void Awake()
    {

    }

    /// <summary>LateUpdate</summary>
    void LateUpdate()
    {
        if (itemSmokeObjects == null) return;
        foreach (var obj in itemSmokeObjects)
        {
            // An expired object stays active, so the callback fires again on each later frame
            // until something deactivates it.
            if (obj.IsActive && obj.PastTime(Time.deltaTime) <= 0f)
            {
                OnDeactivateObject.Invoke(obj.Id);
            }
        }
    }
}
