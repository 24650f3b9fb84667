/*
 * Drives the BGM customize tab: a sorted, paged list of owned tracks, a reset entry and a player
 * plate showing the chosen track. Picking a track stores it with UserCustomize.SetSelectBGM, plays
 * it and refreshes the plate, and SelectedItem keeps the one highlighted cell so its highlight can
 * be cleared on the next pick. Menu music follows the tab: the equipped track plays on activation
 * and when the tab becomes visible while active, and the default track plays on deactivation and
 * exit. New marks work as in the ability tab, with tracks shown while active added to
 * alreadyViewedItemList and released on destroy.
 */
using System.Collections.Generic;
using System.Linq;
using ChaseGame.UserData;
using UnityEngine;

namespace ChaseGame.Customize
{
    public class CustomizeSubUIBGM : CustomizeUIFieldBase
    {
        [SerializeField]
        AccessaryScriptableObjs accessoryScriptableObjs;

        [SerializeField]
        BGMSettingItemData resetItem;

        [SerializeField]
        BGMSettingItemData[] itemDataList;

        [SerializeField]
        BGMSettingPlayerDisplay playerPlate;

        private IEnumerable<BGMItemParam> requireNewItem;
        private List<BGMItemParam> alreadyViewedItemList = new List<BGMItemParam>();
        private List<BGMItemParam> viewItemList = new List<BGMItemParam>();

        /// <summary>
        /// Null when the equipped track is not on the current page or after a reset.
        /// </summary>
        private BGMSettingItemData SelectedItem;

        private void Awake()
        {
        }

        private void OnDestroy()
        {
            if (!IsActivated) return;

            foreach (var viewed in alreadyViewedItemList)
            {
                PossessionData.ReleaseBGMNew(viewed.id);
            }
        }

        protected override void Initialize(CharaCustomizeData customizeData, UserPossessionData possessionData)
        {
            PageItemCount = itemDataList.Length;

            IEnumerable<BGMItemParam> tmp = GetBGMTotal(possessionData);
            TotalItemCount = tmp.Count();

            viewItemList.Clear();
            alreadyViewedItemList.Clear();
            requireNewItem = WhereNewItem(possessionData, tmp);
        }

        protected override void RegisterModuleEvent(UiUpdateEvent uiEvent, UserDataUpdateEvent dataEvent)
        {
            foreach (BGMSettingItemData data in itemDataList)
            {
                data.SetOutputEvent(bgmData =>
                {
                    // Clicks on the already highlighted cell or a disabled cell do nothing.
                    if (!bgmData.Selected && bgmData.IsEnable)
                    {
                        if (SelectedItem != null) { SelectedItem.Selected = false; }

                        SelectedItem = bgmData;
                        SelectedItem.Selected = true;
                        UserCustomize.SetSelectBGM(SelectedItem.ItemID);

                        UJKAudio.PlayMenuBgm(SelectedItem.ItemParam.lastoneBGM, null);

                        PlayerPanelUpdate(UserCustomize);
                    }
                });
            }

            // The reset entry drops the highlight, stores its own ID as the selection and redraws
            // the list so that no cell stays marked as equipped.
            resetItem.SetOutputEvent(bgmData =>
            {
                if (SelectedItem != null) { SelectedItem.Selected = false; }
                SelectedItem = null;
                UserCustomize.SetSelectBGM(bgmData.ItemID);

                UJKAudio.PlayMenuBgm(bgmData.ItemParam.lastoneBGM, null);

                PlayerPanelUpdate(UserCustomize);
                FieldUpdate(UserCustomize, PossessionData);
            });
        }

        public override void SetActive(bool isActive)
        {
            base.SetActive(isActive);

            resetItem.IsActive = isActive;
            foreach (var data in itemDataList)
            {
                data.IsActive = isActive;
            }

            // On activation the items already on screen count as viewed, and the equipped track
            // starts playing.
            if (isActive)
            {
                alreadyViewedItemList.AddRange(viewItemList);
                viewItemList.Clear();
            }

            if (isActive)
            {
                UJKAudio.PlayMenuBgm(GetEquipBGM(UserCustomize).lastoneBGM, null);
            }
            else
            {
                UJKAudio.PlayMenuBgm(DefaultBGM, null);
            }

        }

        protected override void OnDataUpdate()
        {
            PlayerPanelUpdate(UserCustomize);
            FieldUpdate(UserCustomize, PossessionData);
        }

        protected override void OnExit()
        {
            UJKAudio.PlayMenuBgm(DefaultBGM, null);
        }

        protected override void OnVisible(bool isVisible)
        {
            if (isVisible && IsActive)
            {
                UJKAudio.PlayMenuBgm(GetEquipBGM(UserCustomize).lastoneBGM, null);
            }
        }

        protected override bool CheckNewTab()
        {
            return requireNewItem.Except(alreadyViewedItemList).Count() > 0;
        }

        private void PlayerPanelUpdate(UserCustomizeData data)
        {
            var param = GetEquipBGM(data);

            playerPlate.SetBGMData(param);
        }

        private void FieldUpdate(UserCustomizeData userData, UserPossessionData possessionData)
        {
            IEnumerable<BGMItemParam> result = this.InPage(Sort(GetBGMTotal(possessionData)));

            int index = 0;
            var equip = GetEquipBGM(userData);

            // Cleared before the loop so that it can only point at a cell on this page.
            SelectedItem = null;
            viewItemList.Clear();

            foreach (BGMItemParam param in result)
            {
                // A cell is equipped when its id equals that of the track in SelectBGM.
                var isEquip = param.id == equip.id;
                itemDataList[index].SetData(param, isEquip, requireNewItem.Contains(param));

                if (isEquip)
                {
                    SelectedItem = itemDataList[index];
                }
                viewItemList.Add(param);
                index++;
            }

            if (IsActive)
            {
                alreadyViewedItemList.AddRange(viewItemList);
            }

            // Any cells beyond the page's results are disabled.
            for (var i = index; i < itemDataList.Length; i++)
            {
                itemDataList[i].SetDisable();
            }

            // The reset entry is refilled from table entry 101 on every update and is never shown
            // as equipped or new.
            BGMItemParam resetParam = GetBGM(101);
            resetItem.SetData(resetParam, false, false);
        }

        private BGMItemParam GetBGM(int idBGM)
        {
            BGMItemParam result = accessoryScriptableObjs.BGMDataTable.GetBGMItemData(idBGM);
            return result;
        }

        private BGMItemParam GetEquipBGM(UserCustomizeData data)
        {
            return GetBGM(data.SelectBGM);
        }

        private IEnumerable<BGMItemParam> GetBGMTotal(UserPossessionData data)
        {
            return accessoryScriptableObjs.BGMDataTable.WherePossession(data);
        }

        private IEnumerable<BGMItemParam> WhereNewItem(UserPossessionData data, IEnumerable<BGMItemParam> source)
        {
            return source.Where(x => data.IsBGMNew(x.id));
        }

        private IEnumerable<BGMItemParam> Sort(IEnumerable<BGMItemParam> source)
        {
            // Ascending by sortID; OrderBy keeps the table order for equal keys.
            return source.OrderBy(x => x.sortID);
        }
    }
}
