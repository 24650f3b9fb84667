/*
 * Loads item icon sprites and caches their load operations under the item identifier string.
 * Reload runs as a coroutine. It skips items already cached or already queued, and items that are
 * not item identifiers. It picks an asset group and path from each item's category, starts every
 * load, then waits for each load in turn and caches it once that load is finished. Rent returns
 * the cached sprite, or null for items not yet loaded. Dispose releases every cached load and
 * empties the cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TKRequest;
using UnityEngine;

namespace ChaseGame
{
    public class ItemIconPool : IDisposable, IAssetPool<Sprite>
    {
        /// <summary>
        /// Loads are only awaited when this runs as a coroutine; a null sequence ends it
        /// immediately.
        /// </summary>
        public IEnumerator Reload(IEnumerable<string> items)
        {
            if (items == null) yield break;

            // Collects the loads started in this call, so duplicate identifiers in the same
            // sequence start only one load.
            var loadingBufferMap = new Dictionary<string, ContentsAssetLoadOperator<Sprite>>();

            foreach (var item in items)
            {
                // An item is loaded only if it is not yet cached, not already queued in this call,
                // and BaseID recognises it as an item identifier.
                if (!m_assets.ContainsKey(item) && !loadingBufferMap.ContainsKey(item) && BaseID.IsItemIdentifier(item))
				{
					ContentsAssetLoadOperator<Sprite> operation = null;
                    // The category decides the asset group and file path. Costume and consumable
                    // paths use GetItemId, while skill and kakera paths use GetItemIdNo.
                    switch (BaseID.GetCategory(item))
                    {
                        case ItemCategory.CostumeSchoolUniform:
                            operation = ContentsAssetLoader.LoadUIAsset<Sprite>(
                                "GachaItem",
                                $"DressUpItem/Body/ui_dress_body_{BaseID.GetItemId(item)}.png"
                            );
                            break;
                        case ItemCategory.CostumeHeadAccessory:
                            operation = ContentsAssetLoader.LoadUIAsset<Sprite>(
                                "GachaItem",
                                $"DressUpItem/HeadAcc/ui_dress_headacc_{BaseID.GetItemId(item)}.png"
                            );
                            break;
                        case ItemCategory.CostumeShoes:
                            operation = ContentsAssetLoader.LoadUIAsset<Sprite>(
                                "GachaItem",
                                $"DressUpItem/Shoes/ui_dress_shoes_{BaseID.GetItemId(item)}.png"
                            );
                            break;
                        case ItemCategory.CostumeWeapon:
                            operation = ContentsAssetLoader.LoadUIAsset<Sprite>(
                                "GachaItem",
                                $"DressUpItem/Weapon/ui_dress_weapon_{BaseID.GetItemId(item)}.png"
                            );
                            break;
                        case ItemCategory.CostumeOther:
                            operation = ContentsAssetLoader.LoadUIAsset<Sprite>(
                                "GachaItem",
                                $"DressUpItem/Other/ui_dress_other_{BaseID.GetItemId(item)}.png"
                            );
                            break;
                        case ItemCategory.ConsumableItem:
                            operation = ContentsAssetLoader.LoadUIAsset<Sprite>(
                                "GachaItem",
                                $"ConsumeItem/ui_consume_card_{BaseID.GetItemId(item)}.png"
                            );
                            break;
                        case ItemCategory.ActiveSkill:
                            operation = ContentsAssetLoader.LoadUIAsset<Sprite>(
                                "GenericIcon",
                                $"ui_generic_icon_skill_{BaseID.GetItemIdNo(item)}.png"
                            );
                            break;
                        case ItemCategory.CharacterKakera:
                            operation = ContentsAssetLoader.LoadUIAsset<Sprite>(
                                "GetCharacter",
                                $"Textures/Kakera/ui_kakera_{BaseID.GetItemIdNo(item):D3}.png"
                            );
                            break;
                        // Equipment, title, voice message and emote items each share one fixed
                        // icon, whatever the item's number.
                        case ItemCategory.Equipment:
                            operation = ContentsAssetLoader.LoadUIAsset<Sprite>(
                                "GenericIcon",
                                $"ui_generic_icon_gear.png"
                            );
                            break;
                        case ItemCategory.Title:
                            operation = ContentsAssetLoader.LoadUIAsset<Sprite>(
                                "GenericIcon",
                                $"ui_generic_icon_shogo.png"
                            );
                            break;
                        case ItemCategory.VoiceMessage:
                            operation = ContentsAssetLoader.LoadUIAsset<Sprite>(
                                "GenericIcon",
                                $"ui_generic_icon_chat.png"
                            );
                            break;
                        case ItemCategory.EmoteMotion:
                            operation = ContentsAssetLoader.LoadUIAsset<Sprite>(
                                "GenericIcon",
                                $"ui_generic_icon_emote.png"
                            );
                            break;
                        case ItemCategory.CostumeCd:
                            operation = ContentsAssetLoader.LoadUIAsset<Sprite>(
                                "GachaItem",
                                $"DressUpItem/Cd/ui_dress_cd_{BaseID.GetItemId(item)}.png"
                            );
                            break;
                        // Invalid items are skipped silently, while unlisted categories log an
                        // error. In both cases operation stays null and nothing is queued.
                        case ItemCategory.Invalid:
                            break;
                        default:
                            Debug.LogError("対応していないカテゴリ " + item);
                            break;
                    }

                    if(operation != null)
                        loadingBufferMap.Add(item, operation);
                }
            }

			// Every load has been started before the first yield, so they run together while this
			// loop waits on them in insertion order.
			foreach (var kvp in loadingBufferMap)
			{
				yield return kvp.Value;

				// An entry enters the cache only after its own load has been awaited, so Rent
				// returns null for it until then.
				m_assets.Add(kvp.Key, kvp.Value);
			}
		}

		public Sprite Rent(string item)
		{
			if (m_assets.TryGetValue(item, out var operation))
				return operation.resource;
			return null;
		}

		public void Dispose()
		{
			// Each cached operation is released, and clearing the cache afterwards makes later
			// Rent calls return null until the next Reload.
			foreach (var operation in m_assets)
				operation.Value.Release();
			m_assets.Clear();
		}

		private readonly Dictionary<string, ContentsAssetLoadOperator<Sprite>> m_assets = new Dictionary<string, ContentsAssetLoadOperator<Sprite>>();
	}
}
