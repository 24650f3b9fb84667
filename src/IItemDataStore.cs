/*
 * Item-box and held-item state for every entry, with two callbacks that each carry an entry number
 * and an item id. ServerCollectWorldSnapshot and ClientApplyWorldSnapShot take the same five
 * arrays in the same order, so what one writes the other can read back.
 */
using System;

public interface IItemDataStore
{
    IItemBox[] itemBoxes { get; }
    Action<int, int> OnPlayerUpdateItem { get; set; }
    Action<int, int> OnUseItem { get; set; }
    void NotAllowed(int entryNumber, bool notAllowed);
    void SetPlayerPossessItem(int entryNumber, int itemId);
    void ResetPlayerPossessItem();
    void ResetItem();
    void ResetItemBox();
    void SetGameStartItemList(int count);
    void SetBoxItemId(int boxIndex, int itemId);
    void ServerOpenItemBox(int entryNumber, IItemBox itemBox);
    void OnServerFixedUpdate();
    void ServerCollectWorldSnapshot(bool[] isOpenBoxes, byte[] itemIds, bool[] isPlayerUseItems, bool[] isItemEffectActive, byte[] playerPossessItemIds);
    void ClientApplyWorldSnapShot(bool[] isOpenBoxes, byte[] itemIds, bool[] isPlayerUseItems, bool[] isItemEffectActive, byte[] playerPossessItemIds);
}
