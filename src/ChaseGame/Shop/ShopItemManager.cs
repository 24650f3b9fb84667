/*
 * Builds the exchange shop's item lineups from the system shop data and keeps the player's
 * exchange token count alongside them. Start caches the shop data, master data and token count,
 * then runs UpdateLineup. UpdateLineup sorts each shop entry into one of six categories by markers
 * in its id string and runs the matching per-item coroutine, which checks possession, loads icons
 * and appends an ItemInfo to that category's list. Dress-up and CD items also fill a shared cache
 * of character button icons, which GetCharaIcon reads. Every sprite load operation is kept so that
 * OnDestroy can release it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ChaseGame;
using ChaseGame.Generated;
using ChaseGame.UserData;
using UJKNET.UjkXrpcModuleTypes;

namespace ChaseGame.Shop
{
    public class ShopItemManager : MonoBehaviour
    {
        /// <summary>
        /// Exchange token balance, re-read from the possession data after each change so it always
        /// matches the stored value.
        /// </summary>
        public int gearCount { get; private set; }
        /// <summary>
        /// Stays null until Start runs; UpdateLineup does nothing while it is null.
        /// </summary>
        private SystemShopItemData ShopItemData = null;
        private MasterDataManager master;

        /// <summary>
        /// Category lineups, filled only by appending during UpdateLineup and handed out as-is by
        /// GetShopLineup. Entries from the new-item list come before regular entries.
        /// </summary>
        private List<ItemInfo> dressupLineup = new List<ItemInfo>();
        private List<ItemInfo> subSkillLineup = new List<ItemInfo>();
        private List<ItemInfo> abilityLineup = new List<ItemInfo>();
        private List<ItemInfo> emoteLineup = new List<ItemInfo>();
        private List<ItemInfo> shogoLineup = new List<ItemInfo>();
        private List<ItemInfo> cdLineup = new List<ItemInfo>();

        /// <summary>
        /// Cache of character button icons keyed by character id, then by role. Id 0 holds the
        /// shared icon used by CD items, and it maps to "all" in the file name.
        /// </summary>
        private Dictionary<int, Dictionary<CharaEquipRole, Sprite>> charaIconDic = new Dictionary<int, Dictionary<CharaEquipRole, Sprite>>();

        /// <summary>アセットの終了処理用リスト</summary>
        List<ContentsAssetLoadOperator<Sprite>> m_Assets = new List<ContentsAssetLoadOperator<Sprite>>();

        /// <summary>
        /// Set to true only when UpdateLineup has finished every category. While it is true, later
        /// calls to UpdateLineup return at once, so the append-only lists are not filled twice.
        /// </summary>
        public bool isLoaded = false;

        /// <summary>
        /// Raw shop entry (id, price, stock, new flag) held between parsing the shop data and
        /// building the ItemInfo for display.
        /// </summary>
        private struct ItemData
        {
            public ItemData(string id, int price, int stock, bool isNew)
            {
                this.id = id;
                this.price = price;
                this.stock = stock;
                this.isNew = isNew;
            }
            public string id;
            public int price;
            public int stock;
            public bool isNew;
        }

        /// <summary>
        /// Unity runs an IEnumerator Start as a coroutine. The shop data, master data and token
        /// count must be set before UpdateLineup, because the per-item coroutines read master and
        /// the guard checks ShopItemData.
        /// </summary>
        private IEnumerator Start()
        {
            ShopItemData = SystemDataManager.Instance.ShopItem;
            master = MasterDataManager.LoadMasterData();
            gearCount = XrpcDataManager.Instance.PossessionData.GetGear(GameConstants.Gear.ExchangeToken);
            yield return UpdateLineup();
        }
        /// <summary>
        /// Parses the new-item list and the regular list into per-category ItemData lists. It then
        /// builds each category in turn, new items first and regular items after them, and marks
        /// the manager loaded.
        /// </summary>
        public IEnumerator UpdateLineup()
        {
            // Each flag is set by the callback that a category coroutine runs after its last item.
            // The WaitUntil below waits for all six.
            bool isLoadedDress = false;
            bool isLoadedSubSkill = false;
            bool isLoadAbility = false;
            bool isLoadEmote = false;
            bool isLoadShogo = false;
            bool isLoadCd = false;

            // Returns with nothing loaded if there is no shop data, and does no work a second time
            // once loading has completed.
            if (ShopItemData == null || (isLoaded == true)) yield break;

            List<ItemData> newDressupData = new List<ItemData>();
            List<ItemData> newSkillData = new List<ItemData>();
            List<ItemData> newAbilityData = new List<ItemData>();
            List<ItemData> newEmoteData = new List<ItemData>();
            List<ItemData> newShogoData = new List<ItemData>();
            List<ItemData> newCdData = new List<ItemData>();

            List<ItemData> dressupData = new List<ItemData>();
            List<ItemData> skillData = new List<ItemData>();
            List<ItemData> abilityData = new List<ItemData>();
            List<ItemData> emoteData = new List<ItemData>();
            List<ItemData> shogoData = new List<ItemData>();
            List<ItemData> cdData = new List<ItemData>();

            // Both the id and the price lists must exist. The stock list is indexed with the same
            // i and is not checked here.
            if (ShopItemData.new_item_id != null && ShopItemData.new_price != null)
            {
                // Only the shorter of the two lists is walked. For example, with 5 ids and 4
                // prices, only the first 4 ids are read.
                int num = ShopItemData.new_item_id.Count < ShopItemData.new_price.Count
                    ? ShopItemData.new_item_id.Count
                    : ShopItemData.new_price.Count;
                for (int i = 0; i < num; i++)
                {
                    string key = ShopItemData.new_item_id[i];
                    // The same expiry date is used for every entry, so all new-list items are
                    // flagged new until that date passes and all become not-new after it.
                    bool flag = DateTimeOffset.Parse(ShopItemData.new_expire_date) > DateTimeUtil.GetDateTime();
                    // The dress-up check runs first, so an id with any dress-up marker is filed as
                    // dress-up even if it also has another marker. Ids that match no marker are
                    // dropped.
                    if (IsDressUpItem(key))
                    {
                        newDressupData.Add(new ItemData(key, ShopItemData.new_price[i], ShopItemData.new_item_stock[i], flag));
                    }
                    else if (key.Contains("SKIL"))
                    {
                        newSkillData.Add(new ItemData(key, ShopItemData.new_price[i], ShopItemData.new_item_stock[i], flag));
                    }
                    else if (key.Contains("ABIL"))
                    {
                        newAbilityData.Add(new ItemData(key, ShopItemData.new_price[i], ShopItemData.new_item_stock[i], flag));
                    }
                    else if (key.Contains("EMOT"))
                    {
                        newEmoteData.Add(new ItemData(key, ShopItemData.new_price[i], ShopItemData.new_item_stock[i], flag));
                    }
                    else if (key.Contains("SHOG"))
                    {
                        newShogoData.Add(new ItemData(key, ShopItemData.new_price[i], ShopItemData.new_item_stock[i], flag));
                    }
                    else if (key.Contains("BGMU"))
                    {
                        newCdData.Add(new ItemData(key, ShopItemData.new_price[i], ShopItemData.new_item_stock[i], flag));
                    }
                }
            }
            // Regular entries use the same split by id marker, but they are never flagged new.
            if (ShopItemData.itemId != null && ShopItemData.price != null)
            {
                int num = ShopItemData.itemId.Count < ShopItemData.price.Count
                    ? ShopItemData.itemId.Count
                    : ShopItemData.price.Count;
                for (int i = 0; i < num; i++)
                {
                    string key = ShopItemData.itemId[i];
                    if (IsDressUpItem(key))
                    {
                        dressupData.Add(new ItemData(key, ShopItemData.price[i], ShopItemData.item_stock[i], false));
                    }
                    else if (key.Contains("SKIL"))
                    {
                        skillData.Add(new ItemData(key, ShopItemData.price[i], ShopItemData.item_stock[i], false));
                    }
                    else if (key.Contains("ABIL"))
                    {
                        abilityData.Add(new ItemData(key, ShopItemData.price[i], ShopItemData.item_stock[i], false));
                    }
                    else if (key.Contains("EMOT"))
                    {
                        emoteData.Add(new ItemData(key, ShopItemData.price[i], ShopItemData.item_stock[i], false));
                    }
                    else if (key.Contains("SHOG"))
                    {
                        shogoData.Add(new ItemData(key, ShopItemData.price[i], ShopItemData.item_stock[i], false));
                    }
                    else if (key.Contains("BGMU"))
                    {
                        cdData.Add(new ItemData(key, ShopItemData.price[i], ShopItemData.item_stock[i], false));
                    }
                }
            }

            // Each category coroutine is yielded in turn, so categories load one after another.
            // The lineups fill in the order dress-up, sub-skill, ability, emote, title, CD.
            yield return CoAllGetDressupLineup(newDressupData, dressupData,() => { isLoadedDress = true; });
            yield return CoAllGetSubSkillLineup(newSkillData, skillData, () => { isLoadedSubSkill = true; });
            yield return CoAllGetAbilityLineup(newAbilityData, abilityData, () => { isLoadAbility = true; });
            yield return CoAllGetEmoteLineup(newEmoteData, emoteData, () => { isLoadEmote = true; });
            yield return CoAllGetShogoLineup(newShogoData, shogoData, () => { isLoadShogo = true; });
            yield return CoAllGetCdLineup(newCdData, cdData, () => { isLoadCd = true; });
            yield return new WaitUntil(() => isLoadedDress && isLoadedSubSkill && isLoadAbility && isLoadEmote && isLoadShogo && isLoadCd);

            isLoaded = true;
        }

        /// <summary>
        /// True when the id contains any of the five dress-up slot markers. CoSetDressupLineup uses
        /// the same markers to choose the master table and icon folder.
        /// </summary>
        bool IsDressUpItem(string id)
        {
            if (id.Contains("HEAD") ||
                id.Contains("BODY") ||
                id.Contains("SHOE") ||
                id.Contains("WEAP") ||
                id.Contains("OTHR"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Loads the items one at a time, waiting on each before starting the next, so list order
        /// follows the input order. The callback runs only after both lists are done.
        /// </summary>
        private IEnumerator CoAllGetDressupLineup(List<ItemData> newData, List<ItemData> olddata, Action callback)
        {
            foreach (var item in newData)
            {
                yield return StartCoroutine(CoSetDressupLineup(item.id, item.price, item.stock, item.isNew));
            }

            foreach (var item in olddata)
            {
                yield return StartCoroutine(CoSetDressupLineup(item.id, item.price,item.stock,item.isNew));
            }

            callback();
        }
        /// <summary>
        /// Same sequence as the dress-up version, for sub-skills.
        /// </summary>
        private IEnumerator CoAllGetSubSkillLineup(List<ItemData> newData, List<ItemData> olddata, Action callback)
        {
            foreach (var item in newData)
            {
                yield return StartCoroutine(CoSetSubSkillLineup(item.id, item.price, item.stock, item.isNew));
            }

            foreach (var item in olddata)
            {
                yield return StartCoroutine(CoSetSubSkillLineup(item.id, item.price, item.stock, item.isNew));
            }

            callback();
        }
        /// <summary>
        /// Same sequence for abilities. Each item finishes within one call, because
        /// CoSetAbilityLineup loads no assets.
        /// </summary>
        private IEnumerator CoAllGetAbilityLineup(List<ItemData> newData, List<ItemData> olddata, Action callback)
        {
            foreach (var item in newData)
            {
                yield return StartCoroutine(CoSetAbilityLineup(item.id, item.price, item.stock, item.isNew));
            }

            foreach (var item in olddata)
            {
                yield return StartCoroutine(CoSetAbilityLineup(item.id, item.price, item.stock, item.isNew));
            }

            callback();
        }
        /// <summary>
        /// Same sequence for emotes.
        /// </summary>
        private IEnumerator CoAllGetEmoteLineup(List<ItemData> newData, List<ItemData> olddata, Action callback)
        {
            foreach (var item in newData)
            {
                yield return StartCoroutine(CoSetEmoteLineup(item.id, item.price, item.stock, item.isNew));
            }

            foreach (var item in olddata)
            {
                yield return StartCoroutine(CoSetEmoteLineup(item.id, item.price, item.stock, item.isNew));
            }

            callback();
        }
        /// <summary>
        /// Same sequence for titles. No assets are loaded for these.
        /// </summary>
        private IEnumerator CoAllGetShogoLineup(List<ItemData> newData, List<ItemData> olddata, Action callback)
        {
            foreach (var item in newData)
            {
                yield return StartCoroutine(CoSetShogoLineup(item.id, item.price, item.stock, item.isNew));
            }

            foreach (var item in olddata)
            {
                yield return StartCoroutine(CoSetShogoLineup(item.id, item.price, item.stock, item.isNew));
            }

            callback();
        }
        /// <summary>
        /// Same sequence for CD items.
        /// </summary>
        private IEnumerator CoAllGetCdLineup(List<ItemData> newData, List<ItemData> olddata, Action callback)
        {
            foreach (var item in newData)
            {
                yield return StartCoroutine(CoSetCdLineup(item.id, item.price, item.stock, item.isNew));
            }

            foreach (var item in olddata)
            {
                yield return StartCoroutine(CoSetCdLineup(item.id, item.price, item.stock, item.isNew));
            }

            callback();
        }

        /// <summary>
        /// Builds one dress-up entry. The slot marker in the id picks the master table, the icon
        /// folder and the equip table. Ids not found in the master table add nothing.
        /// </summary>
        private IEnumerator CoSetDressupLineup(string itemId, int itemPrice, int stock, bool isNew)
        {
            // Sold out means already owned, or the count from GetStockCount has reached the stock
            // limit. For example, with stock 3 and a count of 3, the item is sold out even if not
            // owned.
            bool isSoldout = XrpcDataManager.Instance.PossessionData.GetAccessaryPossession(itemId);
            var has = XrpcDataManager.Instance.PossessionData.GetStockCount(itemId);
            if (has >= stock) { isSoldout = true; }

            if (itemId.Contains("HEAD"))
            {
                var id = master.CharaHeadAcc.FindById(itemId);
                if (id != null)
                {
                    // The sprite path comes from the master entry's prefabHint. The load operation
                    // is recorded even when null, and OnDestroy skips null entries.
                    var spriteResult = ContentsAssetLoader.LoadUIAsset<Sprite>("DressUp", $"Textures/DressIcon/Head/{ id.prefabHint }.png");
                    m_Assets.Add(spriteResult);
                    
                    Sprite sprite = null;
                    if (spriteResult != null)
                    {
                        // Yielding the load operation waits until its resource is ready. If the
                        // loader returned null, the sprite stays null.
                        yield return spriteResult;
                        sprite = spriteResult.resource;
                    }

                    var Equip = master.CharaHeadAccEquip.Find(id.seriesId);
                    // The icon cache must be filled before GetCharaIcon below, because
                    // GetCharaIcon indexes the dictionary directly and throws if the id or role is
                    // missing.
                    yield return UpdateCharaIconDic(Equip.equipCharacterList, Equip.hitoOni);

                    // The preview icon uses only the first character in the equip list, so that
                    // list must hold at least one id.
                    dressupLineup.Add(
                        new ItemInfo(
                            itemId, itemPrice, id.name, stock, isSoldout,isNew, sprite:sprite,
                            role: Equip.hitoOni, charaId: Equip.equipCharacterList, dressupIcon: GetCharaIcon(Equip.equipCharacterList[0], Equip.hitoOni)
                            )
                        );
                }
            }
            else if (itemId.Contains("BODY"))
            {

                var id = master.CharaBody.FindById(itemId);
                if (id != null)
                {
                    var spriteResult = ContentsAssetLoader.LoadUIAsset<Sprite>("DressUp", $"Textures/DressIcon/Body/{ id.prefabHint }.png");
                    m_Assets.Add(spriteResult);

                    Sprite sprite = null;
                    if (spriteResult != null)
                    {
                        yield return spriteResult;
                        sprite = spriteResult.resource;
                    }

                    var Equip = master.CharaBodyEquip.Find(id.seriesId);
                    yield return UpdateCharaIconDic(Equip.equipCharacterList, Equip.hitoOni);

                    dressupLineup.Add(
                        new ItemInfo(
                            itemId, itemPrice, id.name, stock, isSoldout, isNew, sprite:sprite,
                            role: Equip.hitoOni, charaId: Equip.equipCharacterList, dressupIcon: GetCharaIcon(Equip.equipCharacterList[0], Equip.hitoOni)
                            )
                        );
                }
            }
            else if (itemId.Contains("SHOE"))
            {
                var id = master.CharaFoot.FindById(itemId);
                if (id != null)
                {
                    var spriteResult = ContentsAssetLoader.LoadUIAsset<Sprite>("DressUp", $"Textures/DressIcon/Foot/{ id.prefabHint }.png");
                    m_Assets.Add(spriteResult);

                    Sprite sprite = null;
                    if (spriteResult != null)
                    {
                        yield return spriteResult;
                        sprite = spriteResult.resource;
                    }

                    var Equip = master.CharaFootEquip.Find(id.seriesId);
                    yield return UpdateCharaIconDic(Equip.equipCharacterList, Equip.hitoOni);

                    dressupLineup.Add(
                        new ItemInfo(
                            itemId, itemPrice, id.name, stock, isSoldout, isNew, sprite:sprite,
                            role: Equip.hitoOni, charaId: Equip.equipCharacterList, dressupIcon: GetCharaIcon(Equip.equipCharacterList[0], Equip.hitoOni)
                            )
                        );
                }
            }
            else if (itemId.Contains("WEAP"))
            {
                var id = master.CharaWeapon.FindById(itemId);
                if (id != null)
                {
                    var spriteResult = ContentsAssetLoader.LoadUIAsset<Sprite>("DressUp", $"Textures/DressIcon/Weapon/{ id.prefabHint }.png");
                    m_Assets.Add(spriteResult);

                    Sprite sprite = null;
                    if (spriteResult != null)
                    {
                        yield return spriteResult;
                        sprite = spriteResult.resource;
                    }

                    var Equip = master.CharaWeaponEquip.Find(id.seriesId);
                    // Weapons always use the ONI role for both the icon cache and the entry,
                    // whatever the equip table holds.
                    yield return UpdateCharaIconDic(Equip.equipCharacterList, CharaEquipRole.ONI);

                    dressupLineup.Add(
                        new ItemInfo(
                            itemId, itemPrice, id.name, stock, isSoldout,isNew, sprite: sprite,
                            role: CharaEquipRole.ONI, charaId: Equip.equipCharacterList, dressupIcon: GetCharaIcon(Equip.equipCharacterList[0], CharaEquipRole.ONI)
                            )
                        );
                }
            }
            else if (itemId.Contains("OTHR"))
            {
                var id = master.CharaOthers.FindById(itemId);
                if (id != null)
                {
                    var spriteResult = ContentsAssetLoader.LoadUIAsset<Sprite>("DressUp", $"Textures/DressIcon/Others/{ id.prefabHint }.png");
                    m_Assets.Add(spriteResult);

                    Sprite sprite = null;
                    if (spriteResult != null)
                    {
                        yield return spriteResult;
                        sprite = spriteResult.resource;
                    }

                    var Equip = master.CharaOthersEquip.Find(id.seriesId);
                    yield return UpdateCharaIconDic(Equip.equipCharacterList, Equip.hitoOni);

                    dressupLineup.Add(
                        new ItemInfo(
                            itemId, itemPrice, id.name, stock, isSoldout, isNew, sprite:sprite,
                            role: Equip.hitoOni, charaId: Equip.equipCharacterList, dressupIcon: GetCharaIcon(Equip.equipCharacterList[0], Equip.hitoOni)
                            )
                        );
                }
            }
        }
        /// <summary>
        /// Builds a sub-skill entry from the numeric part of the id. Skill ID 1 is left out, and so
        /// is any id with no master skill.
        /// </summary>
        private IEnumerator CoSetSubSkillLineup(string itemId, int itemPrice, int stock, bool isNew)
        {
            var intId = ChangeToIntId(itemId);
            var skill = master.SkillData.GetSkillData(intId);
            if (skill != null && skill.skillID != 1)
            {
                // Sold out when the skill is at max level or the stock limit is reached.
                bool isSoldout = XrpcDataManager.Instance.PossessionData.IsSkillLevelMax(intId);
                var has = XrpcDataManager.Instance.PossessionData.GetStockCount(itemId);
                if (has >= stock){ isSoldout = true; }
                var level = XrpcDataManager.Instance.PossessionData.GetSkillLevel(intId);
                // Items still for sale show the level the purchase would give. For example, owning
                // level 2 shows the name at level 3, while a maxed skill shows its current level.
                if (!isSoldout) { level++; }

                // The icon file name is built from the skill ID.
                var spriteResult = ContentsAssetLoader.LoadUIAsset<Sprite>("SkillIcon", $"ui_skill_icon_{ skill.skillID.ToString() }.png");
                m_Assets.Add(spriteResult);

                Sprite sprite = null;
                if (spriteResult != null)
                {
                    yield return spriteResult;
                    sprite = spriteResult.resource;
                }

                subSkillLineup.Add(
                    new ItemInfo(
                        itemId, itemPrice, skill.GetSkillNameWithLevel(level), stock, isSoldout, isNew, skill.infoText, sprite:sprite
                        )
                    );
            }
        }

        /// <summary>
        /// Like sub-skills but without an icon. Ability ID 1 is left out, and the info text is
        /// flattened to one line by turning newlines into spaces.
        /// </summary>
        private IEnumerator CoSetAbilityLineup(string itemId, int itemPrice, int stock, bool isNew)
        {
            var intId = ChangeToIntId(itemId);
            var ability = master.AbilityData.GetAbilityData(intId);
            if (ability != null && ability.abilityID != 1)
            {
                bool isSoldout = XrpcDataManager.Instance.PossessionData.IsAbilityLevelMax(intId);
                var has = XrpcDataManager.Instance.PossessionData.GetStockCount(itemId);
                if (has >= stock) { isSoldout = true; }
                var level = XrpcDataManager.Instance.PossessionData.GetAbilityLevel(intId);
                if (!isSoldout) { level++; }

                abilityLineup.Add(
                    new ItemInfo(
                        itemId, itemPrice, ability.GetAbilityNameWithLevel(level), stock, isSoldout, isNew, ability.infoText.Replace("\n", " ")
                        )
                    );
            }
            // Ends the coroutine at once. It still has to be an IEnumerator so that the shared
            // category loop can yield it through StartCoroutine.
            yield break;
        }

        /// <summary>
        /// Builds an emote entry named by its description, with the icon taken from the emote's
        /// icon_path. Emote ID 1 is left out.
        /// </summary>
        private IEnumerator CoSetEmoteLineup(string itemId, int itemPrice, int stock, bool isNew)
        {
            var intId = ChangeToIntId(itemId);
            var emote = master.Emote.GetEmoteData(intId);
            if (emote != null && emote.id != 1)
            {
                // Sold out when the emote is owned or the stock limit is reached.
                bool isSoldout = XrpcDataManager.Instance.PossessionData.GetEmotePossession(intId);
                var has = XrpcDataManager.Instance.PossessionData.GetStockCount(itemId);
                if (has >= stock) { isSoldout = true; }

                var spriteResult = ContentsAssetLoader.LoadUIAsset<Sprite>("Emote", $"{emote.icon_path}.png");
                m_Assets.Add(spriteResult);

                Sprite sprite = null;
                if (spriteResult != null)
                {
                    yield return spriteResult;
                    sprite = spriteResult.resource;
                }

                emoteLineup.Add(
                    new ItemInfo(
                        itemId, itemPrice, emote.description, stock, isSoldout, isNew, sprite:sprite
                        )
                    );
            }
        }
        /// <summary>
        /// Builds a title entry with no sprite. The display text is the default-style colored
        /// string, and the single target id is stored as the character list. ID 1 is left out.
        /// </summary>
        private IEnumerator CoSetShogoLineup(string itemId, int itemPrice, int stock, bool isNew)
        {
            var intId = ChangeToIntId(itemId);
            var shogo = master.Shogo.GetShogoData(intId);
            if (shogo != null && shogo.id != 1)
            {
                bool isSoldout = XrpcDataManager.Instance.PossessionData.GetShogoPossession(intId);
                var has = XrpcDataManager.Instance.PossessionData.GetStockCount(itemId);
                if (has >= stock) { isSoldout = true; }

                shogoLineup.Add(
                    new ItemInfo(
                        itemId, itemPrice, shogo.GetColorString(ShogoVisualType.DEFAULT),
                        stock, isSoldout,isNew, charaId: new List<int> { shogo.targetID }
                        )
                    );
            }
            yield break;
        }
        /// <summary>
        /// Builds a CD entry. Ownership and the master lookup both use the number that
        /// BaseID.GetItemIdNo extracts from the id.
        /// </summary>
        private IEnumerator CoSetCdLineup(string itemId, int itemPrice, int stock, bool isNew)
        {
            bool isSoldout = XrpcDataManager.Instance.PossessionData.GetBGMPossession(BaseID.GetItemIdNo(itemId));
            var has = XrpcDataManager.Instance.PossessionData.GetStockCount(itemId);
            if (has >= stock) { isSoldout = true; }

            var cd = master.Bgm.GetBGMItemData(BaseID.GetItemIdNo(itemId));
            if (cd != null)
            {
                // The first three characters of icon_path are dropped to make the file name, so a
                // shorter icon_path would make Substring throw.
                var spriteResult = ContentsAssetLoader.LoadUIAsset<Sprite>("DressUp", $"Textures/DressIcon/Cd/{cd.icon_path.Substring(3)}.png");
                m_Assets.Add(spriteResult);

                Sprite sprite = null;
                if (spriteResult != null)
                {
                    yield return spriteResult;
                    sprite = spriteResult.resource;
                }

                // Character id 0 stands for every character. It caches and fetches the shared BGM
                // icon, which CreateCharaIconPath names with "all".
                var comonid = new List<int> { 0 };
                yield return UpdateCharaIconDic(comonid, CharaEquipRole.BGM);
                cdLineup.Add(
                    new ItemInfo(
                        itemId, itemPrice, cd.title, stock, isSoldout, isNew, sprite: sprite,
                        role: CharaEquipRole.BGM, charaId: comonid, dressupIcon: GetCharaIcon(0, CharaEquipRole.BGM)
                        )
                    );
            }
        }

        /// <summary>
        /// Keeps only the digits, trims leading zeros and parses what remains. For example,
        /// "SKIL0012" becomes "0012", then "12", then 12. An id with no digits, or only zeros,
        /// leaves an empty string, and int.Parse throws FormatException.
        /// </summary>
        private int ChangeToIntId(string id) =>
            int.Parse(global::System.Text.RegularExpressions.Regex.Replace(id, @"[^0-9]", "").TrimStart('0'));

        /// <summary>
        /// Spends tokens through the possession data, then reloads gearCount from it rather than
        /// subtracting locally.
        /// </summary>
        public void ConsumeGear(int consume)
        {
            XrpcDataManager.Instance.PossessionData.ConsumeGear(GameConstants.Gear.ExchangeToken, consume);
            gearCount = XrpcDataManager.Instance.PossessionData.GetGear(GameConstants.Gear.ExchangeToken);
        }
        /// <summary>
        /// Adds tokens through the possession data and reloads gearCount the same way.
        /// </summary>
        public void AddGear(int gear)
        {
            XrpcDataManager.Instance.PossessionData.AddGear(GameConstants.Gear.ExchangeToken, gear);
            gearCount = XrpcDataManager.Instance.PossessionData.GetGear(GameConstants.Gear.ExchangeToken);
        }

        /// <summary>
        /// Returns the live list for the menu, not a copy, so callers see and share later appends.
        /// Menu values without a case return null. The lists may still be partial until isLoaded is
        /// true.
        /// </summary>
        public List<ItemInfo> GetShopLineup(ShopConstants.SelectMenu selectMenu)
        {
            switch (selectMenu)
            {
                case ShopConstants.SelectMenu.DRESS:
                    return dressupLineup;
                case ShopConstants.SelectMenu.SUBSKILL:
                    return subSkillLineup;
                case ShopConstants.SelectMenu.ABILITY:
                    return abilityLineup;
                case ShopConstants.SelectMenu.EMOTE:
                    return emoteLineup;
                case ShopConstants.SelectMenu.SHOGO:
                    return shogoLineup;
                case ShopConstants.SelectMenu.CD:
                    return cdLineup;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Makes sure that each character id in the list has a sprite cached for the role. It adds
        /// the role to an existing id entry, or creates the id entry. Each missing icon is loaded
        /// from the Shop group and waited on before the next one.
        /// </summary>
        private IEnumerator UpdateCharaIconDic(List<int> characterIdList, CharaEquipRole role)
        {
            foreach (var id in characterIdList)
            {

                if (charaIconDic.ContainsKey(id))
                {
                    if (charaIconDic[id].ContainsKey(role))
                    {
                        break;
                    }
                    else
                    {
                        string path = CreateCharaIconPath(id, role);
                        var spriteResult = ContentsAssetLoader.LoadUIAsset<Sprite>("Shop", path);
                        m_Assets.Add(spriteResult);

                        Sprite sprite = null;
                        if (spriteResult != null)
                        {
                            yield return spriteResult;
                            sprite = spriteResult.resource;
                        }

                        // A failed load stores a null sprite under the key, so GetCharaIcon
                        // returns null rather than throwing for that pair.
                        charaIconDic[id].Add(role, sprite);
                    }
                }
                else
                {
                    string path = CreateCharaIconPath(id, role);
                    var spriteResult = ContentsAssetLoader.LoadUIAsset<Sprite>("Shop", path);
                    m_Assets.Add(spriteResult);

                    Sprite sprite = null;
                    if (spriteResult != null)
                    {
                        yield return spriteResult;
                        sprite = spriteResult.resource;
                    }

                    Dictionary<CharaEquipRole, Sprite> d = new Dictionary<CharaEquipRole, Sprite>() { { role, sprite } };
                    charaIconDic.Add(id, d);
                }
            }
        }

        /// <summary>
        /// Builds the character button icon path. Ids are padded to three digits, and id 0 becomes
        /// "all". For example, id 5 with HITO gives
        /// "Textures/DressIcon/button_dress_hito_icon_005.png", and id 0 with BGM gives
        /// "Textures/DressIcon/button_dress_icon_all.png".
        /// </summary>
        private string CreateCharaIconPath(int id, CharaEquipRole role)
        {
            string idText = (id == 0) ? "all" : id.ToString("d3");
            string midText = "";
            switch (role)
            {
                // Roles that have no case log an error and leave the middle part empty, giving a
                // name like "button_dressicon_005.png".
                case CharaEquipRole.NON:
                    Debug.LogError("Not Find Role!!");
                    break;
                case CharaEquipRole.HITO:
                    midText = "_hito_";
                    break;
                case CharaEquipRole.ONI:
                    midText = "_oni_";
                    break;
                case CharaEquipRole.BGM:
                    midText = "_";
                    break;
                default:
                    Debug.LogError("Not Find Role!!");
                    break;
            }
            return "Textures/DressIcon/button_dress" + midText + "icon_" + idText + ".png";
        }

        /// <summary>
        /// 指定キャラ用の装飾アイコン取得
        /// </summary>
        /// <param name="id">キャラID</param>
        /// <param name="role">鬼人間用ギフト判別用</param>
        /// <returns></returns>
        public Sprite GetCharaIcon(int id, CharaEquipRole role)
        {
            // Plain dictionary indexing: the id and role must already be cached by
            // UpdateCharaIconDic, or a KeyNotFoundException is thrown.
            return charaIconDic[id][role];
        }

        /// <summary>
        /// Releases every sprite load operation started by this manager, whether for item icons or
        /// character icons, when the component is destroyed.
        /// </summary>
        void OnDestroy()
        {
            foreach (var asset in m_Assets)
            {
                asset?.Release();
            }
        }
    }
}
