/*
 * Drives the ability customize tab: a paged list of abilities the character can equip, two
 * common-slot panels and one unique-slot panel. Initialize sets the page size and total count and
 * stores the query for new abilities, and OnDataUpdate rebuilds the whole field through
 * FieldUpdate from the ability equipped in each slot. Clicking a list item writes it into the
 * common slot held in m_SelectIndex, and clicking a slot panel moves that selection between
 * Common1 and Common2. Abilities shown while the tab is active build up in alreadyViewedItemList,
 * which clears the tab's new mark and, on destroy, releases their new flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ChaseGame.UserData;
using UnityEngine;

namespace ChaseGame.Customize
{
  public class CustomizeSubUIAbility : CustomizeUIFieldBase
    {
        [SerializeField]
        AccessaryScriptableObjs accessoryScriptableObjs;

        [SerializeField]
        AbilitySettingData[] itemDataList;

        [SerializeField] AbilitySettingData[] customizeDataList;

        [SerializeField]
        AbilitySettingData uniqueData;

        /// <summary>
        /// Built with a deferred Where, so IsAbilityNew is checked again every time the query is
        /// enumerated.
        /// </summary>
        private IEnumerable<AbilityParam> requireNewItem;

        enum AbilitySlot
        {
            /// <summary>
            /// Unique is 1, so Common1 is 2 and Common2 is 3; these ints are the slot numbers
            /// passed to UpdateAbility and GetAbilityID.
            /// </summary>
            Unique = 1,
            Common1,
            Common2
        }

        readonly AbilitySlot[] slotList = new []{AbilitySlot.Unique, AbilitySlot.Common1, AbilitySlot.Common2 };

        /// <summary>
        /// Its order matches customizeDataList: panel i shows and selects slotCommonList[i].
        /// </summary>
        readonly AbilitySlot[] slotCommonList = new[] { AbilitySlot.Common1, AbilitySlot.Common2 };

        /// <summary>
        /// Starts at Common1 and OnExit puts it back there.
        /// </summary>
        AbilitySlot m_SelectIndex = AbilitySlot.Common1;

        private List<AbilityParam> alreadyViewedItemList = new List<AbilityParam>();
        private List<AbilityParam> viewItemList = new List<AbilityParam>();

        private void Awake()
        {
        }

        private void OnDestroy()
        {
            // A tab that was never activated has no viewed items whose new flags need releasing.
            if (!IsActivated) return;

            foreach (var viewed in alreadyViewedItemList)
            {
                PossessionData.ReleaseAbilityNew(viewed.abilityID);
            }
        }

        protected override void Initialize(CharaCustomizeData customizeData, UserPossessionData possessionData)
        {
            PageItemCount = itemDataList.Length;

            IEnumerable<AbilityParam> tmp = GetAbilityTotal(possessionData, CharaID);
            TotalItemCount = tmp.Count();

            viewItemList.Clear();
            alreadyViewedItemList.Clear();
            // Stores the query rather than a snapshot of it.
            requireNewItem = WhereNewItem(possessionData, tmp);
        }

        protected override void OnExit()
        {
            m_SelectIndex = AbilitySlot.Common1;
        }

        protected override void RegisterModuleEvent(UiUpdateEvent uiEvent, UserDataUpdateEvent dataEvent)
        {
            foreach (AbilitySettingData data in itemDataList)
            {
                data.SetOutputEvent(abilityData =>
                {
                    // Disabled or already equipped abilities are ignored; otherwise the ability
                    // goes into whichever common slot is currently selected.
                    if (abilityData.IsEnable && !abilityData.Equipped)
                    {
                        dataEvent.UpdateAbility((int) CharaID, (int) m_SelectIndex, abilityData.ItemID);
                    }
                });
            }

            foreach (AbilitySettingData data in customizeDataList)
            {
                data.SetOutputEvent(abilityData =>
                {
                    // With two panels, clicking the unselected one flips the selection onto it,
                    // and clicking the selected one leaves it as is; either way the loop below
                    // redraws every panel's highlight.
                    if (abilityData.Selected == false)
                    {
                        switch (m_SelectIndex)
                        {
                            case AbilitySlot.Common1: m_SelectIndex = AbilitySlot.Common2; break;
                            case AbilitySlot.Common2: m_SelectIndex = AbilitySlot.Common1; break;
                            default: m_SelectIndex = AbilitySlot.Common1; break;
                        }
                        UJKAudio.PlaySfx("SFX_SYS_CURSOR1");
                    }

                    for(int index = 0; index < customizeDataList.Length; index++)
                    {
                        customizeDataList[index].Selected = m_SelectIndex == slotCommonList[index];
                    }
                });
            }
        }

        public override void SetActive(bool isActive)
        {
            base.SetActive(isActive);
            foreach (AbilitySettingData data in itemDataList)
            {
                data.IsActive = isActive;
            }

            foreach (AbilitySettingData data in customizeDataList)
            {
                data.IsActive = isActive;
            }

            // On activation, items already on screen count as viewed.
            if (isActive)
            {
                alreadyViewedItemList.AddRange(viewItemList);
                viewItemList.Clear();
            }
        }

        protected override void OnDataUpdate()
        {
            FieldUpdate(m_SelectIndex, CharaID, CharaData, PossessionData);
        }

        protected override bool CheckNewTab()
        {
            // The tab stays marked new while any new ability has not yet been shown while the tab
            // was active.
            return requireNewItem.Except(alreadyViewedItemList).Count() > 0;
        }

        private void FieldUpdate(AbilitySlot select, int charaID, CharaCustomizeData charaData, UserPossessionData possessionData)
        {
            IEnumerable<AbilityParam> source = GetAbilityTotal(possessionData, charaID);

            // The loop below indexes itemDataList directly, so this result must not hold more
            // items than there are list cells.
            IEnumerable<AbilityParam> result = this.InPage(source);

            Dictionary<AbilitySlot, AbilityParam> equip = GetEquipAbility(charaData, charaID);

            int index = 0;
            viewItemList.Clear();

            foreach (AbilityParam param in result)
            {
                // The equipped flag is true when the ability sits in any slot, the unique slot
                // included.
                itemDataList[index].SetData(
                    param, 
                    possessionData.GetAbilityLevel(param.abilityID), 
                    equip.Any(data => data.Value.abilityID == param.abilityID), 
                    false, 
                    requireNewItem.Contains(param));
                viewItemList.Add(param);
                index++;
            }

            // Items count as viewed only when drawn while the tab is active.
            if (IsActive)
            {
                alreadyViewedItemList.AddRange(viewItemList);
            }

            // Clears leftover cells; with 8 cells and 5 results, cells 5 to 7 are disabled.
            for (var i = index; i < itemDataList.Length; i++)
            {
                itemDataList[i].SetDisable();
            }

            for (int i = 0; i < customizeDataList.Length; i++)
            {
                // GetEquipAbility adds every slot, so this lookup and the Unique one below find
                // their key.
                var param = equip[slotCommonList[i]];

                customizeDataList[i].SetData(param, possessionData.GetAbilityLevel(param.abilityID), false, slotCommonList[i] == select, false);
            }

            var unique = equip[AbilitySlot.Unique];
            uniqueData.SetData(unique, possessionData.GetAbilityLevel(unique.abilityID), false, false, false);
        }

        private AbilityParam GetAbility(int abilityID)
        {
            return accessoryScriptableObjs.AbilityTable.GetAbilityData(abilityID);
        }

        //このキャラのスロット毎、装着してるアビリティのデータ
        private Dictionary<AbilitySlot, AbilityParam> GetEquipAbility(CharaCustomizeData data, int charaID)
        {
            // One entry per slot in slotList, each resolved from the ability ID the character has
            // in that slot.
            Dictionary<AbilitySlot, AbilityParam> result = new Dictionary<AbilitySlot, AbilityParam>();

            foreach (var slot in slotList)
            {
                result.Add(
                    slot, 
                    GetAbility(data.GetAbilityID(charaID, (int) slot)));
            }

            return result;
        }

        //キャラクターが装備出来るアビリティの全データ
        private IEnumerable<AbilityParam> GetAbilityTotal(UserPossessionData data, int charaID)
        {
            CharaDataParam characterParam = MasterDataManager.GetInstance().CharaData.GetCharaData(charaID);
            return accessoryScriptableObjs.AbilityTable.WherePossession(data, characterParam);
        }

        private IEnumerable<AbilityParam> WhereNewItem(UserPossessionData data, IEnumerable<AbilityParam> source)
        {
            return source.Where(x => data.IsAbilityNew(x.abilityID));
        }
    }
}
