/*
 * Drives the dress-up sub page of character customization: a row of item slots, a reset slot,
 * category tabs (head, body, foot, weapon, other) and a sort control, all reading the same
 * CharaID, Role, CharaData and PossessionData from the base class. Initialize builds the tabs and
 * picks the first one, and OnChangeTab then stores the matching FieldUpdate* method in
 * FieldUpdateParts. Each redraw takes the owned items for that category, sorts them with the
 * delegate SortSettingUpdate picked, cuts one page, and fills the slots in order. IDs shown while
 * the page is active are collected so CheckNewTab can drop the tab's "new" mark and OnDestroy can
 * clear each item's new flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ChaseGame.Customize;
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame.Customize
{
    //現状を崩さないための中継ぎ、処理増える場合は手を入れる
    public class CustomizeSubUIDressUp : CustomizeUIFieldBase
    {

        /// <summary>
        /// Master lists of every head, body, foot, weapon and other item; all lookups by ID and all
        /// owned-item filters go through it.
        /// </summary>
        [SerializeField]
        private AccessaryScriptableObjs accessaryScriptableObjs;
        //キャラ着せ替えでアクセサリーをはずす時の、空の指定
        [SerializeField]
        private DressUpItemData resetButton;
        /// <summary>
        /// Fixed slots for one page; their count becomes PageItemCount, so a page never holds more
        /// items than there are slots.
        /// </summary>
        [SerializeField]
        DressUpItemData[] itemDataList;
        /// <summary>
        /// Indexed in the same order as the TargetDressParts enum, since CategoryTabInitialize
        /// casts each index to a category.
        /// </summary>
        [SerializeField]
        private DressUpTabData[] categoryList;
        /// <summary>
        /// Categories hidden when the role is Hito; hitoOnlyCategory below is the same list for the
        /// Oni role.
        /// </summary>
        [SerializeField]
        private CustomizeConstants.TargetDressParts[] oniOnlyCategory;
        [SerializeField]
        private CustomizeConstants.TargetDressParts[] hitoOnlyCategory;
        [SerializeField]
        private Animator animator;
        [SerializeField]
        private DressUpSort sortUI;


        /// <summary>
        /// Never null after CategoryTabInitialize; OnChangeTab reads it before replacing it, so it
        /// must be set first.
        /// </summary>
        private DressUpTabData m_tabSelected;
        /// <summary>
        /// IDs the player has actually seen on an active page; may hold duplicates, as each redraw
        /// appends the whole page again.
        /// </summary>
        private List<string> alreadyViewedItemList = new List<string>();
        /// <summary>
        /// IDs shown by the last redraw; if that redraw ran while inactive they wait here until
        /// SetActive(true) moves them over.
        /// </summary>
        private List<string> viewItemList = new List<string>();


        /// <summary>
        /// IDs flagged new across every category and both roles, built once per Initialize; the
        /// LINQ query is deferred, so it rechecks the new flags each time it is enumerated.
        /// </summary>
        private IEnumerable<string> requireNewItem;

        #region Sort

        /// <summary>
        /// One sort delegate per item type, all swapped together by SortSettingUpdate so every
        /// category uses the same sort type.
        /// </summary>
        Func<IEnumerable<CharaHeadAccParam>, bool, UserData.UserPossessionData, IEnumerable<CharaHeadAccParam>> HeadSort;
        Func<IEnumerable<CharaBodyParam>, bool, UserData.UserPossessionData, IEnumerable<CharaBodyParam>> BodySort;
        Func<IEnumerable<CharaFootParam>, bool, UserData.UserPossessionData, IEnumerable<CharaFootParam>> FootSort;
        Func<IEnumerable<CharaWeaponParam>, bool, UserData.UserPossessionData, IEnumerable<CharaWeaponParam>> WeaponSort;
        Func<IEnumerable<CharaOthersParam>, bool, UserData.UserPossessionData, IEnumerable<CharaOthersParam>> OtherSort;
        /// <summary>
        /// False when sortUI is missing, because null never equals UP; so the unreversed order is
        /// used.
        /// </summary>
        bool isSortReverse => sortUI?.Order == DressUpSort.SortOrderType.UP;

        /// <summary>
        /// Holds the redraw method of the current tab; it is null until OnChangeTab first runs, so
        /// the sort event must not fire before Initialize.
        /// </summary>
        Action<int, CustomizeConstants.DisplayRole, UserData.CharaCustomizeData, UserData.UserPossessionData> FieldUpdateParts;
        #endregion



        /// <summary>
        /// Subscribed once for the object's life: a sort change rebuilds the sort delegates and
        /// then redraws the current category with them.
        /// </summary>
        private void Awake()
        {
            sortUI.ChangeSortSettings += (DressUpSort sort) => {
                SortSettingUpdate(sort);
                FieldUpdateParts(CharaID, Role, CharaData, PossessionData);
            };
        }

        /// <summary>
        /// Skips the release when the page was never activated, leaving stored new flags untouched.
        /// </summary>
        private void OnDestroy()
        {
            if (!IsActivated)
            {
                return;
            }

            // Clears the new flag of every item seen on an active page, so those items are no
            // longer badged as new next time; a duplicate ID is simply released again.
            foreach (string id in alreadyViewedItemList)
            {
                PossessionData.ReleaseAccessaryNew(id);
            }
        }

        /// <summary>
        /// Order matters: PageItemCount must be set before the first tab change computes pages, and
        /// the view lists are cleared before the new-item set is rebuilt for this character.
        /// </summary>
        protected override void Initialize(UserData.CharaCustomizeData customizeData, UserData.UserPossessionData possessionData)
        {
            PageItemCount = itemDataList.Length;

            // Also runs OnChangeTab, so FieldUpdateParts and TotalItemCount are ready before any
            // redraw.
            CategoryTabInitialize(CharaID, Role);
            sortUI.Init();

            viewItemList.Clear();
            alreadyViewedItemList.Clear();
            requireNewItem = GetDressNewTotal(possessionData, CharaID);
            
        }


        /// <summary>
        /// Resets the sort control on leaving; the delegates are rebuilt from it on the next
        /// OnDataUpdate.
        /// </summary>
        protected override void OnExit()
        {
            sortUI.Init();
        }

        // UIで使う引数に別のonclickイベント追加したら認識されなくなった問題に対応
        protected override void RegisterModuleEvent(UiUpdateEvent uiEvent, UserDataUpdateEvent dataEvent)
        {
            // Acts only on a click of a slot that is enabled and not already selected, so repeat
            // clicks on the equipped item send nothing.
            resetButton.SetOutputEvent(data =>
            {
                if (!data.Selected && data.IsEnable)
                {
                    dataEvent.UpdateAccessary.Invoke(CharaID, Role, data.PartsType, data.ItemID);
                }
            });

            foreach (var item in itemDataList)
            {
                // Same guard as the reset slot, but each real equip change also adds one to the
                // COORDINATE_TAKE mission count; the reset slot does not count.
                item.SetOutputEvent(data =>
                {
                    if (!data.Selected && data.IsEnable)
                    {
                        dataEvent.UpdateAccessary.Invoke(CharaID, Role, data.PartsType, data.ItemID);

                        UserData.XrpcDataManager.Instance.MissionData.AddMissionTypeCount(MissionParam.MISSION_TYPE.COORDINATE_TAKE, 1);
                    }
                });
            }

            foreach (var tab in categoryList)
            {
                // Clicking the already selected tab does nothing; otherwise it plays the input
                // sound, switches category (resetting to page 1) and redraws.
                tab.SetOutputEvent(data =>

                {
                    if (!data.Selected && data.IsEnable)
                    {
                        UJKAudio.PlaySfx("SFX_SYS_INPUT2");
                        OnChangeTab(CharaID, Role,data);
                        OnPageUpdate();
                    }
                });
            }

            
        }
        //着せ替え画面のv表示関係のアクティブ状況。
        public override void SetActive(bool isActive)
        {
            // Visibility is pushed to every slot, the reset slot, the tabs and the sort control
            // together.
            base.SetActive(isActive);

            resetButton.IsActive = isActive;

            foreach (var itemdata in itemDataList)
            {
                itemdata.IsActive = isActive;
            }

            foreach (var tabdata in categoryList)
            {
                tabdata.IsActive = isActive;
            }
            sortUI.SetActive(isActive);

            // IDs drawn while hidden are counted as seen only once the page becomes visible; for
            // example a redraw of a, b while hidden leaves them in viewItemList until this moves
            // them.
            if (isActive)
            {
                alreadyViewedItemList.AddRange(viewItemList);
                viewItemList.Clear();
            }
        }

        /// <summary>
        /// Runs in a fixed order: sort delegates first, then tab enable state (which may fall back
        /// to the first tab), then a re-select of the current tab to recount items, and finally the
        /// redraw.
        /// </summary>
        protected override void OnDataUpdate()
        {
            SortSettingUpdate(sortUI);
            CategoryTabUpdate(CharaID, Role);
            // Selecting the same tab again leaves Page unchanged, so a data refresh keeps the
            // player on the current page.
            OnChangeTab(CharaID, Role, m_tabSelected);
            FieldUpdateParts.Invoke(CharaID, Role, CharaData, PossessionData);
        }


        //キャラ着せ替え、カテゴリタブの情報を更新: 初期化時や着せ替えの種類を判別するとき
        //フィールド描画関数を変更: サブページ変更のときに起動。
        //着せ替え画像リスト用意→クリックで着せ替え変更→再描画

        protected override bool CheckNewTab()
        {
            // True while any new ID is still unseen; for example new {a, b} and seen {a} leave
            // {b}, a count of 1, so the tab keeps its mark.
            return requireNewItem.Except(alreadyViewedItemList).Count() > 0;
        }

        #region Sort

        /// <summary>
        /// Each dictionary maps NAME and RECORD to the overload matching its item type, picked by
        /// the delegate type of the value; a sort type not listed throws KeyNotFoundException on
        /// lookup.
        /// </summary>
        private void SortSettingUpdate(DressUpSort sort)
        {
            var headDic = new Dictionary<DressUpSort.SortType, Func<IEnumerable<CharaHeadAccParam>, bool, UserData.UserPossessionData, IEnumerable<CharaHeadAccParam>>>()
            {
                { DressUpSort.SortType.NAME, NameSort},
                { DressUpSort.SortType.RECORD, RecordSort},
            };

            var bodyDic = new Dictionary<DressUpSort.SortType, Func<IEnumerable<CharaBodyParam>, bool, UserData.UserPossessionData, IEnumerable<CharaBodyParam>>>()
            {
                { DressUpSort.SortType.NAME, NameSort},
                { DressUpSort.SortType.RECORD, RecordSort},
            };

            var footDic = new Dictionary<DressUpSort.SortType, Func<IEnumerable<CharaFootParam>, bool, UserData.UserPossessionData, IEnumerable<CharaFootParam>>>()
            {
                { DressUpSort.SortType.NAME, NameSort},
                { DressUpSort.SortType.RECORD, RecordSort},
            };

            var weaponDic = new Dictionary<DressUpSort.SortType, Func<IEnumerable<CharaWeaponParam>, bool, UserData.UserPossessionData, IEnumerable<CharaWeaponParam>>>()
            {
                { DressUpSort.SortType.NAME, NameSort},
                { DressUpSort.SortType.RECORD, RecordSort},
            };

            var otherDic = new Dictionary<DressUpSort.SortType, Func<IEnumerable<CharaOthersParam>, bool, UserData.UserPossessionData, IEnumerable<CharaOthersParam>>>()
            {
                { DressUpSort.SortType.NAME, NameSort},
                { DressUpSort.SortType.RECORD, RecordSort},
            };

            // All five delegates are replaced at once, even though only the current category's one
            // is used by the next redraw.
            HeadSort = headDic[sort.Type];
            BodySort = bodyDic[sort.Type];
            FootSort = footDic[sort.Type];
            WeaponSort = weaponDic[sort.Type];
            OtherSort = otherDic[sort.Type];
        }

        #endregion

        // カテゴリータブの情報を持っておく
        private void CategoryTabInitialize(int charaID, CustomizeConstants.DisplayRole role)
        {
            // Only the HEAD tab starts selected; every tab's enable state comes from the character
            // and role.
            var firstCategory = CustomizeConstants.TargetDressParts.HEAD;
            for (int index = 0; index < categoryList.Length; index++)
            {
                // Relies on tab index matching enum value, so tab 0 is HEAD, tab 1 BODY and so on.
                var category = (CustomizeConstants.TargetDressParts)index;
                categoryList[index].SetData(category, category == firstCategory, CheckCategoryEnable(charaID, role, category));
            }

            // Must be set before OnChangeTab, which reads the previous tab to clear its selection.
            m_tabSelected = categoryList[0];
            CategoryTabUpdate(charaID, role);
            OnChangeTab(charaID, role, m_tabSelected);
        }

        private void OnChangeTab(int charaID, CustomizeConstants.DisplayRole role, DressUpTabData target)
        {
            // Clears the old tab's selection before marking the new one, so the same tab passed
            // twice ends up selected.
            var preTab = m_tabSelected;
            m_tabSelected.Selected = false;
            m_tabSelected = target;
            m_tabSelected.Selected = true;

            // A real switch of category starts at page 1; for example going from page 3 of BODY to
            // FOOT shows FOOT page 1.
            if(preTab != target)
            {
                Page = 1;
            }

            // Each case plays the category's animator trigger, chooses its redraw method and
            // counts all its owned items so the base class can size the pages; animator may be
            // absent.
            switch (target.PartsType)
            {
                case CustomizeConstants.TargetDressParts.HEAD:
                    animator?.SetTrigger("head");
                    FieldUpdateParts = FieldUpdateHead;
                    TotalItemCount = GetHeadTotal(PossessionData, CharaID, Role).Count();
                    break;
                case CustomizeConstants.TargetDressParts.BODY:
                    animator?.SetTrigger("body");
                    FieldUpdateParts = FieldUpdateBody;
                    TotalItemCount = GetBodyTotal(PossessionData, CharaID, Role).Count();
                    break;
                case CustomizeConstants.TargetDressParts.FOOT:
                    animator?.SetTrigger("foot");
                    FieldUpdateParts = FieldUpdateFoot;
                    TotalItemCount = GetFootTotal(PossessionData, CharaID, Role).Count();
                    break;
                case CustomizeConstants.TargetDressParts.WEAPON:
                    animator?.SetTrigger("weapon");
                    FieldUpdateParts = FieldUpdateWeapon;
                    // Weapons are counted without the role, since GetWeaponTotal always uses Oni.
                    TotalItemCount = GetWeaponTotal(PossessionData, CharaID).Count();
                    break;
                case CustomizeConstants.TargetDressParts.OTHER:
                    animator?.SetTrigger("others");
                    FieldUpdateParts = FieldUpdateOther;
                    TotalItemCount = GetOtherTotal(PossessionData, CharaID, Role).Count();
                    break;
            }
        }

        private void CategoryTabUpdate(int charaID, CustomizeConstants.DisplayRole role)
        {
            //現在のタブが表示されいないです。
            if (!CheckCategoryEnable(charaID, role, m_tabSelected.PartsType))
            {
                // Falls back to the first tab (HEAD), which CheckCategoryEnable allows even for an
                // unavailable character, and redraws so no hidden category stays on screen.
                OnChangeTab(charaID, role, categoryList[0]);
                OnPageUpdate();
            }

            foreach (var category in categoryList)
            {
                // Enable flags are refreshed after any fallback, for every tab.
                category.IsEnable = CheckCategoryEnable(charaID, role, category.PartsType);
            }
        }

        /// <summary>
        /// Pipeline: owned head items, sorted by the chosen delegate, cut to the current page by
        /// InPage; the equipped item is found once and compared by ID to mark the selected slot.
        /// </summary>
        private void FieldUpdateHead(int charaID, CustomizeConstants.DisplayRole role, UserData.CharaCustomizeData charaData, UserData.UserPossessionData possessionData)
        {
            var source = InPage(HeadSort(GetHeadTotal(possessionData, charaID, role), isSortReverse, possessionData));
            var equip = GetEquipHead(charaData, charaID, role);

            int index = 0;
            viewItemList.Clear();
            foreach (var head in source)
            {
                // The new badge shows when the ID is in the new-item set, even after it has been
                // seen; only CheckNewTab looks at what was seen.
                itemDataList[index].SetData(head, CustomizeConstants.TargetDressParts.HEAD, head.id == equip.id, IsActive, requireNewItem.Any(x => x == head.id));
                viewItemList.Add(head.id);
                index++;
            }

            // Only an active page counts as seen; while inactive the IDs wait in viewItemList for
            // SetActive.
            if (IsActive)
            {
                alreadyViewedItemList.AddRange(viewItemList);
            }

            //不要そうだけど、ページ描画が変わった時の描画のため
            for (int i = index; i < itemDataList.Length; i++)
            {
                // Slots past the last item are disabled; for example 8 slots and 5 items on the
                // last page disable slots 5 to 7.
                itemDataList[i].SetDisable();
            }
            // The reset slot always shows the role's default head, never selected and never new.
            resetButton.SetData(GetHeadDefault(charaID, role), CustomizeConstants.TargetDressParts.HEAD, false, IsActive, false);
        }

        /// <summary>
        /// Same pipeline as FieldUpdateHead for body items: sort, page, mark the equipped slot,
        /// record seen IDs, disable the rest and set the reset slot to the default body.
        /// </summary>
        private void FieldUpdateBody(int charaID, CustomizeConstants.DisplayRole role, UserData.CharaCustomizeData charaData, UserData.UserPossessionData possessionData)
        {
            var source = InPage(BodySort(GetBodyTotal(possessionData, charaID, role), isSortReverse, possessionData));
            var equip = GetEquipBody(charaData, charaID, role);

            int index = 0;
            viewItemList.Clear();
            foreach (var body in source)
            {
                itemDataList[index].SetData(body, CustomizeConstants.TargetDressParts.BODY, body.id == equip.id, IsActive, requireNewItem.Any(x => x == body.id));
                viewItemList.Add(body.id);
                index++;
            }

            if (IsActive)
            {
                alreadyViewedItemList.AddRange(viewItemList);
            }

            //不要そうだけど、ページ描画が変わった時の描画のため
            for (int i = index; i < itemDataList.Length; i++)
            {
                itemDataList[i].SetDisable();
            }
            resetButton.SetData(GetBodyDefault(charaID,role), CustomizeConstants.TargetDressParts.BODY, false, IsActive, false);
        }

        /// <summary>
        /// Same pipeline as FieldUpdateHead for foot items, with the default foot item in the reset
        /// slot.
        /// </summary>
        private void FieldUpdateFoot(int charaID, CustomizeConstants.DisplayRole role, UserData.CharaCustomizeData charaData, UserData.UserPossessionData possessionData)
        {

            var source = InPage(FootSort(GetFootTotal(possessionData, charaID, role), isSortReverse, possessionData));
            var equip = GetEquipFoot(charaData, charaID, role);

            int index = 0;
            viewItemList.Clear();
            foreach (var foot in source)
            {
                itemDataList[index].SetData(foot, CustomizeConstants.TargetDressParts.FOOT, foot.id == equip.id, IsActive, requireNewItem.Any(x => x == foot.id));
                viewItemList.Add(foot.id);
                index++;
            }

            if (IsActive)
            {
                alreadyViewedItemList.AddRange(viewItemList);
            }

            //不要そうだけど、ページ描画が変わった時の描画のため
            for (int i = index; i < itemDataList.Length; i++)
            {
                itemDataList[i].SetDisable();
            }
            resetButton.SetData(GetFootDefault(charaID, role), CustomizeConstants.TargetDressParts.FOOT, false, IsActive, false);
        }

        /// <summary>
        /// Same pipeline for weapons; the owned list is always the Oni one, whatever role is
        /// passed.
        /// </summary>
        private void FieldUpdateWeapon(int charaID, CustomizeConstants.DisplayRole role, UserData.CharaCustomizeData charaData, UserData.UserPossessionData possessionData)
        {
            var source = InPage(WeaponSort(GetWeaponTotal(possessionData, charaID), isSortReverse, possessionData));
            var equip = GetEquipWeapon(charaData, charaID, role);

            int index = 0;
            viewItemList.Clear();
            foreach (var weapon in source)
            {
                itemDataList[index].SetData(weapon, CustomizeConstants.TargetDressParts.WEAPON, weapon.id == equip.id, IsActive, requireNewItem.Any(x => x == weapon.id));
                viewItemList.Add(weapon.id);
                index++;
            }

            if (IsActive)
            {
                alreadyViewedItemList.AddRange(viewItemList);
            }

            //不要そうだけど、ページ描画が変わった時の描画のため
            for (int i = index; i < itemDataList.Length; i++)
            {
                itemDataList[i].SetDisable();
            }
            resetButton.SetData(GetWeaponDefault(charaID, role), CustomizeConstants.TargetDressParts.WEAPON, false, IsActive, false);
        }

        /// <summary>
        /// Same pipeline for the other category, with the role's default other item in the reset
        /// slot.
        /// </summary>
        private void FieldUpdateOther(int charaID, CustomizeConstants.DisplayRole role, UserData.CharaCustomizeData charaData, UserData.UserPossessionData possessionData)
        {
            var source = InPage(OtherSort(GetOtherTotal(possessionData, charaID, role), isSortReverse, possessionData));
            var equip = GetEquipOther(charaData, charaID,role);

            int index = 0;
            viewItemList.Clear();
            foreach (var other in source)
            {
                itemDataList[index].SetData(other,CustomizeConstants.TargetDressParts.OTHER, other.id == equip.id, IsActive, requireNewItem.Any(x => x == other.id));
                viewItemList.Add(other.id);
                index++;
            }

            if (IsActive)
            {
                alreadyViewedItemList.AddRange(viewItemList);
            }

            //不要そうだけど、ページ描画が変わった時の描画のため
            for (int i = index; i < itemDataList.Length; i++)
            {
                itemDataList[i].SetDisable();
            }
            resetButton.SetData(GetOthersDefault(charaID, role), CustomizeConstants.TargetDressParts.OTHER, false, IsActive, false);
        }


        #region Head
        private CharaHeadAccParam GetHead(string id)
        {
            return accessaryScriptableObjs.CharaHeadItemList.FindById(id);
        }

        /// <summary>
        /// Reads the character's master record and takes the Hito default ID for Hito and the Oni
        /// default ID for any other role.
        /// </summary>
        public CharaHeadAccParam GetHeadDefault(int charaID, CustomizeConstants.DisplayRole role)
        {
            var id = role == CustomizeConstants.DisplayRole.Hito ?
                        MasterDataManager.GetInstance().CharaData.GetCharaData(charaID).defaultHitoHeadAccID :
                        MasterDataManager.GetInstance().CharaData.GetCharaData(charaID).defaultOniHeadAccID;

            return GetHead(id);
        }

        /// <summary>
        /// Reads the player's saved head ID for the role; a role that is neither Hito nor Oni gets
        /// the default instead.
        /// </summary>
        private CharaHeadAccParam GetEquipHead(UserData.CharaCustomizeData data, int chara, CustomizeConstants.DisplayRole role)
        {
            switch (role)
            {
                case CustomizeConstants.DisplayRole.Hito:
                    return GetHead(data.GetCharaData(chara).HitoHeadAccessaryId);
                case CustomizeConstants.DisplayRole.Oni:
                    return GetHead(data.GetCharaData(chara).OniHeadAccessaryId);
            }

            return GetHeadDefault(chara, role);
        }

        /// <summary>
        /// A character not open to dress-up for this role gets a one-item list with only its
        /// default, so the page still has one slot to show.
        /// </summary>
        private IEnumerable<CharaHeadAccParam> GetHeadTotal(UserData.UserPossessionData data, int chara, CustomizeConstants.DisplayRole role)
        {
            //選択不可能キャラなら、デフォルトのアイテムだけ判定。
            if (!CheckAbailable(chara, role))
            {
                var list = new List<CharaHeadAccParam>(1);
                list.Add(GetHeadDefault(chara, role));
                return list;
            }

            return accessaryScriptableObjs.CharaHeadItemList.WherePossession(accessaryScriptableObjs.CharaHeadItemEquipList, data, chara, DisplayRoleUtil.ConvertGameRole(role));
        }

        /// <summary>
        /// Unreversed order is ascending by phonetic; reversed is descending.
        /// </summary>
        IEnumerable<CharaHeadAccParam> NameSort(IEnumerable<CharaHeadAccParam> source, bool isReverse, UserData.UserPossessionData data)
        {
            return isReverse ? source.OrderByDescending(x => x.phonetic) : source.OrderBy(x => x.phonetic);
        }

        /// <summary>
        /// Unreversed puts the largest acquisition-time value first, and reversed the smallest
        /// first, the reverse of the NameSort pattern.
        /// </summary>
        IEnumerable<CharaHeadAccParam> RecordSort(IEnumerable<CharaHeadAccParam> source, bool isReverse, UserData.UserPossessionData data)
        {
            return isReverse ? source.OrderBy(x => data.GetAccessaryPossessionGetTime(x.id)) : source.OrderByDescending(x => data.GetAccessaryPossessionGetTime(x.id));
        }
        #endregion

        #region Body
        private CharaBodyParam GetBody(string id)
        {
            return accessaryScriptableObjs.CharaBodyItemList.FindById(id);
        }

        /// <summary>
        /// Picks the Hito or Oni default body ID from master data, as GetHeadDefault does for
        /// heads.
        /// </summary>
        public CharaBodyParam GetBodyDefault(int charaID, CustomizeConstants.DisplayRole role)
        {
            var id = role == CustomizeConstants.DisplayRole.Hito ?
                        MasterDataManager.GetInstance().CharaData.GetCharaData(charaID).defaultHitoBodyAccID :
                        MasterDataManager.GetInstance().CharaData.GetCharaData(charaID).defaultOniBodyAccID;

            return GetBody(id);
        }

        /// <summary>
        /// Saved body ID for Hito or Oni; any other role gets the default body.
        /// </summary>
        private CharaBodyParam GetEquipBody(UserData.CharaCustomizeData data, int chara, CustomizeConstants.DisplayRole role)
        {
            switch (role)
            {
                case CustomizeConstants.DisplayRole.Hito:
                    return GetBody(data.GetCharaData(chara).HitoBodyAccessaryId);
                case CustomizeConstants.DisplayRole.Oni:
                    return GetBody(data.GetCharaData(chara).OniBodyAccessaryId);
            }

            return GetBodyDefault(chara, role);
        }

        /// <summary>
        /// One-item list holding the default body when the character is not available for the role,
        /// otherwise the owned body items for it.
        /// </summary>
        private IEnumerable<CharaBodyParam> GetBodyTotal(UserData.UserPossessionData data, int chara, CustomizeConstants.DisplayRole role)
        {
            //選択不可能キャラなら、デフォルトのアイテムだけ判定。
            if (!CheckAbailable(chara, role))
            {
                
                var list = new List<CharaBodyParam>(1);
                list.Add(GetBodyDefault(chara, role));
                return list;
            }

            return accessaryScriptableObjs.CharaBodyItemList.WherePossession(accessaryScriptableObjs.CharaBodyItemEquipList, data, chara, DisplayRoleUtil.ConvertGameRole(role));
        }

        IEnumerable<CharaBodyParam> NameSort(IEnumerable<CharaBodyParam> source, bool isReverse, UserData.UserPossessionData data)
        {
            return isReverse ? source.OrderByDescending(x => x.phonetic) : source.OrderBy(x => x.phonetic);
        }

        IEnumerable<CharaBodyParam> RecordSort(IEnumerable<CharaBodyParam> source, bool isReverse, UserData.UserPossessionData data)
        {
            return isReverse ? source.OrderBy(x => data.GetAccessaryPossessionGetTime(x.id)) : source.OrderByDescending(x => data.GetAccessaryPossessionGetTime(x.id));
        }
        #endregion

        #region Foot
        private CharaFootParam GetFoot(string id)
        {
            return accessaryScriptableObjs.CharaFootItemList.FindById(id);
        }
        /// <summary>
        /// Picks the Hito or Oni default foot ID from master data.
        /// </summary>
        public CharaFootParam GetFootDefault(int charaID, CustomizeConstants.DisplayRole role)
        {
            var id = role == CustomizeConstants.DisplayRole.Hito ?
                        MasterDataManager.GetInstance().CharaData.GetCharaData(charaID).defaultHitoFootAccID :
                        MasterDataManager.GetInstance().CharaData.GetCharaData(charaID).defaultOniFootAccID;

            return GetFoot(id);
        }

        /// <summary>
        /// Saved foot ID for Hito or Oni; any other role gets the default foot.
        /// </summary>
        private CharaFootParam GetEquipFoot(UserData.CharaCustomizeData data, int chara, CustomizeConstants.DisplayRole role)
        {
            switch (role)
            {
                case CustomizeConstants.DisplayRole.Hito:
                    return GetFoot(data.GetCharaData(chara).HitoFootAccessaryId);
                case CustomizeConstants.DisplayRole.Oni:
                    return GetFoot(data.GetCharaData(chara).OniFootAccessaryId);
            }

            return GetFootDefault(chara, role);
        }

        /// <summary>
        /// One-item list holding the default foot when the character is not available for the role,
        /// otherwise the owned foot items for it.
        /// </summary>
        private IEnumerable<CharaFootParam> GetFootTotal(UserData.UserPossessionData data, int chara, CustomizeConstants.DisplayRole role)
        {
            //選択不可能キャラなら、デフォルトのアイテムだけ判定。
            if (!CheckAbailable(chara, role))
            {
                var list = new List<CharaFootParam>(1);
                list.Add(GetFootDefault(chara, role));
                return list;
            }

            return accessaryScriptableObjs.CharaFootItemList.WherePossession(accessaryScriptableObjs.CharaFootItemEquipList, data, chara, DisplayRoleUtil.ConvertGameRole(role));
        }

        IEnumerable<CharaFootParam> NameSort(IEnumerable<CharaFootParam> source, bool isReverse, UserData.UserPossessionData data)
        {
            return isReverse ? source.OrderByDescending(x => x.phonetic) : source.OrderBy(x => x.phonetic);
        }

        IEnumerable<CharaFootParam> RecordSort(IEnumerable<CharaFootParam> source, bool isReverse, UserData.UserPossessionData data)
        {
            return isReverse ? source.OrderBy(x => data.GetAccessaryPossessionGetTime(x.id)) : source.OrderByDescending(x => data.GetAccessaryPossessionGetTime(x.id));
        }
        #endregion

        #region Weapon
        private CharaWeaponParam GetWeapon(string id)
        {
            return accessaryScriptableObjs.CharaWeaponItemList.FindById(id);
        }

        /// <summary>
        /// The role argument is not read: the Oni default weapon ID is used for every role.
        /// </summary>
        public CharaWeaponParam GetWeaponDefault(int charaID, CustomizeConstants.DisplayRole role)
        {
            var id = MasterDataManager.GetInstance().CharaData.GetCharaData(charaID).defaultOniWeaponAccID;
            return GetWeapon(id);
        }

        /// <summary>
        /// Only the Oni role reads the saved weapon; every other role gets the default weapon.
        /// </summary>
        private CharaWeaponParam GetEquipWeapon(UserData.CharaCustomizeData data, int chara, CustomizeConstants.DisplayRole role)
        {
            if (CustomizeConstants.DisplayRole.Oni == role)
            {
                return GetWeapon(data.GetCharaData(chara).weaponAccessaryId);
            }

            return GetWeaponDefault(chara, role);
        }

        /// <summary>
        /// Role is fixed to Oni for both the availability check and the owned-items filter, which
        /// takes no role.
        /// </summary>
        private IEnumerable<CharaWeaponParam> GetWeaponTotal(UserData.UserPossessionData data, int chara)
        {
            var role = CustomizeConstants.DisplayRole.Oni;
            //選択不可能キャラなら、デフォルトのアイテムだけ判定。
            if (!CheckAbailable(chara, role))
            {
                var list = new List<CharaWeaponParam>(1);
                list.Add(GetWeaponDefault(chara, role));
                return list;
            }

            return accessaryScriptableObjs.CharaWeaponItemList.WherePossession(accessaryScriptableObjs.CharaWeaponItemEquipList, data, chara);
        }

        IEnumerable<CharaWeaponParam> NameSort(IEnumerable<CharaWeaponParam> source, bool isReverse, UserData.UserPossessionData data)
        {
            // Only the descending branch passes StringComparer.Ordinal; the ascending branch uses
            // the default string comparer.
            return isReverse ? source.OrderByDescending(x => x.phonetic, StringComparer.Ordinal) : source.OrderBy(x => x.phonetic);
        }

        IEnumerable<CharaWeaponParam> RecordSort(IEnumerable<CharaWeaponParam> source, bool isReverse, UserData.UserPossessionData data)
        {
            return isReverse ? source.OrderBy(x => data.GetAccessaryPossessionGetTime(x.id)) : source.OrderByDescending(x => data.GetAccessaryPossessionGetTime(x.id));
        }
        #endregion

        #region Other
        private CharaOthersParam GetOther(string id)
        {
            return accessaryScriptableObjs.CharaOthersItemList.FindById(id);
        }
        /// <summary>
        /// Picks the Hito or Oni default other ID from master data.
        /// </summary>
        public CharaOthersParam GetOthersDefault(int charaID, CustomizeConstants.DisplayRole role)
        {
            var id = role == CustomizeConstants.DisplayRole.Hito ?
            MasterDataManager.GetInstance().CharaData.GetCharaData(charaID).defaultHitoOthersAccID :
            MasterDataManager.GetInstance().CharaData.GetCharaData(charaID).defaultOniOthersAccID;

            return GetOther(id);
        }

        /// <summary>
        /// Saved other ID for Hito or Oni; any other role gets the default other item.
        /// </summary>
        private CharaOthersParam GetEquipOther(UserData.CharaCustomizeData data, int chara, CustomizeConstants.DisplayRole role)
        {
            switch (role)
            {
                case CustomizeConstants.DisplayRole.Hito:
                    return GetOther(data.GetCharaData(chara).HitoOthersAccessaryId);
                case CustomizeConstants.DisplayRole.Oni:
                    return GetOther(data.GetCharaData(chara).OniOthersAccessaryId);
            }

            return GetOthersDefault(chara, role);
        }

        /// <summary>
        /// One-item list holding the default other item when the character is not available for the
        /// role, otherwise the owned other items for it.
        /// </summary>
        private IEnumerable<CharaOthersParam> GetOtherTotal(UserData.UserPossessionData data, int chara, CustomizeConstants.DisplayRole role)
        {
            //選択不可能キャラなら、デフォルトのアイテムだけ判定。
            if (!CheckAbailable(chara, role))
            {
                var list = new List<CharaOthersParam>(1);
                list.Add(GetOthersDefault(chara, role));
                return list;
            }

            return accessaryScriptableObjs.CharaOthersItemList.WherePossession(accessaryScriptableObjs.CharaOthersItemEquipList, data, chara, DisplayRoleUtil.ConvertGameRole(role));
        }


        IEnumerable<CharaOthersParam> NameSort(IEnumerable<CharaOthersParam> source, bool isReverse, UserData.UserPossessionData data)
        {
            return isReverse ? source.OrderByDescending(x => x.phonetic) : source.OrderBy(x => x.phonetic);
        }

        IEnumerable<CharaOthersParam> RecordSort(IEnumerable<CharaOthersParam> source, bool isReverse, UserData.UserPossessionData data)
        {
            return isReverse ? source.OrderBy(x => data.GetAccessaryPossessionGetTime(x.id)) : source.OrderByDescending(x => data.GetAccessaryPossessionGetTime(x.id));
        }
        #endregion

        bool CheckAbailable(int charaID, CustomizeConstants.DisplayRole role)
        {
            // Maps the display role to the game role before asking master data whether this
            // character can be dressed up in it.
            return MasterDataManager.GetInstance().CharaData.CheckAvailableCustomizeDressUp(charaID, DisplayRoleUtil.ConvertGameRole(role));
        }

        bool CheckCategoryEnable(int charaID, CustomizeConstants.DisplayRole role, CustomizeConstants.TargetDressParts parts)
        {
            // An unavailable character keeps only the HEAD tab, which its one default item fills.
            if (!CheckAbailable(charaID, role))
            {
                return CustomizeConstants.TargetDressParts.HEAD == parts;
            }

            // A Hito loses any oni-only category and an Oni any hito-only category; a role that is
            // neither keeps all of them.
            if (role == CustomizeConstants.DisplayRole.Hito)
            {
                foreach (var item in oniOnlyCategory)
                {
                    if (item == parts)
                    {
                        return false;
                    }
                }
            }
            else if (role == CustomizeConstants.DisplayRole.Oni)
            {
                foreach (var item in hitoOnlyCategory)
                {
                    if (item == parts)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Joins the new IDs of all five categories for both roles with Union, dropping duplicates
        /// and null items; the result is deferred, so the new flags are reread each time it is
        /// enumerated.
        /// </summary>
        IEnumerable<string> GetDressNewTotal(UserData.UserPossessionData data, int charaID)
        {
            var newIdList = GetHeadTotal(data, charaID,CustomizeConstants.DisplayRole.Hito).Where(x => x != null && data.IsAccessaryNew(x.id)).Select(x => x.id);
            newIdList = GetHeadTotal(data, charaID, CustomizeConstants.DisplayRole.Oni).Where(x => x != null && data.IsAccessaryNew(x.id)).Select(x => x.id).Union(newIdList);
            newIdList = GetBodyTotal(data, charaID, CustomizeConstants.DisplayRole.Hito).Where(x => x != null && data.IsAccessaryNew(x.id)).Select(x => x.id).Union(newIdList);
            newIdList = GetBodyTotal(data, charaID, CustomizeConstants.DisplayRole.Oni).Where(x => x != null && data.IsAccessaryNew(x.id)).Select(x => x.id).Union(newIdList);
            newIdList = GetFootTotal(data, charaID, CustomizeConstants.DisplayRole.Hito).Where(x => x != null && data.IsAccessaryNew(x.id)).Select(x => x.id).Union(newIdList);
            newIdList = GetFootTotal(data, charaID, CustomizeConstants.DisplayRole.Oni).Where(x => x != null && data.IsAccessaryNew(x.id)).Select(x => x.id).Union(newIdList);
            // Weapons are added once, since their list ignores the role.
            newIdList = GetWeaponTotal(data, charaID).Where(x => x != null && data.IsAccessaryNew(x.id)).Select(x => x.id).Union(newIdList);
            newIdList = GetOtherTotal(data, charaID, CustomizeConstants.DisplayRole.Hito).Where(x => x != null && data.IsAccessaryNew(x.id)).Select(x => x.id).Union(newIdList);
            newIdList = GetOtherTotal(data, charaID, CustomizeConstants.DisplayRole.Oni).Where(x => x != null && data.IsAccessaryNew(x.id)).Select(x => x.id).Union(newIdList);

            return newIdList;
        }

    }
}
