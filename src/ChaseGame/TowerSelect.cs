/*
 * Runs the tower carousel. It counts the towers, orders them by name, fills the scroll items and
 * starts the scroll on the last challenged tower. Scroll positions are 1-based and map to tower
 * ids through idx2TowerId. StartTowerSelect arms input and returns a receiver. The navigation
 * handlers act only while input is armed and the scroll allows it, and OnSelectTower disarms,
 * unsubscribes and delivers the chosen tower id through the receiver.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ChaseGame.ScrollScreen;
using ChaseGame.SimpleScroll;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ChaseGame
{
    public class TowerSelect : MonoBehaviour
    {
        [SerializeField] private SimpleScroll.SimpleScroll towerScroll;

        [SerializeField] private TowerImageLoader towerImageLoader;

        [SerializeField] private SakasamaTowerModel data = MasterDataManager.GetInstance().SakasamaTowerData;

        [SerializeField] private Image NextArrowImage;

        [SerializeField] private Image PrevArrowImage;

        /// <summary>
        /// Raised on every highlight change with the tower id and the frame type of its floor 1
        /// record.
        /// </summary>
        public Action<int, int> SelectTowerChange;

        /// <summary>
        /// Replaced on each StartTowerSelect, and OnSelectTower answers whichever receiver is
        /// current.
        /// </summary>
        private CallbackReceiver<int> callbackReceiver; 

        private bool IsActive;

        private void Awake()
        {
            IsActive = false;
        }

        /// <summary>
        /// Name-sorted tower ids: index i holds the tower at scroll position i + 1.
        /// </summary>
        private int[] idx2TowerId;

        /// <summary>
        /// Converts a tower id to its 1-based scroll position. For ids sorted as [3, 1, 2], tower 1
        /// is at index 1, which is position 2. The id must be in the array.
        /// </summary>
        private int towerId2Id(int towerId)
        {
            return idx2TowerId.FindFirstIndex(_item => _item == towerId).Value + 1;
        }
        
        public IEnumerator Init(int lastTower)
        {
            var start = 1;
            var end = start;

            while (data.GetSakasamaTowerData(end + 1, 1) != null)
            {
                end = end + 1;
            }

            // Each tower's name comes from the first param entry with that tower id.
            var idxid = new List<(int id, string name)>();
            for (int id = start; id <= end; id++)
            {
                var param = data.param.Find(_ => _.towerID == id);
                idxid.Add((id: id, name: param.towerName));
            }

            // 名前でソートをします
            idxid.Sort((_item1, _item2) =>
            {
                // string.CompareTo is culture-aware, so the order follows the current culture's
                // rules.
                return _item1.name.CompareTo(_item2.name);
            });

            idx2TowerId = idxid.Select(_item => _item.id).ToArray();

            // 何故か必要なスクロールよりもデータが少ないのでエラーを吐いてしまう
            // 取り敢えず 回避します
            end = Math.Max(end, start + 4);

            // With three towers, end rises to 5, so positions 4 and 5 exist in the scroll but have
            // no tower id; the items show those slots as disabled.
            var items = towerScroll.InitItems();
            foreach (var item in items)
            {
                var tower = (TowerSelectItem) item;

                tower.InitItem(towerImageLoader, idx2TowerId);
            }
            
            // Subscribed on every Init and removed only by FinishTowerSelect.
            towerScroll.SelectChange += UpdateData;

            // The scroll starts at the last tower's sorted position, and the arrows show whether
            // the scroll can move from there.
            towerScroll.StartScroll(towerId2Id(lastTower), start, end);
            NextArrowImage.enabled = towerScroll.IsAbleToSelectNext;
            PrevArrowImage.enabled = towerScroll.IsAbleToSelectPrev;

            yield return null;
        }

        public void UpdateData(int selectIndex)
        {
            // selectIndex is 1-based, like every scroll position.
            var towerId = idx2TowerId[selectIndex - 1];

            NextArrowImage.enabled = towerScroll.IsAbleToSelectNext;
            PrevArrowImage.enabled = towerScroll.IsAbleToSelectPrev;
            
            CallbackUtil.InvokeSafety(SelectTowerChange, towerId, data.GetSakasamaTowerData(towerId, 1).towerWakuType);
        }

        public CallbackReceiver<int> StartTowerSelect()
        {
            callbackReceiver = new CallbackReceiver<int>();
            IsActive = true;

            return callbackReceiver;
        }

        public void FinishTowerSelect()
        {
            IsActive = false;

            towerScroll.SelectChange -= UpdateData;
        }

        public void OnSelectTower()
        {
            if (!IsActive || !towerScroll.IsAbleToSelect)
            {
                return;
            }

            UJKAudio.PlaySfx("SFX_SYS_INPUT1");

            // Disarming and unsubscribing before the callback makes later select or move input do
            // nothing in this phase. LastSelect also returns a 1-based position.
            FinishTowerSelect();

            // 返します
            var towerId = idx2TowerId[towerScroll.LastSelect() - 1];

            // ここでコールバックを返します
            callbackReceiver.Callback(towerId);
        }

        public void OnSelectNext()
        {
            if (!IsActive || !towerScroll.IsAbleToSelectNext || !towerScroll.IsAbleToSelect)
            {
                return;
            }

            UJKAudio.PlaySfx("SFX_SYS_CURSOR1");

            towerScroll.ScrollNext();
        }

        public void OnSelectPrev()
        {
            if (!IsActive || !towerScroll.IsAbleToSelectPrev || !towerScroll.IsAbleToSelect)
            {
                return;
            }

            UJKAudio.PlaySfx("SFX_SYS_CURSOR1");

            towerScroll.ScrollPrev();
        }

        public void OnSelectIndex(int index)
        {
            // IsCheckScroll also rejects any index the scroll will not move to.
            if (!IsActive || !towerScroll.IsAbleToSelect || !towerScroll.IsCheckScroll(index))
            {
                return;
            }

            UJKAudio.PlaySfx("SFX_SYS_CURSOR1");

            towerScroll.ScrollIndex(index);
        }

        public void OnDragStart()
        {
            if (!IsActive || !towerScroll.IsAbleToSelect)
            {
                return;
            }
        }

        public void OnDragEnd()
        {
            if (!IsActive || !towerScroll.IsAbleToSelect)
            {
                return;
            }
        }
    }
}
