/*
 * Handles buying a BGM CD. SetSoldOut finds the selected item in the lineup, marks its numeric id
 * as owned, records a receipt, and replaces the entry with a copy flagged sold out before
 * redrawing. It returns false and changes nothing when the selection is not in the lineup. The
 * possession data is taken in Start.
 */
using System;
using ChaseGame.UserData;
using UnityEngine.UI;

namespace ChaseGame.Shop
{
    /// <summary>
    /// BGMショップの挙動
    /// </summary>
    public class ShopCdMenu : ShopMenuBase
    {
        [Serializable]
        struct DressTab
        {
            public ShopConstants.TargetDressParts tab;
            public Button tabButton;
            public Image dressTab_no;
        }

        private UserPossessionData possession;

        private void Start()
        {
            possession = XrpcDataManager.Instance.PossessionData;
        }

        /// <summary>
        /// CDの所有データを変更
        /// </summary>
        /// <returns></returns>
        public override bool SetSoldOut()
        {
            //CDの所有データを変更
            int index = itemLineup.IndexOf(currentSelectItem);
            if (index < 0) return false;
            possession.SetBGMPossession(ChangeToIntId(itemLineup[index].id));
            possession.AddShopReceipt(itemLineup[index].id);
            // Only the sold-out flag changes in the rebuilt entry, and currentSelectItem is
            // reassigned so that the selection and the lineup hold the same value.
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
            currentSelectItem = itemLineup[index];
            UpdateLineup();
            return true;
        }
    }
}
