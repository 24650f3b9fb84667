/*
 * Shared base for result-screen events: subclasses implement MainEvent and read the player info
 * and MVP flag stored by SetDatas. SplitID splits a reward item ID into a four-letter kind and a
 * number. That kind drives both granting the reward to the local XrpcDataManager stores in
 * GetRewardItem and choosing a sprite asset in GetItemSpriteOp. Each sprite load started here is
 * recorded in m_Assets and released, with the item icon pool, in OnDestroy, so the loads live as
 * long as this component.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using TMPro;

public abstract class ResultEventBase : MonoBehaviour
{
    private MasterDataManager dataMaster;
    protected enum ImgType
    {
        NONE,
        ITEM,
        ICOM
    }

    /// <summary>
    /// Load operations from GetItemSpriteOp, kept so OnDestroy can release each of them.
    /// </summary>
    private List<IAssetRelease> m_Assets = new List<IAssetRelease>();

    /// <summary>
    /// Shared with subclasses and disposed in OnDestroy.
    /// </summary>
    protected readonly ChaseGame.ItemIconPool m_itemIconPool = new ChaseGame.ItemIconPool();

    /// <summary>
    /// For an ID that BaseID recognises as an item, kind is the category string from
    /// ItemCategorySupport and intNumber is the item number. Any other ID yields an empty kind and
    /// 0, which GetRewardItem and GetItemSpriteOp treat as unknown and only log a warning for.
    /// </summary>
    protected void SplitID(in string stringId, out string kind, out int intNumber)
    {
        {
            if (dataMaster == null)
            {
                dataMaster = MasterDataManager.LoadMasterData();
            }
            if (BaseID.IsItemIdentifier(stringId))
            {
                kind = ItemCategorySupport.CategoryToString(BaseID.GetCategory(stringId));
                intNumber = BaseID.GetItemIdNo(stringId);
            }
            else
            {
                kind = "";
                intNumber = 0;
            }
        }
    }

    private int ChangeToIntId(string id)
    {
        return int.Parse(Regex.Replace(id, @"[^0-9]", "").TrimStart('0'));
    }

    /// <summary>
    /// Keeps only the digits of an ID, leading zeros included, so "ab012" becomes "012";
    /// GetItemSpriteOp uses this as the file-name suffix for accessory sprites.
    /// </summary>
    private string ChangeToPadingId(string id)
    {
        return Regex.Replace(id, @"[^0-9]", "");
    }

    /// <summary>
    /// Chooses the display hook from the first four characters of itemId, so the ID must be at
    /// least four characters long or Substring throws; categories not listed here call neither
    /// hook.
    /// </summary>
    protected void SelectActiveImg(string itemId)
    {
        var itemCategory = ItemCategorySupport.ToItemCategory(itemId.Substring(0, 4));
        switch (itemCategory)
        {
            case ItemCategory.Body:
            case ItemCategory.Estrella:
            case ItemCategory.Foot:
            case ItemCategory.Others:
            case ItemCategory.Weapon:
                SetActiveItemImage(); return;
            case ItemCategory.Frag:
            case ItemCategory.Skill:
            case ItemCategory.Ability:
            case ItemCategory.Gear:
            case ItemCategory.Chat:
            case ItemCategory.Consume:
                SetActiveIconImage(); return;
            default: return;
        }
    }
    /// <summary>
    /// Both hooks do nothing here; subclasses override them, and SelectActiveImg calls at most one
    /// per item.
    /// </summary>
    protected virtual void SetActiveItemImage() { }
    protected virtual void SetActiveIconImage() { }


    protected void GetRewardItems(List<RewardItemData> getReward)
    {
        foreach (var reward in getReward)
        {
            GetRewardItem(reward);
        }
    }

    /// <summary>
    /// Updates the local possession data for one reward by kind. Fragments, skills, abilities and
    /// consumables add item.Count. Accessories and chat entries are set with 0 and ignore Count,
    /// and gear always adds to the normal gear type.
    /// </summary>
    protected void GetRewardItem(RewardItemData item)
    {
        string kind = "";
        int intNumber = 0;
        SplitID(in item.ItemName, out kind, out intNumber);
        switch (kind)
        {
            case "FRAG":
                ChaseGame.UserData.XrpcDataManager.Instance.CharaCustomize.AddCharaFragment(intNumber, item.Count);
                break;
            case "BODY":
            case "HEAD":
            case "SHOE":
            case "OTHR":
            case "WEPN":
                ChaseGame.UserData.XrpcDataManager.Instance.PossessionData.SetAccessaryPossession(item.ItemName, 0);
                break;
            case "SKIL":
                ChaseGame.UserData.XrpcDataManager.Instance.PossessionData.IncreaseSkillLevel(intNumber, item.Count);
                break;
            case "ABIL":
                ChaseGame.UserData.XrpcDataManager.Instance.PossessionData.IncreaseAbilityLevel(intNumber, item.Count);
                // Master is marked only after the level increase, and only when the reward data
                // asks for it.
                if (item.IsMaster)
                {
                    ChaseGame.UserData.XrpcDataManager.Instance.PossessionData.SetAbilityMaster(intNumber);
                }
                break;
            case "CONS":
                ChaseGame.UserData.XrpcDataManager.Instance.PossessionData.IncreaseItemNum(item.ItemName, item.Count);
                break;
            case "GEAR":
                ChaseGame.UserData.XrpcDataManager.Instance.PossessionData.AddGear(ChaseGame.GameConstants.Gear.normalGear, item.Count);
                break;
            case "CHAT":
                ChaseGame.UserData.XrpcDataManager.Instance.PossessionData.SetChatPossession(intNumber, 0);
                break;
            default: Debug.LogWarning("指定した報酬は存在しません"); break;
        }
    }

    /// <summary>
    /// Returns a started sprite load for the item's icon. It returns null when the kind is unknown
    /// or an accessory ID is missing from master data, and logs the warning only for unknown kinds.
    /// </summary>
    protected ContentsAssetLoadOperator<Sprite> GetItemSpriteOp(string itemId)
    {
        var kind = "";
        var intNumber = 0;

        ContentsAssetLoadOperator<Sprite> op = null;

        // A fresh master data load on each call; this local hides the field that SplitID fills.
        var dataMaster = MasterDataManager.LoadMasterData();
        SplitID(in itemId, out kind, out intNumber);

        switch (kind)
        {
            case "BODY":
                var body = dataMaster.CharaBody.FindById(itemId);
                // A missing record, here as in the other accessory cases, breaks out of the switch
                // and reaches the final null return without a warning.
                if (body is not null)
                {
                    var path = string.Format("DressUpItem/Body/ui_dress_body_{0}.png", ChangeToPadingId(body.id));
                    op = ContentsAssetLoader.LoadUIAsset<Sprite>("GachaItem", path);
                    m_Assets.Add(op);
                    return op;
                }
                break;
            case "HEAD":
                var head = dataMaster.CharaHeadAcc.FindById(itemId);
                if (head is not null)
                {
                    var path = string.Format("DressUpItem/HeadAcc/ui_dress_headacc_{0}.png", ChangeToPadingId(head.id));
                    op = ContentsAssetLoader.LoadUIAsset<Sprite>("GachaItem", path);
                    m_Assets.Add(op);
                    return op;
                }
                break;
            case "SHOE":
                var foot = dataMaster.CharaFoot.FindById(itemId);
                if (foot is not null)
                {
                    var path = string.Format("DressUpItem/Shoes/ui_dress_shoes_{0}.png", ChangeToPadingId(foot.id));
                    op = ContentsAssetLoader.LoadUIAsset<Sprite>("GachaItem", path);
                    m_Assets.Add(op);
                    return op;
                }
                break;
            case "OTHR":
                var others = dataMaster.CharaOthers.FindById(itemId);
                if (others is not null)
                {
                    var path = string.Format("DressUpItem/Other/ui_dress_other_{0}.png", ChangeToPadingId(others.id));
                    op = ContentsAssetLoader.LoadUIAsset<Sprite>("GachaItem", path);
                    m_Assets.Add(op);
                    return op;
                }
                break;
            case "WEPN":
                var weapon = dataMaster.CharaWeapon.FindById(itemId);
                if (weapon is not null)
                {
                    var path = string.Format("DressUpItem/Weapon/ui_dress_weapon_{0}.png", ChangeToPadingId(weapon.id));
                    op = ContentsAssetLoader.LoadUIAsset<Sprite>("GachaItem", path);
                    m_Assets.Add(op);
                    return op;
                }
                break;
            case "FRAG":
                intNumber = BaseID.GetItemIdNo(itemId);
                // D3 pads the item number to three digits, so 7 gives Textures/ui_kakera_007.png.
                string fragPath = string.Format("Textures/ui_kakera_{0}.png", intNumber.ToString("D3"));
                op = ContentsAssetLoader.LoadUIAsset<Sprite>("GetCharacter", fragPath);
                m_Assets.Add(op);
                return op;
            case "SKIL":
                // Skill, ability, gear and chat rewards share generic icons, so their number is
                // not used here.
                string skilPath = "ui_generic_icon_skill.png";
                op = ContentsAssetLoader.LoadUIAsset<Sprite>("GenericIcon", skilPath);
                m_Assets.Add(op);
                return op;
            case "ABIL":
                string abilPath = "ui_generic_icon_ability.png";
                op = ContentsAssetLoader.LoadUIAsset<Sprite>("GenericIcon", abilPath);
                m_Assets.Add(op);
                return op;
            case "CONS":
                intNumber = BaseID.GetItemIdNo(itemId);
                // D8 pads to eight digits, so 42 gives ConsumeItem/ui_consume_00000042.png.
                string conPath = string.Format("ConsumeItem/ui_consume_{0}.png", intNumber.ToString("D8"));
                op = ContentsAssetLoader.LoadUIAsset<Sprite>("GachaItem", conPath);
                m_Assets.Add(op);
                return op;
            case "GEAR":
                string gearPath = "ui_generic_icon_gear.png";
                op = ContentsAssetLoader.LoadUIAsset<Sprite>("GenericIcon", gearPath);
                m_Assets.Add(op);
                return op;
            case "CHAT":
                string chatPath = "ui_generic_icon_chat.png";
                op = ContentsAssetLoader.LoadUIAsset<Sprite>("GenericIcon", chatPath);
                m_Assets.Add(op);
                return op;
            default: Debug.LogWarning("指定した報酬は存在しません"); break;
        }
        return null;
    }

    public abstract IEnumerator MainEvent();

    /// <summary>
    /// Stores the player info and MVP flag in the protected fields below for subclasses to use.
    /// </summary>
    public void SetDatas(IResultPlayerInfo info, bool mvp)
    {
        resultPlayerInfo = info;
        isMvp = mvp;
    }

    protected IResultPlayerInfo resultPlayerInfo;
    protected bool isMvp;

    /// <summary>
    /// One reward entry: Count defaults to 1 and IsMaster to false, and IsMaster matters only for
    /// ABIL rewards in GetRewardItem.
    /// </summary>
    protected struct RewardItemData
    {
        public string ItemName;
        public bool IsMaster;
        public int Count;
        public RewardItemData(string itemName, bool isMaster = false, int count = 1)
        {
            ItemName = itemName;
            IsMaster = isMaster;
            this.Count = count;
        }
    }
    /// <summary>
    /// Releases every load operation tracked in m_Assets, then clears the list and disposes the
    /// icon pool; overrides should call base so this cleanup still runs.
    /// </summary>
    protected virtual void OnDestroy()
    {
        foreach (var item in m_Assets)
        {
            item.Release();
        }
        m_Assets.Clear();
        m_itemIconPool.Dispose();
    }

}
