using System.Linq;
using ChaseGame;
using UnityEngine;

// Opening boxes and using items on the server: a player's body touching a box goes to that player's items. A used smoke
// ball or wall is spawned by the stage's item objects, which broadcast it to every peer.
public class ServerItemJudgement : IItemJudgement
{
    private readonly IGameMainDataStores stores;

    public ServerItemJudgement(IGameMainDataStores iGMDS)
    {
        stores = iGMDS;
        stores.ItemDataStore.OnUseItem += onUseItem;
        foreach (var box in stores.ItemDataStore.itemBoxes) box.OnEnter = (b, c) => unit(c)?.PlayerItem?.ServerEnterItemBox(b);
    }

    private IBattlePlayerUnit unit(Collider c) => stores.BattlePlayerUnitRoot?.BattlePlayerUnits?.FirstOrDefault(u => u != null && u.CurrentCollider == c);

    public void OpenBox(int entryNumber, IItemBox box) => stores.ItemDataStore.ServerOpenItemBox(entryNumber, box);
    public void UseItem(int entryNumber) => (stores.ItemDataStore as ItemDataStore)?.ServerUseItem(entryNumber);

    // Item ids count from 1 in ItemType order; 0 is no item.
    public static GameConstants.ItemType ItemTypeOf(int itemId) => (GameConstants.ItemType)(itemId - 1);

    private void onUseItem(int entryNumber, int itemId)
    {
        var type = ItemTypeOf(itemId);
        if (type == GameConstants.ItemType.SMOKE_BALL || type == GameConstants.ItemType.ITEM_WALL)
            stores.SyncStageObjects?.SyncBattleItemObject?.Activate(entryNumber, type);
    }
}
