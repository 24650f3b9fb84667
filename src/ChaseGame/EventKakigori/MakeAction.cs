/*
 * Runs one making round. Setup stores the shared listener, icon pool, reward list and currency,
 * and StartAction launches CoMakeFlow. CoMakeFlow opens MakeUI, waits for a start input or
 * timeout, runs the roulette, then stamps the earned ice and plays reward effects. Ice earned is
 * Gauge.Value capped by what the current target needs, and any leftover carries to the next card.
 * IsActive covers the whole flow, and EventScene.Play waits on it.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UJKNET.UjkXrpcModuleTypes;

namespace ChaseGame.EventKakigori
{
    public class MakeAction : MonoBehaviour
    {
        /// <summary>
        /// The same values GaugeUI.Value takes for BAD, GOOD and GREAT.
        /// </summary>
        public const int MAKE_COUNT_LEVEL1 = 3;
        public const int MAKE_COUNT_LEVEL2 = 4;
        public const int MAKE_COUNT_LEVEL3 = 5;

        /// <summary> Event進行管理クラス </summary>
        private EventListener EventListener;
        /// <summary> 報酬アイテムアイコンプール </summary>
        private ItemIconPool IconPool;
        /// <summary> 報酬アイテムリスト </summary>
        private List<string> RewardList;
        /// <summary> 氷カウンター </summary>
        private NormaCurrency Currency;

        #region プレゼンテーション担当

        #region 常設情報

        [SerializeField]
        List<Image> itemImages = default;
        [SerializeField]
        List<Image> getImages = default;

        [SerializeField]
        Image targetImage = default;
        [SerializeField]
        Image targetGearImage = default;
        [SerializeField]
        TextMeshProUGUI targetBorderText = default;
        [SerializeField]
        TextMeshProUGUI targetCountText = default;

        [SerializeField]
        EventTimer Timer = default;
        private const int START_TIMER = 15;
        #endregion

        #region 可変情報
        [SerializeField]
        MakeUI Make = default;
        [SerializeField]
        GaugeUI Gauge = default;
        [SerializeField]
        StampUI Stamp = default;
        [SerializeField]
        EventTotalReward Reward = default;

        [SerializeField]
        ButtonTrigger TouchTrigger = default;

        #endregion

        #endregion

        public bool IsEnable { get; private set; }

        public bool IsActive { get; private set; }

        internal void Setup(EventListener eventListener, ItemIconPool iconPool, List<string> rewards, NormaCurrency currency)
        {
            var list = itemImages.Count;

            EventListener = eventListener;

            IconPool = iconPool;
            RewardList = rewards;

            Currency = currency;

            // The current target's reward picks the first stamp image; gear rewards pass null
            // instead of a rented icon.
            var rewardId = RewardList[currency.TargetNormaIndex];

            var image = BaseID.GetCategory(rewardId) == ItemCategory.Gear ? null : IconPool.Rent(rewardId);

            Stamp.Setup(image, Currency);
        }

        internal void Ready()
        {
            UpdateVisible();
        }

        private void UpdateVisible()
        {
            // Indexes itemImages and RewardList by the same i, so both need at least
            // getImages.Count entries. Rewards before the target show as obtained; target index 2
            // marks slots 0 and 1.
            for (int i = 0; i < getImages.Count; i++)
            {
                itemImages[i].sprite = IconPool.Rent(RewardList[i]);
                getImages[i].enabled = Currency.TargetNormaIndex > i;
            }

            if (BaseID.GetCategory(RewardList[Currency.TargetNormaIndex]) == ItemCategory.Gear)
            {
                targetGearImage.enabled = true;
                targetImage.enabled = false;
            }
            else
            {
                targetImage.sprite = IconPool.Rent(RewardList[Currency.TargetNormaIndex]);
                targetGearImage.enabled = false;
                targetImage.enabled = true;
            }
            targetBorderText.text = Currency.TargetBorderString;
            targetCountText.text = Currency.TargetCountString;

            Make.InfoUpdate(IconPool.Rent(RewardList[Currency.TargetNormaIndex]), Currency);
        }

        internal void StartAction()
        {

            StartCoroutine(CoMakeFlow());
        }

        private IEnumerator CoMakeFlow()
        {
            IsActive = true;

            Make.Open();

            yield return CoStartWait();

            yield return CoRoulette();

            yield return new WaitForSeconds(0.8f);

            yield return CoGetReward();

            Make.Close();

            yield return new WaitUntil(() => Make.IsCloseFinish);

            Make.Finish();

            IsActive = false;
        }

        #region 各ステップのCoroutine

        private IEnumerator CoStartWait()
        {
            bool IsTimeUp = false;

            // A 15-count start timer; a decide input or its expiry starts the roulette.
            Timer.SetTimer(START_TIMER, true);
            Timer.StartTimer(() => IsTimeUp = true);
            yield return new WaitUntil(() => UJKIO.IsDecideTrigger() || IsTimeUp);

            CallStartRouletteSE();

            Timer.StopTimer();
        }
        private IEnumerator CoRoulette()
        {
            bool IsSelect = false;

            // Runs as its own coroutine so this one can watch for the stop input while the
            // roulette plays.
            StartCoroutine(Make.StartRoulette(() => IsSelect = true));

            yield return new WaitUntil(() => (Gauge.IsActive && UJKIO.IsDecideTrigger()) || IsSelect);

            Make.StopRoulette();
            // After a stop, waits for the judge view to finish.
            yield return new WaitUntil(() => IsSelect);
        }

        private IEnumerator CoGetReward()
        {
            // NeedCount 2 with Value 5 gives get 2 and remain 3; NeedCount 6 with Value 4 gives
            // get 4 and remain 0.
            int get = Currency.NeedCount <= Gauge.Value ? Currency.NeedCount : Gauge.Value;
            int remain = Gauge.Value - get;

            yield return Stamp.StartEffect(get);

            // Saved before GetMakeReward, because a reached target moves TargetNormaIndex on, and
            // the reward played must be the one just reached.
            var index = Currency.TargetNormaIndex;
            var norma = false;
            (norma, Currency) = EventListener.GetMakeReward(get);

            UpdateVisible();

            if (norma)
            {
                // Init runs before Play, each to completion.
                yield return Reward.Init(IconPool, RewardList[index]);
                yield return Reward.Play(10);

                // Leftover ice is stamped onto the next card; a threshold it reaches grants that
                // card's reward too.
                if (remain > 0)
                {
                    // Same image rule as Setup, applied to the target after the one just reached.
                    var image = BaseID.GetCategory(RewardList[Currency.TargetNormaIndex]) == ItemCategory.Gear ? null : IconPool.Rent(RewardList[Currency.TargetNormaIndex]);
                    Stamp.Setup(image, Currency);
                    yield return Stamp.StartEffect(remain);
                    index = Currency.TargetNormaIndex;
                    (norma, Currency) = EventListener.GetMakeReward(remain);
                    UpdateVisible();
                    if (norma)
                    {
                        yield return Reward.Init(IconPool, RewardList[index]);
                        yield return Reward.Play(10);
                    }
                }
            }
        }

        #endregion

        private bool IsDecideTrigger
        {
            get { return UJKIO.IsDecideTrigger() || TouchTrigger.IsTriggered; }
        }

        private void CallStartRouletteSE()
        {
            UJKAudio.PlaySfx("SFX_SYS_INPUT1");
        }
    }
}
