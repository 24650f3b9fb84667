/*
 * Runs the Halloween bingo trade event through IEventMain, connecting saved user data, server-side
 * event settings and the bingo scene. Init loads reward icons, builds the trade item list from the
 * event settings plus the user's acquired counts, and initializes the bingo scene. IsOpen becomes
 * true only when that scene reports a complete init. The opening, result and ending coroutines
 * hand control to the title shutter and bingo scene. Finish writes the scene's acquired counts,
 * card number and opened numbers back into user data, marks it dirty and recomputes progress.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ChaseGame.UserData;
using UJKNET.UjkXrpcModuleTypes;
using UnityEngine;
using ChaseGame.EventTrade.Wedding;
using TMPro;
using ChaseGame.UI;

namespace ChaseGame.EventTrade.Halloween
{
    public class HalloweenEvent : MonoBehaviour, IEventMain
    {
        [SerializeField]
        private HalloweenEventTitle OPScene;
        [SerializeField]
        private HalloweenEventBingoScene BingoScene;

        private ItemIconPool ItemIconPool;

        private void OnDestroy() => DisposeItemIconPool();

        private void DisposeItemIconPool()
        {
            if (ItemIconPool != null)
            {
                ItemIconPool.Dispose();
                ItemIconPool = null;
            }
        }

        private SystemEventData2310Halloween SystemData { get; set; }

        private Event2310HalloweenData UserData => XrpcDataManager.Instance.EventData.Event2310Halloween;
        private UserCustomizeData PlayData => XrpcDataManager.Instance.UserCustomize;

        public bool IsOpen { get; private set; }
        /// <summary>
        /// Stored inverted: the user data keeps whether the event was started, so setting
        /// IsFirstEvent false records isStartEvent as true.
        /// </summary>
        public bool IsFirstEvent { get => !UserData.isStartEvent; set => UserData.isStartEvent = !value; }
        public float EventProgress { set { UserData.progress = value; } }
        public int PlayCount { get => UserData.count; set => UserData.count = value; }

        /// <summary>
        /// Init sets this to FIRST, and PlayOpening passes it to the title, which picks its close
        /// animation from it.
        /// </summary>
        private WeddingEvent.TradeType CurrentType = WeddingEvent.TradeType.NONE;

        public IEnumerator Init(SystemEventDataBase systemEventData)
        {
            if (systemEventData is SystemEventData2310Halloween halloween)
            {
                SystemData = systemEventData as SystemEventData2310Halloween;

                ItemIconPool = new ItemIconPool();
                if (ItemIconPool == null)
                    yield break;
                yield return ItemIconPool.Reload(SystemData.rewards);

                // Returns null when the lists have different lengths, which makes BingoScene.Init
                // stop early so IsOpen stays false.
                var itemList = GenerateRewardItem(SystemData.rewards, SystemData.prices, UserData.acquiredItems, SystemData.maxRemain);
                var charaID = 11;
                CurrentType = WeddingEvent.TradeType.FIRST;
                yield return BingoScene.Init(ItemIconPool, itemList, UserData.bingoCardNumber, UserData.openedNumbers, SystemData.period_message, SystemData.addExtraBallRate, charaID, IsFirstEvent);

                // The scene leaves IsInitComplete false when it has no items, so the event is not
                // marked open.
                if (BingoScene.IsInitComplete == false)
                    yield break;

                IsOpen = true;
            }
        }

        public IEnumerator Finish()
        {
            // Clearing the first-event flag here means the intro is skipped on later plays.
            IsFirstEvent = false;
            PlayCount += 1;

            (UserData.acquiredItems, UserData.bingoCardNumber, UserData.openedNumbers) = BingoScene.ItemResult;
            UserData.dirty = true;

            // Progress leaves out the last reward. For example, acquired [1,2,5] and maxRemain
            // [2,2,9] give (1+2)/(2+2) = 0.75; an empty list takes nothing and yields 0.
            var progressAcquiredCount = UserData.acquiredItems.Take(UserData.acquiredItems.Count() - 1);
            float totalAcquired = 0f;
            float totalMax = 0f;
            for (int i = 0; i < progressAcquiredCount.Count(); i++)
            {
                totalAcquired += progressAcquiredCount.ElementAt(i);
                totalMax += SystemData.maxRemain.ElementAt(i);
            }

            // Guards the division: with no counted maximum, progress is 0 instead of NaN.
            var progress = (float)(totalMax == 0 ? 0 : totalAcquired / totalMax);
            EventProgress = progress * 1f;
            yield return null;
        }

        /// <summary>
        /// The title closes first, then the bingo scene is readied behind it before the title opens
        /// again. Without an OPScene, Ready is not called from here.
        /// </summary>
        public IEnumerator PlayOpening()
        {
            if (OPScene != null)
            {
                OPScene.Close(CurrentType, 5f);
                CallStartBGM();
                yield return new WaitUntil(() => OPScene.IsClosed);

                yield return BingoScene.Ready();
                yield return OPScene.Open();
            }
            yield return null;
        }

        public IEnumerator PlayResult(IResultInfo resultInfo)
        {
            yield return BingoScene.Play(IsFirstEvent);
        }

        public IEnumerator PlayModeSelect()
        {
            yield return null;
        }

        public IEnumerator PlayEnding()
        {
            CallStopBGM();
            BingoScene.Finish();
            yield return null;
        }

        /// <summary>
        /// Pads the acquired list with zeros in place when it is shorter than the reward ids, so a
        /// newly added reward starts at 0. Any other length mismatch returns null.
        /// </summary>
        private List<TradeItem> GenerateRewardItem(List<string> id, List<int> price, List<int> acquired, List<int> max)
        {
            int count = id.Count;
            if (acquired.Count < count)
                for (int i = 0, size = count - acquired.Count; i < size; i++)
                    acquired.Add(0);
            if (count != price.Count || count != acquired.Count || count != max.Count)
                return null;
            var result = new List<TradeItem>();
            for (int i = 0; i < count; i++)
            {
                var item = new TradeItem(id[i], price[i], acquired[i], max[i]);
                result.Add(item);
            }
            return result;
        }

        // ★　＃音♪　以下サウンド関連　＃音♪　★

        private void CallStartBGM() => UJKAudio.PlayMenuBgm("BGM_EVENT9");
        private void CallStopBGM() => UJKAudio.StopBgm("BGM_EVENT9");
    }
}
