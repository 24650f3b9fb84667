/*
 * Keeps a pool of six wall objects for the wall item, using the same slot-by-id scheme as the
 * smoke pool but placing walls behind the player. Slots are chosen by remaining life, not by the
 * active flag. LateUpdate ticks the active walls and reports expiry through OnDeactivateObject,
 * including walls whose life was zeroed by damage. Init must run before use because it builds the
 * array.
 */
using System;
using System.Linq;
using ChaseGame;
using UnityEngine;

/// <summary>
/// アイテム壁オブジェ管理
/// </summary>
public class ItemWallObjectManager : MonoBehaviour, ISyncBattleItemObjectManager
{
    /// <summary>アイテムのプレハブ</summary>
    [SerializeField]
    ItemWallObject itemWallPrefab = default;

    /// <summary>アイテムの生成位置までの距離</summary>
    const float SPAWN_DISTANCE = 0.5f;

    /// <summary> アイテムを出せる数 </summary>
    int itemSpawnMax = default;
    /// <summary> アイテムオブジェ </summary>
    ItemWallObject[] itemWallObjects = default;

    /// <summary> アイテムのタイプ </summary>
    public GameConstants.ItemType ItemType { get; } = GameConstants.ItemType.WallItem;
    /// <summary>オブジェクトのライフタイムが0になったときのコールバック</summary>
    public Action<int> OnDeactivateObject { get; set; }

    /// <summary> 初期化 </summary>
    public void Init()
    {
        itemSpawnMax = 6;
        itemWallObjects = new ItemWallObject[itemSpawnMax];

        for (int i = 0; i < itemWallObjects.Length; i++)
        {
            ItemWallObject item = Instantiate(itemWallPrefab, transform);
            item.Init(i);
            itemWallObjects[i] = item;
        }
    }

    /// <summary> 破棄 </summary>
    public void Dispose()
    {

    }

    /// <summary> アイテムオブジェの出現位置を計算 </summary>
    public Vector3 CalcSpawnPosition(IBattlePlayerUnit playerUnit)
    {
        Vector3 pos = playerUnit.Rigidbody.position;
        // Negating forward puts the wall half a unit behind the player; a player at the origin
        // facing +Z gives (0, 0, -0.5).
        Vector3 dir = -1f * playerUnit.Rigidbody.transform.forward;
        return pos + dir * SPAWN_DISTANCE;
    }

    /// <summary>アイテムオブジェをアクティブにする</summary>
    public void ActivateObject(int index, Vector3 spawnPosition, Vector3 spawnAngle)
    {
        itemWallObjects.FirstOrDefault(x => x.Id == index).Activate(spawnPosition, spawnAngle);
    }

    /// <summary>アイテムオブジェを削除する</summary>
    public void DeactivateObject(int index)
    {
        itemWallObjects.FirstOrDefault(x => x.Id == index).Deactivate();
    }

    /// <summary>全てのアイテムオブジェを削除する</summary>
    public void DeactivateAllObject()
    {
        // Walls that are already inactive return early and skip their exit animation.
        foreach (ItemWallObject obj in itemWallObjects)
        {
            obj.Deactivate();
        }
    }

    /// <summary> 次に生成するアイテムのインデックスを取得 </summary>
    public int GetNextSpawnItemIndex()
    {
        float leastLife = float.MaxValue;
        int leastIndex = 0;
        for (int i = 0; i < itemWallObjects.Length; i++)
        {
            float life = itemWallObjects[i].LifeTime;
            // Any slot with no life left counts as free, even when it is still active, such as a
            // wall whose life damage has zeroed.
            if (itemWallObjects[i].LifeTime <= 0)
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

    /// <summary>Awake</summary>
    void Awake()
    {

    }

    /// <summary>LateUpdate</summary>
    void LateUpdate()
    {
        if (itemWallObjects == null) return;
        foreach (var obj in itemWallObjects)
        {
            if (obj.IsActive && obj.PastTime(Time.deltaTime) <= 0f)
            {
                // Deactivate returns early for inactive walls, so repeated expiry reports for the
                // same wall take effect only once.
                OnDeactivateObject?.Invoke(obj.Id);
            }
        }
    }
}
