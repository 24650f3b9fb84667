/*
 * Handles buying an ability level in the shop. SetSoldOut raises the owned level, records a shop
 * receipt and sets the ability's master flag. It then rebuilds the selected lineup entry with a
 * name that carries a level and a sold-out flag, and redraws. A selection that is not in the
 * lineup returns false. The possession data is read in Start, so purchases depend on Start having
 * run.
 */
using ChaseGame.UserData;
using UnityEngine;

namespace ChaseGame.Shop
{
    /// <summary>
    /// アビリティショップの挙動
    /// </summary>
	public class ShopAbilityMenu : ShopMenuBase
    {
        private UserPossessionData possession;
        [SerializeField] SkillAbilityLevelupDialog dialog;

        private void Start()
        {
            possession = XrpcDataManager.Instance.PossessionData;
        }

        /// <summary>
        /// アビリティのレベルを上げ、武器所有部分のデータを変更する
        /// </summary>
        /// <returns></returns>
        public override bool SetSoldOut()
        {
            //アビリティのレベルと武器所有データを変更（全武器所有扱いにする）
            int index = itemLineup.IndexOf(currentSelectItem);
            if (index < 0) return false;
            var skillId = ChangeToIntId(itemLineup[index].id);
            var data = MasterDataManager.LoadMasterData().AbilityData.GetAbilityData(skillId);
            var currentLevel = possession.GetAbilityLevel(skillId);
            possession.IncreaseAbilityLevel(skillId);
            possession.AddShopReceipt(itemLineup[index].id);
            if (!possession.IsAbilityMaster(skillId))
            {
                possession.SetAbilityMaster(skillId);
            }

            // The entry is sold out once the level reaches its cap, or once the entry's stock is
            // not above GetStockCount for this id; stock 3 with a count of 3 sells it out.
            bool soldOut = possession.IsAbilityLevelMax(skillId);
            if (itemLineup[index].stock <= possession.GetStockCount(itemLineup[index].id))
            {
                soldOut = true;
            }

            var abilityLevel = possession.GetAbilityLevel(skillId);
            // While purchases remain, the name shows the level the next one would give: a buy
            // taking level 2 to 3 labels the entry with 4.
            if (!soldOut)
            {
                abilityLevel++;
            }
            itemLineup[index] = new ItemInfo(
                itemLineup[index].id,
                itemLineup[index].price,
                data.GetAbilityNameWithLevel(abilityLevel),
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
