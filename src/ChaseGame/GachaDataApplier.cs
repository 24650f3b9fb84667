/*
 * Applies a gacha or item reward to the user data held by XrpcDataManager and reports the owned
 * amount. Value reads that amount per category: a level for skills and abilities, a count for
 * fragments, gear and consumables, and 1 or 0 for anything else. ApplyGachaToUserData reads it
 * before and after adding the reward, and ApplyGetItemToUserData only after.
 */
using ChaseGame.UserData;

namespace ChaseGame
{
    public static class GachaDataApplier
    {
        public const string ExchangedType = "EXCHANGED";

        static int Value(string baseId)
        {
            var data = XrpcDataManager.Instance;
            switch (BaseID.GetCategory(baseId))
            {
                case ItemCategory.Skill:
                    return data.PossessionData.GetSkillLevel(BaseID.GetItemIdNo(baseId));
                case ItemCategory.Ability:
                    return data.PossessionData.GetAbilityLevel(BaseID.GetItemIdNo(baseId));
                case ItemCategory.CharacterKakera:
                    return data.CharaCustomize.GetCharaFragment(BaseID.GetItemIdNo(baseId));
                case ItemCategory.Gear:
                    // The item number is cast straight to a Gear value.
                    return data.PossessionData.GetGear((GameConstants.Gear)BaseID.GetItemIdNo(baseId));
                case ItemCategory.ConsumableItem:
                    // Consumables are counted by the full base id rather than by item number.
                    return data.PossessionData.GetItemNum(baseId);
                default:
                    return data.Check(baseId) ? 1 : 0;
            }
        }

        public static void ApplyGachaToUserData(string gachaType, string baseId, ref int before, ref int after)
        {
            before = Value(baseId);
            // An EXCHANGED result adds nothing, so before and after are read from unchanged data.
            if (gachaType != ExchangedType)
            {
                XrpcDataManager.Instance.Add(baseId, 1);
            }
            after = Value(baseId);
        }

        public static void ApplyGetItemToUserData(string baseId, ref int gottenType, ref int gottenValue)
        {
            // Added first, so gottenValue reflects the amount after the gain; gottenType is the
            // numeric category value.
            XrpcDataManager.Instance.Add(baseId, 1);
            gottenType = (int)BaseID.GetCategory(baseId);
            gottenValue = Value(baseId);
        }
    }
}
