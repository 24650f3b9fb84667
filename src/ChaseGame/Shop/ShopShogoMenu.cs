/*
 * Handles the title shop. SetSoldOut locates the selected title in the lineup, marks its numeric
 * id as owned, records a shop receipt and swaps the entry for a sold-out copy before redrawing. A
 * selection missing from the lineup returns false. Possession data comes from Start.
 */
using ChaseGame.UserData;

namespace ChaseGame.Shop
{
    /// <summary>
    /// 称号ショップの挙動
    /// </summary>
	public class ShopShogoMenu : ShopMenuBase
    {
        private UserPossessionData possession;

        private void Start()
        {
            possession = XrpcDataManager.Instance.PossessionData;
        }

        /// <summary>
        /// 称号の所有データを変更
        /// </summary>
        /// <returns></returns>
        public override bool SetSoldOut()
        {
            //称号の所有データを変更
            int index = itemLineup.IndexOf(currentSelectItem);
            if (index < 0) return false;
            possession.SetShogoPossession(ChangeToIntId(itemLineup[index].id));
            possession.AddShopReceipt(itemLineup[index].id);
            itemLineup[index] = new ItemInfo(
                itemLineup[index].id,
                itemLineup[index].price,
                itemLineup[index].name,
                itemLineup[index].stock,
                true,
                itemLineup[index].isNew,
                itemLineup[index].explanation,
                itemLineup[index].sprite,
                itemLineup[index].role,
                itemLineup[index].characterIdList,
                itemLineup[index].charaIcon
                );
            // Reassigning keeps the selection equal to the rebuilt entry.
            currentSelectItem = itemLineup[index];
            UpdateLineup();
            return true;
        }
    }
}
