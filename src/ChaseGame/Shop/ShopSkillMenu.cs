/*
 * Handles buying a skill level. SetSoldOut raises the owned skill level, records a receipt,
 * decides whether the entry is sold out, and rebuilds it with a name that carries a level before
 * redrawing. A selection not in the lineup returns false. Possession data is read in Start.
 */
using ChaseGame.UserData;
using UnityEngine;

namespace ChaseGame.Shop
{
    /// <summary>
    /// スキルショップの挙動
    /// </summary>
	public class ShopSkillMenu : ShopMenuBase
    {
        private UserPossessionData possession;
        [SerializeField] SkillAbilityLevelupDialog dialog;

        private void Start()
        {
            possession = XrpcDataManager.Instance.PossessionData;
        }

        /// <summary>
        /// スキルのレベルを上げ、武器所有部分のデータを変更する
        /// </summary>
        /// <returns></returns>
        public override bool SetSoldOut()
        {
            //スキルのレベルと武器所有データを変更（全武器所有扱いにする）
            int index = itemLineup.IndexOf(currentSelectItem);
            if (index < 0) return false;
            var skillId = ChangeToIntId(itemLineup[index].id);
            var data = MasterDataManager.LoadMasterData().SkillData.GetSkillData(skillId);
            var currentLevel = possession.GetSkillLevel(skillId);
            possession.IncreaseSkillLevel(skillId);
            possession.AddShopReceipt(itemLineup[index].id);

            // Sold out once the level reaches its cap, or once the entry's stock is not above
            // GetStockCount for the id; stock 5 with a count of 5 sells it out.
            bool soldOut = possession.IsSkillLevelMax(skillId);
            if (itemLineup[index].stock <= possession.GetStockCount(itemLineup[index].id))
            {
                soldOut = true;
            }

            var abilityLevel = possession.GetSkillLevel(skillId);
            // While purchases remain, the name shows the level the next one would give: a buy
            // taking level 1 to 2 labels the entry with 3.
            if (!soldOut)
            {
                abilityLevel += 1;
            }
            itemLineup[index] = new ItemInfo(
                itemLineup[index].id,
                itemLineup[index].price,
                data.GetSkillNameWithLevel(abilityLevel),
                itemLineup[index].stock,
                soldOut,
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
