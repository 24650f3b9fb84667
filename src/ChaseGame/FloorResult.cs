/*
 * Shows the outcome of one tower floor attempt on a scrolling floor panel. StartFloorResult finds
 * the played floor and fills the panel through InitData and UpdateData. It then shows the clear
 * marks the floor already had and, after one second, the failed-rule marks and the clear or fail
 * frame. ApplyResult writes the new floor status and any reward into user data. NextFloorResult
 * then re-reads the reach floor and, when a clear has moved the challenge floor, rebuilds the
 * scroll and advances it; FinishFloorResult releases the tower images and detaches the selection
 * handler.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using ChaseGame.SimpleScroll;
using ChaseGame.UserData;

namespace ChaseGame
{
    public class FloorResult : MonoBehaviour
    {
        [SerializeField]
        private SimpleScroll.SimpleScroll floorScroll;

        [SerializeField]
        private TowerImageLoader towerImageLoader;

        [SerializeField]
        private TextMeshProUGUI towerName;
        /// <summary>
        /// Captured in Awake and passed to SetTextAdjust as the width the tower name must fit.
        /// </summary>
        private float towerNameSize = 0;

        [SerializeField]
        private GameObject[] infoObjes;
        [SerializeField]
        private TextMeshProUGUI[] infoTexts;
        [SerializeField]
        private Image infoNumberOne;
        /// <summary>
        /// Taken from the first rule text only, so every rule slot is fitted to that one width.
        /// </summary>
        private float infoTextSize = 0;
        /// <summary>
        /// Indexed in step with result.RuleStatus, so it must not be longer than that list.
        /// </summary>
        [SerializeField]
        private Animator[] infoFailedMarkAnim;

        [SerializeField]
        private Animator levelStar;

        [SerializeField]
        private Image towerImage;

        [SerializeField]
        private Image wakuImage;

        [SerializeField]
        private Animator frameAnim;
        [SerializeField]
        private Animator selectFrameAnim;
        [SerializeField]
        private Animator clearFrameAnim;
        [SerializeField]
        private Animator failedFrameAnim;
        [SerializeField]
        private Animator singleClearMarkAnim;
        [SerializeField]
        private Animator multiClearMarkAnim;

        private int FloorID;
        /// <summary>
        /// Floor number to challenge next as it stood when the result opened, kept so
        /// NextFloorResult can tell whether a clear moved it.
        /// </summary>
        private int ChallengeFloor;

        [SerializeField]
        private SakasamaTowerModel data = MasterDataManager.GetInstance().SakasamaTowerData;

        private void Awake()
        {
            towerNameSize = towerName.rectTransform.sizeDelta.x;
            infoTextSize = infoTexts[0].rectTransform.sizeDelta.x;
        }

        public IEnumerator Init()
        {
            yield return towerImageLoader.Init();
        }

        public IEnumerator StartFloorResult(IResultSakasamaTower result)
        {
            FloorID = result.FloorID;
            var addingData = data.GetSakasamaTowerData(FloorID);
            var reachFloor = XrpcDataManager.Instance.UserPlay.GetSakasamaReachFloorNumber(addingData.towerID);
            // One above the reached floor when that floor exists, otherwise the reached floor:
            // reach 3 with floor 4 defined gives 4, while reach 10 on a tower topping out at 10
            // stays 10.
            ChallengeFloor = MasterDataManager.GetInstance().SakasamaTowerData.GetSakasamaTowerData(addingData.towerID, reachFloor + 1) != null ? reachFloor + 1 : reachFloor;

            var lastFloorStatus = XrpcDataManager.Instance.UserPlay.GetSakasamaFloorStatus(FloorID);
            // The status is read before ApplyResult overwrites it, so these "cleared" triggers
            // show the marks the floor held before this attempt.
            if (lastFloorStatus == GameConstants.SakasamaFloorStatus.Single)
            {
                singleClearMarkAnim.SetTrigger("cleared");
            }
            else if (lastFloorStatus == GameConstants.SakasamaFloorStatus.Multi)
            {
                multiClearMarkAnim.SetTrigger("cleared");
            }
            else if (lastFloorStatus == GameConstants.SakasamaFloorStatus.SingleMulti)
            {
                singleClearMarkAnim.SetTrigger("cleared");
                multiClearMarkAnim.SetTrigger("cleared");
            }

            // Builds the scroll with the challenge floor as the reach level and starts it on the
            // floor just played.
            InitData(ChallengeFloor, addingData.floorNumber, XrpcDataManager.Instance.UserPlay.GetSakasamaFloorStatus);
            UpdateData(addingData.floorNumber);
            frameAnim.SetTrigger("in");

            yield return new WaitForSeconds(1f);

            // Uses the raw rule index shared with RuleStatus, not the compacted slot order
            // UpdateData uses for the texts.
            for (int i = 0; i < infoFailedMarkAnim.Length; i++)
            {
                if (result.RuleStatus[i] == ISakasamaDataStore.RULE_STATUS.FAILED)
                {
                    infoFailedMarkAnim[i].SetTrigger("in");
                }
            }

            if (result.Result == IResultSakasamaTower.RESULT.FAIL)
            {
                failedFrameAnim.SetTrigger("in");
                UJKAudio.PlaySfx("SFX_SYS_FAILED1");
            }
            else if (result.Result == IResultSakasamaTower.RESULT.CLEAR)
            {
                clearFrameAnim.SetTrigger("in");
                UJKAudio.PlaySfx("SFX_SYS_CLEAR1");

                // クリアして尚ここまで到達していたものの状態が変わったなら反映する
                if (lastFloorStatus != result.FloorStatus)
                {
                    // Only a mark the new status adds gets its "in" trigger; for example, going
                    // from Single to SingleMulti plays only the multi mark.
                    if (result.FloorStatus == GameConstants.SakasamaFloorStatus.Single)
                    {
                        singleClearMarkAnim.SetTrigger("in");
                    }
                    else if(result.FloorStatus == GameConstants.SakasamaFloorStatus.Multi)
                    {
                        multiClearMarkAnim.SetTrigger("in");
                    }
                    else if (result.FloorStatus == GameConstants.SakasamaFloorStatus.SingleMulti)
                    {
                        if (lastFloorStatus == GameConstants.SakasamaFloorStatus.Single)
                            multiClearMarkAnim.SetTrigger("in");
                        else if (lastFloorStatus == GameConstants.SakasamaFloorStatus.Multi)
                            singleClearMarkAnim.SetTrigger("in");
                    }
                }
            }
        }
       

        /// <summary>
        /// Has to run after StartFloorResult has read the old floor status, because it replaces
        /// that status in user data.
        /// </summary>
        public void ApplyResult(IResultSakasamaTower result)
        {
            //リザルトを適用
            XrpcDataManager.Instance.UserPlay.SetSakasamaLastChallenge(result.FloorID);
            XrpcDataManager.Instance.UserPlay.SetSakasamaFloorStatus(result.FloorID, result.FloorStatus);

            //階段ごとの報酬を受け取る
            SakasamaTowerParam towerParam = MasterDataManager.GetInstance().SakasamaTowerData.GetSakasamaTowerData(result.FloorID);
            // A reward is added only on a clear and only when the floor defines a reward id; a
            // failed attempt still records the status and last challenge.
            if (result.Result == IResultSakasamaTower.RESULT.CLEAR && !string.IsNullOrEmpty(towerParam.rewardID))
            {
                XrpcDataManager.Instance.Add(towerParam.rewardID, 1);
            }
        }

        /// <summary>
        /// Does nothing unless the result is a clear; then it recomputes the challenge floor as
        /// StartFloorResult does, from the reach floor now in user data.
        /// </summary>
        public IEnumerator NextFloorResult(IResultSakasamaTower result)
        {
            if (result.Result == IResultSakasamaTower.RESULT.CLEAR)
            {
                var tower = data.GetSakasamaTowerData(FloorID).towerID;
                var reachFloor = XrpcDataManager.Instance.UserPlay.GetSakasamaReachFloorNumber(tower);
                var nextFloor = MasterDataManager.GetInstance().SakasamaTowerData.GetSakasamaTowerData(tower, reachFloor + 1) != null ? reachFloor + 1 : reachFloor;
                // If the challenge floor is unchanged, for example after clearing an
                // already-passed floor again, the panel is left as it is.
                if (ChallengeFloor != nextFloor)
                {
                    InitData(nextFloor, reachFloor, XrpcDataManager.Instance.UserPlay.GetSakasamaFloorStatus);
                    UpdateData(nextFloor);

                    if (floorScroll.IsAbleToSelectNext)
                    {
                        // 前回クリア時にクリアマークが残っているかもなので一時的に消す
                        singleClearMarkAnim.gameObject.SetActive(false);
                        multiClearMarkAnim.gameObject.SetActive(false);

                        floorScroll.ScrollNext();
                        selectFrameAnim.SetTrigger("next");
                        UJKAudio.PlaySfx("SFX_SYS_CLEAR2");
                    }
                }
            }

            yield break;
        }

        public void OutFloorResult()
        {
            frameAnim.SetTrigger("out");
        }

        /// <summary>
        /// The unsubscribe pairs with the += in InitData.
        /// </summary>
        public IEnumerator FinishFloorResult()
        {
            yield return towerImageLoader.Finish();
            floorScroll.SelectChange -= UpdateData;
        }

        /// <summary>
        /// Name and sprites come from the played floor. reachFloor controls which items can be
        /// selected, and selectFloor is where the scroll starts.
        /// </summary>
        private void InitData(int reachFloor, int selectFloor, global::System.Func<int, GameConstants.SakasamaFloorStatus> statusGetter)
        {
            SakasamaTowerParam currentData = data.GetSakasamaTowerData(FloorID);

            //名前
            TextMeshProUtility.SetTextAdjust(towerName, currentData.towerName, towerNameSize);

            var towerSprite = towerImageLoader.GetTowerResource(currentData.towerID);
            if (towerSprite != null)
            {
                towerImage.sprite = towerSprite;
            }
            var wakuSprite = towerImageLoader.GetWakuResource(currentData.towerWakuType);
            if (wakuSprite != null)
            {
                wakuImage.sprite = wakuSprite;
            }

            // Every call adds another subscription, so UpdateData runs on later selection changes
            // until FinishFloorResult removes it.
            floorScroll.SelectChange += UpdateData;
            var startFloor = 1;

            var maxLevel = 0;
            var clearLevel = 0;
            // Probes floor numbers 1 to 98. maxLevel ends as the highest existing floor, and
            // clearLevel as the highest floor whose status is Single, Multi or SingleMulti. With
            // floors 1–5 defined and 1–3 cleared, the result is 5 and 3.
            for (int i = startFloor; i < 99; i++)
            {
                var checkingData = data.GetSakasamaTowerData(currentData.towerID, i);
                if (checkingData != null)
                {
                    maxLevel = global::System.Math.Max(maxLevel, checkingData.floorNumber);
                    var floor = data.GetSakasamaTowerData(currentData.towerID, maxLevel);
                    var status = statusGetter(floor.id);
                    if (status == GameConstants.SakasamaFloorStatus.Single
                        || status == GameConstants.SakasamaFloorStatus.Multi
                        || status == GameConstants.SakasamaFloorStatus.SingleMulti)
                    {
                        clearLevel = maxLevel;
                    }
                }
            }

            // Each item is cast to FloorSelectItem and given the same tower, reach and clear
            // levels before the scroll starts.
            var items = floorScroll.InitItems();
            foreach (var item in items)
            {
                var floorSelectItem = item as FloorSelectItem;
                floorSelectItem.InitFloorSelect(currentData.towerID, reachFloor, clearLevel);
            }
            floorScroll.StartScroll(selectFloor, startFloor, maxLevel);
        }

        /// <summary>
        /// Also the scroll's SelectChange handler, so it redraws difficulty and rules for whichever
        /// floor is selected.
        /// </summary>
        public void UpdateData(int selectedFloor)
        {
            SakasamaTowerParam d = data.GetSakasamaTowerData(data.GetSakasamaTowerData(FloorID).towerID, selectedFloor);

            // Difficulty is scaled by a tenth for the animator, so level 7 gives 0.7.
            levelStar.SetFloat("level", d.difficultyLevel / 10f);

            int activeIndex = 0;
            // At most seven rules are examined. Open ones fill slots from the front, so open rules
            // 0 and 3 land in slots 0 and 1.
            for (int i = 0; i < 7; i++)
            {
                if (i < d.ruleType.Length && d.isOpenRule[i])
                {
                    infoObjes[activeIndex].gameObject.SetActive(true);
                    infoTexts[activeIndex].gameObject.SetActive(true);
                    TextMeshProUtility.SetTextAdjust(infoTexts[activeIndex], TextMeshProUtility.ConvertDeleteTag(d.ruleInfo[i]), infoTextSize);
                    // This is a single shared image, so its final state follows the last open rule
                    // drawn.
                    infoNumberOne.enabled = d.ruleType[i] != 0;
                    activeIndex++;
                }
            }
            // Unused slots are hidden so that text from a previously selected floor does not
            // remain.
            for (int i = activeIndex; i < infoTexts.Length; i++)
            {
                infoObjes[i].gameObject.SetActive(false);
                infoTexts[i].gameObject.SetActive(false);
            }
        }
    }
}
