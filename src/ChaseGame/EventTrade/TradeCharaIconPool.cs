/*
 * Loads character icon sprites for trade items and hands them out by item id. Reload turns each id
 * into an icon path under the "Shop" UI assets using master data, starts every load, then waits on
 * each one and records it in m_assetTable. Rent checks the inspector's direct sprites first and
 * the loaded table second. Dispose releases every recorded load, and Rent can return a loaded
 * sprite only after Reload has yielded past it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ChaseGame.EventTrade
{
    public class TradeCharaIconPool : MonoBehaviour, global::System.IDisposable, IAssetPool<Sprite>
    {
        /// <summary>
        /// An inspector entry that pairs an item id with a sprite, which is returned as it is
        /// instead of being loaded.
        /// </summary>
        [global::System.Serializable]
        private class DirectSpritePool
        {
            public string ItemId = "";
            public Sprite ItemSprite;

            public DirectSpritePool()
            {
                ItemId = "";
                ItemSprite = null;
            }
        }


        /// <summary>
        /// Maps each item id to its finished load operation; Reload fills it and Dispose empties
        /// it.
        /// </summary>
        private readonly Dictionary<string, ContentsAssetLoadOperator<Sprite>> m_assetTable = new Dictionary<string, ContentsAssetLoadOperator<Sprite>>();

        [SerializeField] private List<DirectSpritePool> DirectSpritePools;

        public IEnumerator Reload(IEnumerable<string> items, int charaID)
        {
            if (items == null)
                yield break;

            // Loads are collected here first so that all of them start before the coroutine waits
            // on any.
            var loadTable = new Dictionary<string, ContentsAssetLoadOperator<Sprite>>();
            foreach (var item in items)
            {
                if (!string.IsNullOrEmpty(item))
                {
                    //直接指定タイプはスルー
                    if (DirectSpritePools.Any(direct => item == direct.ItemId))
                    {
                        continue;
                    }

                    // Ids already recorded by an earlier Reload are not loaded again.
                    if (m_assetTable.ContainsKey(item))
                    {
                        continue;
                    }

                    var operation = LoadCharaIcon(item, charaID);
                    // A null operation is skipped, so that id gets no pooled sprite.
                    if (operation != null)
                    {
                        loadTable.Add(item, operation);
                    }
                }
            }

            foreach (var kvp in loadTable)
            {
                // Each entry enters m_assetTable only after the coroutine resumes from yielding
                // its operator.
                yield return kvp.Value;
                m_assetTable.Add(kvp.Key, kvp.Value);
            }
        }

        public Sprite Rent(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }

            foreach (var direct in DirectSpritePools)
            {
                // A matching direct entry wins even over a loaded icon. Unity's overloaded ==
                // treats a destroyed sprite as null, so in that case the ternary hands back a real
                // null.
                if (direct.ItemId == id)
                {
                    //見つかったので直接指定のスプライトを返却
                    return direct.ItemSprite == null ? null : direct.ItemSprite;
                }
            }

            // Otherwise the loaded icons are used; ids that were never loaded, or that Reload
            // skipped, give null.
            if (m_assetTable.TryGetValue(id, out var load))
            {
                return load.resource;
            }

            return null;
        }

        /// <summary>
        /// Releases each recorded load and clears the table, so Rent returns null for those ids
        /// until the next Reload; direct sprites are left alone.
        /// </summary>
        public void Dispose()
        {
            foreach (var kvp in m_assetTable)
            {
                kvp.Value.Release();
            }

            m_assetTable.Clear();
        }

        private ContentsAssetLoadOperator<Sprite> LoadCharaIcon(string itemID, int charaID)
        {
            return ContentsAssetLoader.LoadUIAsset<Sprite>("Shop", iconPath(itemID));
        }

        private string iconPath(string itemID)
        {
            // The item's category decides which master tables hold its entry and its equipment
            // series.
            var ctx = BaseID.GetCategory(itemID);

            MasterDataManager masterData = MasterDataManager.LoadMasterData();
            switch (ctx)
            {
                case ItemCategory.BodyAcc:
                    {
                        var accData = masterData.CharaHeadAcc.FindById(itemID);
                        // An id missing from the master table gives a null path.
                        if (accData == null)
                        {
                            return null;
                        }

                        var equipData = masterData.CharaHeadAccEquip.Find(accData.seriesId);
                        // Only the first character in the series' equip list decides the icon,
                        // together with the series' hitoOni role.
                        return CreateCharaIconPath(equipData.equipCharacterList[0], equipData.hitoOni);
                    }
                case ItemCategory.BodySet:
                    {
                        var setData = masterData.CharaBody.FindById(itemID);
                        if (setData == null)
                        {
                            return null;
                        }

                        var equipData = masterData.CharaBodyEquip.Find(setData.seriesId);
                        return CreateCharaIconPath(equipData.equipCharacterList[0], equipData.hitoOni);
                    }
                case ItemCategory.FootSet:
                    {
                        var footward = masterData.CharaFoot.FindById(itemID);
                        if (footward == null)
                        {
                            return null;
                        }

                        var equipData = masterData.CharaFootEquip.Find(footward.seriesId);
                        return CreateCharaIconPath(equipData.equipCharacterList[0], equipData.hitoOni);
                    }
                case ItemCategory.Others:
                    {
                        var others = masterData.CharaOthers.FindById(itemID);
                        if (others == null)
                        {
                            return null;
                        }

                        var equipData = masterData.CharaOthersEquip.Find(others.seriesId);
                        return CreateCharaIconPath(equipData.equipCharacterList[0], equipData.hitoOni);
                    }
                case ItemCategory.Weapon:
                    {
                        var weapon = masterData.CharaWeapon.FindById(itemID);
                        if (weapon == null)
                        {
                            return null;
                        }

                        var equipData = masterData.CharaWeaponEquip.Find(weapon.seriesId);
                        // Weapons ignore any series role and always use the oni icon variant.
                        return CreateCharaIconPath(equipData.equipCharacterList[0], CharaEquipRole.oni);
                    }

                default:
                    return null;
            }
        }

        private string CreateCharaIconPath(int id, CharaEquipRole role)
        {
            // Id 0 maps to "all"; other ids are zero-padded to three digits, so 7 becomes "007"
            // and 1234 stays "1234".
            var idString = id == 0 ? "all" : id.ToString("d3");
            var roleString = "";
            switch (role)
            {
                case CharaEquipRole.hito:
                    roleString = "_hito_";
                    break;
                case CharaEquipRole.oni:
                    roleString = "_oni_";
                    break;
                case CharaEquipRole.all:
                    roleString = "_";
                    break;
                // Error and any unlisted role log an error and produce no path.
                case CharaEquipRole.Error:
                default:
                    Debug.LogError("Not Find Role!!");
                    return null;
            }

            // Example: id 7 with role hito gives
            // "Textures/DressIcon/button_dress_hito_icon_007.png", and id 0 with role all gives
            // "Textures/DressIcon/button_dress_icon_all.png".
            return "Textures/DressIcon/button_dress" + roleString + "icon_" + idString + ".png";
        }
    }
}
