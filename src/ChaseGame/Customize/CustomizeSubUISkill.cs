/*
 * Shows one page of the owned skills for the current character, marks which one is equipped and
 * which are new, and reports clicks as skill changes. Initialize sizes the pages from the slot
 * array and captures the new-skill query. Each refresh from the base class lands in FieldUpdate,
 * which fills the slots and shows the equipped skill in its own display. Skills shown while the
 * view is visible go into alreadyViewedItemList; CheckNewTab subtracts that list from the new set,
 * and OnDestroy uses it to clear their new flags.
 */
using ChaseGame.UserData;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ChaseGame.Customize
{
    /// <summary>
    /// カスタマイズスキル設定用 UI
    /// </summary>
    public class CustomizeSubUISkill : CustomizeUIFieldBase
    {
        /// <summary>
        /// スキル情報取得用 ScriptableObject
        /// </summary>
        [SerializeField, Tooltip("スキル情報取得用 ScriptableObject")]
        private AccessaryScriptableObjs accessoryScriptableObjs = null;

        /// <summary>
        /// ビューに表示する対象リスト配列
        /// </summary>
        [SerializeField, Tooltip("ビューに表示する対象リスト配列")]
        private SkillSettingItemData[] itemDataList;

        /// <summary>
        /// 編成しているスキル表示用
        /// </summary>
        [SerializeField, Tooltip("編成しているスキル表示用")]
        private SkillSettingItemData customizeData;

        /// <summary>
        /// 一度ビューに表示したアイテムIDリスト
        /// </summary>
        private List<SkillDataParam> alreadyViewedItemList = new List<SkillDataParam>();

        /// <summary>
        /// Skills placed in slots by the latest FieldUpdate. If the view was hidden at that time,
        /// they wait here until SetActive(true) moves them into alreadyViewedItemList.
        /// </summary>
        private List<SkillDataParam> viewItemList = new List<SkillDataParam>();

        /// <summary>
        /// 新アイテムが存在する部分一覧
        /// </summary>
        IEnumerable<SkillDataParam> requireNewItem;

        private void Awake()
        {
        }

        private void OnDestroy()
        {
            // Nothing can have been viewed unless the view was shown at least once, so new flags
            // are left untouched.
            if (!IsActivated)
                return;

            foreach (var alreadyViewedSkillID in alreadyViewedItemList)
                PossessionData.ReleaseSkillNew(alreadyViewedSkillID.skillID);

        }

        protected override void Initialize(CharaCustomizeData customizeData, UserPossessionData possessionData)
        {
            // One page holds exactly as many skills as there are slots, so InPage never yields
            // more items than FieldUpdate can place.
            PageItemCount = itemDataList.Length;
            var whereItemList = GetSkillTotal(possessionData);
            TotalItemCount = whereItemList.Count();
            viewItemList.Clear();
            alreadyViewedItemList.Clear();
            // The Where is deferred, so IsSkillNew is asked again each time requireNewItem is
            // enumerated, against the possession data given here.
            requireNewItem = WhereNewItem(possessionData, whereItemList);
        }

        protected override void RegisterModuleEvent(UiUpdateEvent uiEvent, UserDataUpdateEvent dataEvent)
        {
            //選択したアイテムIDを送信
            foreach (var item in itemDataList)
            {
                item.SetOutputEvent((data) =>
                {
                    // Clicking the already selected skill or a disabled slot sends nothing.
                    if (!data.Selected && data.IsEnable)
                        dataEvent.UpdateSkill.Invoke(CharaID, data.ItemID);
                });
            }
        }

        public override void SetActive(bool isActive)
        {
            base.SetActive(isActive);
            foreach (var item in itemDataList)
                item.IsActive = isActive;
            customizeData.IsActive = isActive;
            if (isActive)
            {
                // Skills rendered while hidden count as viewed only once the view actually
                // appears.
                alreadyViewedItemList.AddRange(viewItemList);
                viewItemList.Clear();
            }
        }

        protected override void OnDataUpdate()
        {
            FieldUpdate(CharaID, CharaData, PossessionData);
        }

        protected override bool CheckNewTab()
        {
            // The tab keeps its new mark while any new skill has not yet been shown on a visible
            // page.
            return (requireNewItem.Except(alreadyViewedItemList).Count() > 0);
        }

        private void FieldUpdate(int charaID, CharaCustomizeData charaData, UserPossessionData possessionData)
        {
            var skillTotalList = InPage(GetSkillTotal(possessionData));

            var equipSkillData = GetEquipSkill(charaData, charaID);
            var skillCount = 0;
            viewItemList.Clear();
            foreach (SkillDataParam item in skillTotalList)
            {
                // Slots are filled in page order. The equipped flag compares skill IDs, and the
                // new flag checks membership in the deferred new-skill set.
                itemDataList[skillCount].SetData(item, possessionData.GetSkillLevel(item.skillID),
                    (equipSkillData.skillID == item.skillID),
                    requireNewItem.Contains(item));
                viewItemList.Add(item);
                skillCount++;
            }

            if (IsActive)
                alreadyViewedItemList.AddRange(viewItemList);

            // Example: 6 slots, 8 owned skills and page 2. InPage yields indices 6 and 7,
            // skillCount ends at 2, and slots 2 to 5 are disabled.
            for(int i=skillCount; i< itemDataList.Length; i++)
                itemDataList[i].SetDisable();
            customizeData.SetData(equipSkillData, possessionData.GetSkillLevel(equipSkillData.skillID),
                false, false);
        }

        private SkillDataParam GetSkill(int skillID)
        {
            return accessoryScriptableObjs.SkillDataTable.GetSkillData(skillID);
        }

        private SkillDataParam GetEquipSkill(CharaCustomizeData data, int charaID)
        {
            return GetSkill(data.GetSkillID(charaID));
        }

        private IEnumerable<SkillDataParam> GetSkillTotal(UserPossessionData data)
        {
            return accessoryScriptableObjs.SkillDataTable.WherePossession(data);
        }

        private IEnumerable<SkillDataParam> WhereNewItem(UserPossessionData data,
            IEnumerable<SkillDataParam> source)
        {
            return source.Where(x => data.IsSkillNew(x.skillID));
        }
    }
}
