/*
 * Runs the shogo panel: a page of owned shogo items sorted by sortID, a player plate with the
 * equipped one, and NEW marks. Initialize sets the page size and total count, clears the view
 * lists and builds the query of items flagged new. Items shown while the tab is active go into
 * alreadyViewedItemList. CheckNewTab compares the new items against that list, and OnDestroy
 * releases the NEW flag of each viewed item. Clicking an enabled, unselected item equips it
 * through UserDataUpdateEvent and adds one to the EquipTitle mission count.
 */
using ChaseGame.GameData;
using ChaseGame.UserData;
using System.Collections.Generic;
using System.Linq;
using XrpcCommon.Chase;
using XrpcCommon.ChaseApi;

namespace ChaseGame.Customize
{
    public class CustomizeSubUIShogo : CustomizeUIFieldBase
    {
        [UnityEngine.SerializeField]
        private AccessaryScriptableObjs accessoryScriptableObjs;
        [UnityEngine.SerializeField]
        private ShogoSettingItemData[] itemDataList;
        [UnityEngine.SerializeField]
        private ShogoSettingPlayerDisplay playerPlate;

        /// <summary>
        /// A deferred LINQ Where, so IsShogoNew is checked again each time this is enumerated in
        /// CheckNewTab and FieldUpdate.
        /// </summary>
        private IEnumerable<ShogoParam> requireNewItem;

        /// <summary>
        /// Items shown while the tab was active. It can hold duplicates, which Except in
        /// CheckNewTab ignores and OnDestroy releases again.
        /// </summary>
        private List<ShogoParam> alreadyViewedItemList = new List<ShogoParam>();
        /// <summary>
        /// Items on the current page, kept until the tab becomes active so SetActive(true) can
        /// count them as viewed.
        /// </summary>
        List<ShogoParam> viewItemList = new List<ShogoParam>();

        private string const_PlayerName;

        private void Awake()
        {
        }
        private void OnDestroy()
        {
            // Nothing is released when IsActivated is false.
            if (!IsActivated) { return; }

            foreach (var item in alreadyViewedItemList)
            {
                PossessionData.ReleaseShogoNew(item.id);
            }
        }

        protected override void Initialize(CharaCustomizeData customizeData, UserPossessionData possessionData)
        {
            const_PlayerName = XrpcDataManager.Instance.UserCustomize.Name;

            //! 表示可能個数
            PageItemCount = itemDataList.Length;

            //! エンブレムアイテムの所持データ
            var src = GetShogoTotal(possessionData);
            TotalItemCount = src.Count();

            viewItemList.Clear();
            alreadyViewedItemList.Clear();
            requireNewItem = WhereNewItem(possessionData, src);
        }

        protected override void RegisterModuleEvent(UiUpdateEvent uiEvent, UserDataUpdateEvent dataEvent)
        {
            foreach (var itemData in itemDataList)
            {
                itemData.SetOutputEvent((data) =>
                {
                    // Already-selected or disabled items do nothing, so clicking the equipped item
                    // again sends no update and no mission count.
                    if (!data.Selected && data.IsEnable)
                    {
                        dataEvent.UpdateShogo(CharaID, data.ItemID);
                        XrpcDataManager.Instance.MissionData.AddMissionTypeCount(MissionParam.MISSION_TYPE.EquipTitle,
                            1);
                    }
                });
            }
        }
        public override void SetActive(bool isActive)
        {
            base.SetActive(isActive);

            foreach (var data in itemDataList)
            {
                data.IsActive = isActive;
            }

            if (isActive)
            {
                //! タブを見たので、今表示している分はNEW表示を消すようにする
                alreadyViewedItemList.AddRange(this.viewItemList);
                this.viewItemList.Clear();
            }
        }

        #region UPDATE

        protected override void OnDataUpdate()
        {
            PlayerPanelUpdate(CharaID, Role, CharaData);
            FieldUpdate(CharaID, CharaData, PossessionData);
        }

        protected override bool CheckNewTab()
        {
            var viewableNewItem =
                requireNewItem.Except(alreadyViewedItemList);
            // Except yields the distinct new items not yet viewed; if any remain, the tab shows
            // NEW.
            return viewableNewItem.Count() > 0;
        }

        #endregion

        #region INTERNAL

        private void PlayerPanelUpdate(int charaID, CustomizeConstants.DisplayRole role, CharaCustomizeData data)
        {
            var equip = GetEquipShogo(data, charaID);

            playerPlate.SetPlayerData(const_PlayerName, charaID, role, equip);
        }
        private void FieldUpdate(int charaID, CharaCustomizeData charaData, UserPossessionData possessionData)
        {
            var totalItem = GetShogoTotal(possessionData);
            // The list is sorted by sortID before InPage, and the items that come back fill the
            // slots from index 0.
            totalItem = this.InPage(Sort(totalItem));

            var count = 0;
            var equip = GetEquipShogo(charaData, charaID);
            viewItemList.Clear();

            foreach (var param in totalItem)
            {
                // Equipped is judged by id, and the NEW flag comes from requireNewItem. For
                // example, 5 items on an 8-slot page fill slots 0–4, and slots 5–7 get SetDisable
                // below.
                itemDataList[count].SetData(param, param.id == equip.id,requireNewItem.Contains(param));
                viewItemList.Add(param);
                count++;
            }
            // If the tab is already visible, the page counts as viewed at once; otherwise
            // SetActive(true) does it later from viewItemList.
            if (IsActive)
            {
                alreadyViewedItemList.AddRange(viewItemList);
            }

            for (var i = count; i < itemDataList.Length; i++)
            {
                itemDataList[i].SetDisable();
            }
        }

        private ShogoParam GetShogo(int shogoID)
        {
            return accessoryScriptableObjs.ShogoDataTable.GetShogoData(shogoID);
        }
        private ShogoParam GetEquipShogo(CharaCustomizeData data, int charaID)
        {
            return GetShogo(data.GetShogoID(charaID));
        }

        private IEnumerable<ShogoParam> GetShogoTotal(UserPossessionData data)
        {
            return accessoryScriptableObjs.ShogoDataTable.WherePossession(data);
        }

        private IEnumerable<ShogoParam> WhereNewItem(UserPossessionData data,IEnumerable<ShogoParam>source)
        {
            return source.Where(x =>
            {
                return data.IsShogoNew(x.id);
            });
        }
        private IEnumerable<ShogoParam> Sort(IEnumerable<ShogoParam> source)
        {
            return source.OrderBy(x => x.sortID);
        }

        #endregion
    }
}
