/*
 * Drives the floor picker for one tower. StartFloorSelect works out the next challenge floor and
 * the highest existing and cleared floors, fills the tower name and images, builds the scroll
 * items and returns a CallbackReceiver. UpdateData redraws clear marks, difficulty, rules and
 * arrows whenever the scroll selection changes. The input handlers act only while IsActive is set,
 * and confirming a floor ends the picker before the receiver is called with the chosen floor.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using ChaseGame.SimpleScroll;
using TMPro;

namespace ChaseGame
{
    public class FloorSelect : MonoBehaviour
    {
        [SerializeField]
        private SimpleScroll.SimpleScroll floorScroll;

        [SerializeField]
        private TowerImageLoader towerImageLoader;

        [SerializeField]
        private TextMeshProUGUI towerName;
        private float towerNameSize = 0;

        [SerializeField]
        private GameObject[] infoObjes;
        [SerializeField]
        private TextMeshProUGUI[] infoTexts;
        [SerializeField]
        private Image infoNumberOne;
        private float infoTextSize = 0;

        [SerializeField]
        private Image towerImage;

        [SerializeField]
        private Image wakuImage;

        [SerializeField]
        private Image singleClearMark;
        [SerializeField]
        private Image multiClearMark;

        [SerializeField]
        private Animator frameAnim;

        [SerializeField]
        private Animator levelStar;

        [SerializeField]
        private Image NextArrowImage;

        [SerializeField]
        private Image PrevArrowImage;

        /// <summary>
        /// Created anew on every StartFloorSelect; OnSelectFloor invokes it with the confirmed
        /// floor.
        /// </summary>
        private CallbackReceiver<int> callbackReceiver;

        /// <summary>
        /// False until StartFloorSelect finishes and again after FinishFloorSelect, blocking every
        /// input handler in between.
        /// </summary>
        private bool IsActive;
        private int TowerID;
        private int ChallengeFloor;
        /// <summary>
        /// Supplies a floor's clear status by floor id; when it is null, UpdateData treats every
        /// floor as Notfound.
        /// </summary>
        private global::System.Func<int, GameConstants.SakasamaFloorStatus> FuncFloorStatusGetter;

        [SerializeField]
        private SakasamaTowerModel data = MasterDataManager.GetInstance().SakasamaTowerData;

        private void Awake()
        {

            towerNameSize = towerName.rectTransform.sizeDelta.x;
            infoTextSize = infoTexts[0].rectTransform.sizeDelta.x;
            IsActive = false;
        }

        public IEnumerator Init()
        {
            yield return null;
        }

        /// <summary>
        /// Returns the receiver the caller waits on; state is set before the scroll is built
        /// because item drawing and UpdateData read TowerID and the status getter.
        /// </summary>
        public CallbackReceiver<int> StartFloorSelect
        (
            int towerID,
            int reachFloor,
            global::System.Func<int, GameConstants.SakasamaFloorStatus> statusGetter
        )
        {
            callbackReceiver = new CallbackReceiver<int>();
            TowerID = towerID;
            FuncFloorStatusGetter = statusGetter;
            // Same rule as the result panel: reach 3 opens floor 4 if it exists, otherwise stays
            // on 3.
            ChallengeFloor = MasterDataManager.GetInstance().SakasamaTowerData.GetSakasamaTowerData(TowerID, reachFloor + 1) != null ? reachFloor + 1 : reachFloor;

            var startFloor = 1;

            //今クリアしているフロア数と、最高到達したフロア数をチェック
            var maxLevel = 0;
            var clearLevel = 0;
            // Scans floors 1 to 98. With floors 1–6 defined and floors 1, 2 and 4 cleared,
            // maxLevel becomes 6 and clearLevel 4.
            for (int i = startFloor; i < 99; i++)
            {
                var checkingData = data.GetSakasamaTowerData(TowerID, i);
                if (checkingData != null)
                {
                    maxLevel = global::System.Math.Max(maxLevel, checkingData.floorNumber);
                    var status = FuncFloorStatusGetter(checkingData.id);
                    if (status == GameConstants.SakasamaFloorStatus.Single
                        || status == GameConstants.SakasamaFloorStatus.Multi
                        || status == GameConstants.SakasamaFloorStatus.SingleMulti)
                    {
                        clearLevel = maxLevel;
                    }
                }
            }

            // Name and frame come from the challenge floor's data, while the tower image is looked
            // up by tower id.
            var currentData = data.GetSakasamaTowerData(TowerID, ChallengeFloor);
            TextMeshProUtility.SetTextAdjust(towerName, currentData.towerName, towerNameSize);

            var towerSprite = towerImageLoader.GetTowerResource(TowerID);
            if (towerSprite != null)
            {
                towerImage.sprite = towerSprite;
            }
            var wakuSprite = towerImageLoader.GetWakuResource(currentData.towerWakuType);
            if (wakuSprite != null)
            {
                wakuImage.sprite = wakuSprite;
            }

            floorScroll.SelectChange += UpdateData;

            var items = floorScroll.InitItems();
            foreach (var item in items)
            {
                var floorSelectItem = item as FloorSelectItem;
                // The challenge floor is passed as the reach level, so it is the highest floor the
                // items mark as selectable.
                floorSelectItem.InitFloorSelect(TowerID, ChallengeFloor, clearLevel);
            }
            floorScroll.StartScroll(ChallengeFloor, startFloor, maxLevel);

            // Called directly once, because the scroll's starting position is not assumed to raise
            // SelectChange.
            UpdateData(ChallengeFloor);
            frameAnim.SetTrigger("in");

            IsActive = true;
            return callbackReceiver;
        }

        /// <summary>
        /// Must be called when leaving the picker so UpdateData stops reacting to the scroll.
        /// </summary>
        public void FinishFloorSelect()
        {
            IsActive = false;
            floorScroll.SelectChange -= UpdateData;
        }

        public void UpdateData(int selectedFloor)
        {
            SakasamaTowerParam d = data.GetSakasamaTowerData(TowerID, selectedFloor);

            //クリア状況
            var status = FuncFloorStatusGetter != null ? FuncFloorStatusGetter(d.id) : GameConstants.SakasamaFloorStatus.Notfound;
            // SingleMulti lights both marks; Notfound or any other status lights neither.
            singleClearMark.enabled = (status == GameConstants.SakasamaFloorStatus.Single || status == GameConstants.SakasamaFloorStatus.SingleMulti);
            multiClearMark.enabled = (status == GameConstants.SakasamaFloorStatus.Multi || status == GameConstants.SakasamaFloorStatus.SingleMulti);

            //ここから階の内容
            levelStar.SetFloat("level", d.difficultyLevel / 10f);

            int activeIndex = 0;
            // Open rules are packed into the leading slots in rule order, and the rest are hidden
            // below.
            for (int i = 0; i < 7; i++)
            {
                if (i < d.ruleType.Length && d.isOpenRule[i])
                {
                    infoObjes[activeIndex].gameObject.SetActive(true);
                    infoTexts[activeIndex].gameObject.SetActive(true);
                    TextMeshProUtility.SetTextAdjust(infoTexts[activeIndex], TextMeshProUtility.ConvertDeleteTag(d.ruleInfo[i]), infoTextSize);
                    infoNumberOne.enabled = d.ruleType[i] != 0;
                    activeIndex++;
                }
            }
            for (int i = activeIndex; i < infoTexts.Length; i++)
            {
                infoObjes[i].gameObject.SetActive(false);
                infoTexts[i].gameObject.SetActive(false);
            }

            // Arrows mirror whether the scroll can move further, so they update with each
            // selection.
            NextArrowImage.enabled = floorScroll.IsAbleToSelectNext;
            PrevArrowImage.enabled = floorScroll.IsAbleToSelectPrev;
        }

        /// <summary>
        /// Ends the picker before the callback, so a handler that starts the picker again gets a
        /// fresh receiver.
        /// </summary>
        public void OnSelectFloor()
        {
            if (!IsActive || !floorScroll.IsAbleToSelect || !floorScroll.IsAbleToSelect)
            {
                return;
            }

            UJKAudio.PlaySfx("SFX_SYS_INPUT1");
            FinishFloorSelect();
            callbackReceiver.Callback(floorScroll.LastSelect());
        }

        public void OnSelectIndex(int index)
        {
            // Ignores taps on items the scroll reports it cannot scroll to.
            if (!IsActive || !floorScroll.IsAbleToSelect || !floorScroll.IsCheckScroll(index))
            {
                return;
            }

            UJKAudio.PlaySfx("SFX_SYS_CURSOR1");
            floorScroll.ScrollIndex(index);
        }

        /// <summary>
        /// Plays the cursor sound only when the move is allowed.
        /// </summary>
        public void OnSelectNext()
        {
            if (!IsActive || !floorScroll.IsAbleToSelectNext || !floorScroll.IsAbleToSelect)
            {
                return;
            }

            UJKAudio.PlaySfx("SFX_SYS_CURSOR1");
            floorScroll.ScrollNext();
        }

        public void OnSelectPrev()
        {
            if (!IsActive || !floorScroll.IsAbleToSelectPrev || !floorScroll.IsAbleToSelect)
            {
                return;
            }

            UJKAudio.PlaySfx("SFX_SYS_CURSOR1");
            floorScroll.ScrollPrev();
        }

        public void OnDragStart()
        {
            if (IsActive && floorScroll.IsAbleToSelect)
            {
            }
        }

        public void OnDragEnd()
        {
            if (IsActive && floorScroll.IsAbleToSelect)
            {
            }
        }
    }
}
