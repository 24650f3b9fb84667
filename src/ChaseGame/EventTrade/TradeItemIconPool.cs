/*
 * Loads item icon sprites and hands them out by item id. Reload uses PathList to map each id's
 * category to a folder, and the master entry's prefabHint to a file name. It starts every load
 * under the "DressUp" UI assets, then waits on each one and records it in m_assetTable. Rent
 * checks the inspector's direct sprites first and the loaded table second, and Dispose releases
 * every recorded load.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ChaseGame.EventTrade
{
    public class TradeItemIconPool : MonoBehaviour, global::System.IDisposable, IAssetPool<Sprite>
    {
        private readonly Dictionary<string, ContentsAssetLoadOperator<Sprite>> m_assetTable =
            new Dictionary<string, ContentsAssetLoadOperator<Sprite>>();

        [SerializeField] private List<DirectSpritePool> DirectSpritePools;

        /// <summary>
        /// Categories missing from this table get no load at all, so their ids are never pooled.
        /// </summary>
        private readonly Dictionary<ItemCategory, string> PathList = new Dictionary<ItemCategory, string>
        {
            { ItemCategory.BodyAcc, "Textures/DressIcon/Head/" },
            { ItemCategory.BodySet, "Textures/DressIcon/Body/" },
            { ItemCategory.FootSet, "Textures/DressIcon/Foot/" },
            { ItemCategory.Others, "Textures/DressIcon/Others/" },
            { ItemCategory.Weapon, "Textures/DressIcon/Weapon/" },
        };

        /// <summary>
        /// An inspector entry that pairs an item id with a sprite, which is returned in place of a
        /// loaded icon.
        /// </summary>
        [global::System.Serializable]
        private struct DirectSpritePool
        {
            public string ItemId;
            public Sprite ItemSprite;
        }

        public IEnumerator Reload(IEnumerable<string> items)
        {
            if (items == null)
                yield break;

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

                    // An id repeated within one call is loaded only once.
                    if (loadTable.ContainsKey(item))
                    {
                        continue;
                    }

                    var operation = LoadItemIcon(item);
                    if (operation != null)
                    {
                        loadTable.Add(item, operation);
                    }
                }
            }

            // All loads are started above before the first wait, and each id becomes visible to
            // Rent only after its operator has been yielded.
            foreach (var kvp in loadTable)
            {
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
                // A direct entry wins over a loaded icon, and Unity's overloaded == makes a
                // destroyed sprite come back as a real null.
                if (direct.ItemId == id)
                {
                    //見つかったので直接指定のスプライトを返却
                    return direct.ItemSprite == null ? null : direct.ItemSprite;
                }
            }

            if (m_assetTable.TryGetValue(id, out var load))
            {
                return load.resource;
            }

            return null;
        }

        /// <summary>
        /// Releases each recorded load and clears the table, so Rent returns null for those ids
        /// until the next Reload.
        /// </summary>
        public void Dispose()
        {
            foreach (var kvp in m_assetTable)
            {
                kvp.Value.Release();
            }

            m_assetTable.Clear();
        }

        private ContentsAssetLoadOperator<Sprite> LoadItemIcon(string itemID)
        {
            var ctx = BaseID.GetCategory(itemID);

            MasterDataManager masterData = MasterDataManager.LoadMasterData();
            // This check comes first, so the switch below sees only the five listed categories.
            if (!PathList.ContainsKey(ctx))
            {
                return null;
            }

            var p = PathList[ctx];
            string iconName;
            switch (ctx)
            {
                case ItemCategory.BodyAcc:
                    // prefabHint names the icon file; a missing master entry leaves iconName null,
                    // which string concatenation treats as empty.
                    iconName = masterData.CharaHeadAcc.FindById(itemID)?.prefabHint;
                    break;
                case ItemCategory.BodySet:
                    iconName = masterData.CharaBody.FindById(itemID)?.prefabHint;
                    break;
                case ItemCategory.FootSet:
                    iconName = masterData.CharaFoot.FindById(itemID)?.prefabHint;
                    break;
                case ItemCategory.Others:
                    iconName = masterData.CharaOthers.FindById(itemID)?.prefabHint;
                    break;
                case ItemCategory.Weapon:
                    iconName = masterData.CharaWeapon.FindById(itemID)?.prefabHint;
                    break;
                default:
                    iconName = "";
                    break;
            }

            // Example: a BodySet id whose prefabHint is "abc" gives
            // "Textures/DressIcon/Body/abc.png".
            string path = p + iconName + ".png";

            return ContentsAssetLoader.LoadUIAsset<Sprite>("DressUp", path);
        }
    }
}
