/*
 * Server rules put a box's item into a player's hand and later consume it, raising
 * OnPlayerUpdateItem and OnUseItem. A server fixed update clears the one-step use flag. Snapshots
 * copy box and player state into caller arrays, with item ids as bytes. The client apply replays
 * use and hand changes through the same callbacks, so listeners see matching events on server and
 * client.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SystemGameConfigBattleItemData = UJKNET.UjkXrpcModuleTypes.SystemGameConfigBattleItemData;

// Item boxes on the stage and the one item each player may hold. Box contents are drawn by the stage's item rates.
public class ItemDataStore : IItemDataStore
{
    /// <summary>
    /// Entry count; every per-player array below has this length.
    /// </summary>
    private const int N = NetworkingModulesDataAccess.MaxEntry;
    /// <summary>
    /// Item draw entries with rates; rates below zero count as zero.
    /// </summary>
    private readonly List<SystemGameConfigBattleItemData.Data> lineup;
    /// <summary>
    /// Item id per box; it stays when ResetItemBox reopens the boxes.
    /// </summary>
    private int[] boxItemIds;
    private bool[] openedBoxes;
    private readonly int[] possessItems = new int[N];
    /// <summary>
    /// Set on use and cleared at the next server fixed update, so a snapshot taken in between
    /// reports the use.
    /// </summary>
    private readonly bool[] usingItems = new bool[N];
    /// <summary>
    /// Set on use and left set until ResetItem or a client apply.
    /// </summary>
    private readonly bool[] effectActive = new bool[N];
    /// <summary>
    /// Blocks an entry from both taking from boxes and using items.
    /// </summary>
    private readonly bool[] notAllowed = new bool[N];

    public IItemBox[] itemBoxes { get; }
    public Action<int, int> OnPlayerUpdateItem { get; set; }
    public Action<int, int> OnUseItem { get; set; }

    public ItemDataStore(IItemBox[] boxes, List<SystemGameConfigBattleItemData.Data> battleItems)
    {
        // Null inputs become empty, so the box arrays are sized to zero instead of throwing.
        itemBoxes = boxes ?? new IItemBox[0];
        lineup = battleItems ?? new List<SystemGameConfigBattleItemData.Data>();
        boxItemIds = new int[itemBoxes.Length];
        openedBoxes = new bool[itemBoxes.Length];
    }

    public int PossessItem(int entryNumber) => possessItems[entryNumber];
    public void NotAllowed(int entryNumber, bool value) => notAllowed[entryNumber] = value;

    public void SetPlayerPossessItem(int entryNumber, int itemId)
    {
        possessItems[entryNumber] = itemId;
        // Raised on every call, even when the id is unchanged.
        OnPlayerUpdateItem?.Invoke(entryNumber, itemId);
    }

    public void ResetPlayerPossessItem()
    {
        // Only entries holding an item are reset, so callbacks fire just for them.
        for (int i = 0; i < N; i++) if (possessItems[i] != 0) SetPlayerPossessItem(i, 0);
    }

    public void ResetItem()
    {
        ResetPlayerPossessItem();
        // Hands and use and effect flags are cleared; box state is left unchanged.
        Array.Clear(usingItems, 0, N);
        Array.Clear(effectActive, 0, N);
    }

    // Every box closes again with the item it was filled with.
    public void ResetItemBox() => Array.Clear(openedBoxes, 0, openedBoxes.Length);

    // Fills every box with an item drawn by rate from the stage lineup, or from items 1..count without a lineup.
    public void SetGameStartItemList(int count)
    {
        // Sum of the non-negative rates. Example: rates 3, 0 and 7 give 10.
        int total = 0;
        foreach (var d in lineup) total += Mathf.Max(0, d.rate);
        for (int b = 0; b < boxItemIds.Length; b++)
        {
            // With no usable rate, draw uniformly from 1..count, because Random.Range's int
            // maximum is exclusive.
            if (total <= 0) { boxItemIds[b] = UnityEngine.Random.Range(1, count + 1); continue; }
            // r is in 0..total-1, and subtracting each rate in turn picks the slice r falls in.
            // With rates 3, 0, 7 and r = 5: 5-3=2, 2-0=2, 2-7=-5, so the third item. A zero rate
            // never drives r below zero, so it is never picked.
            int r = UnityEngine.Random.Range(0, total);
            foreach (var d in lineup)
            {
                r -= Mathf.Max(0, d.rate);
                if (r < 0) { boxItemIds[b] = d.item_id; break; }
            }
        }
    }

    public void SetBoxItemId(int boxIndex, int itemId)
    {
        // Also marks the box closed, ready for the next opener.
        boxItemIds[boxIndex] = itemId;
        openedBoxes[boxIndex] = false;
    }

    // The player takes the box's item if the box is closed and the player's hands are free.
    public void ServerOpenItemBox(int entryNumber, IItemBox itemBox)
    {
        int b = itemBox.BoxId;
        // An out-of-range box id, an open box, a blocked entry or a nonzero held item each make
        // this a no-op.
        if (b < 0 || b >= openedBoxes.Length || openedBoxes[b] || notAllowed[entryNumber] || possessItems[entryNumber] != 0) return;
        // The box is marked open before the hand-over, so a second opener fails the check above.
        openedBoxes[b] = true;
        SetPlayerPossessItem(entryNumber, boxItemIds[b]);
    }

    public void ServerUseItem(int entryNumber)
    {
        int itemId = possessItems[entryNumber];
        // Id 0 means the hand is empty.
        if (itemId == 0 || notAllowed[entryNumber]) return;
        usingItems[entryNumber] = true;
        effectActive[entryNumber] = true;
        // The hand is cleared directly; OnUseItem is then raised with the used id before
        // OnPlayerUpdateItem reports 0.
        possessItems[entryNumber] = 0;
        OnUseItem?.Invoke(entryNumber, itemId);
        OnPlayerUpdateItem?.Invoke(entryNumber, 0);
    }

    /// <summary>
    /// Clears only the use flag; effectActive stays set.
    /// </summary>
    public void OnServerFixedUpdate() => Array.Clear(usingItems, 0, N);

    public void ServerCollectWorldSnapshot(bool[] isOpenBoxes, byte[] itemIds, bool[] isPlayerUseItems, bool[] isItemEffectActive, byte[] playerPossessItemIds)
    {
        // Stops at the shorter of the store's box count and the given array; itemIds must be at
        // least as long as isOpenBoxes.
        for (int b = 0; b < openedBoxes.Length && b < isOpenBoxes.Length; b++) { isOpenBoxes[b] = openedBoxes[b]; itemIds[b] = (byte)boxItemIds[b]; }
        // Bounded by playerPossessItemIds; the two other player arrays must be at least that long.
        for (int i = 0; i < N && i < playerPossessItemIds.Length; i++)
        {
            isPlayerUseItems[i] = usingItems[i];
            isItemEffectActive[i] = effectActive[i];
            playerPossessItemIds[i] = (byte)possessItems[i];
        }
    }

    public void ClientApplyWorldSnapShot(bool[] isOpenBoxes, byte[] itemIds, bool[] isPlayerUseItems, bool[] isItemEffectActive, byte[] playerPossessItemIds)
    {
        // Box state is overwritten without raising callbacks.
        for (int b = 0; b < openedBoxes.Length && b < isOpenBoxes.Length; b++) { openedBoxes[b] = isOpenBoxes[b]; boxItemIds[b] = itemIds[b]; }
        for (int i = 0; i < N && i < playerPossessItemIds.Length; i++)
        {
            // A use flag that turns on replays OnUseItem with the id still held locally, so this
            // must come before the hand update below changes it.
            if (isPlayerUseItems[i] && !usingItems[i]) OnUseItem?.Invoke(i, possessItems[i]);
            usingItems[i] = isPlayerUseItems[i];
            effectActive[i] = isItemEffectActive[i];
            // Hand changes go through SetPlayerPossessItem, so OnPlayerUpdateItem fires only when
            // the id actually differs.
            if (possessItems[i] != playerPossessItemIds[i]) SetPlayerPossessItem(i, playerPossessItemIds[i]);
        }
    }
}
