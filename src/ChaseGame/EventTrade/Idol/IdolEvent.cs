/*
 * Runs the 2309 idol trade event. Init loads the event's system data, builds the first and second
 * reward lists from it and the saved user data, and hands them to the trade scene. PlayOpening,
 * PlayResult and PlayEnding then drive the title shutter, trade play and teardown in that order.
 * Finish writes the trade results back into the saved user data, marks it dirty and derives
 * overall progress. User data is read through XrpcDataManager on every access, so every write here
 * lands directly in the shared event save.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UJKNET.UjkXrpcModuleTypes;
using ChaseGame.UserData;

namespace ChaseGame.EventTrade.Idol
{
    public class IdolEvent : MonoBehaviour, IEventMain
    {
        [SerializeField]
        private IdolEventTitle OPScene;
        [SerializeField]
        private IdolEventTradeScene TradeScene;

        /// <summary>
        /// Created in Init and released in OnDestroy; it is handed to the trade scene for reward
        /// icons.
        /// </summary>
        private ItemIconPool ItemIconPool;

        private void OnDestroy()
        {
            if (ItemIconPool != null)
            {
                ItemIconPool.Dispose();
                ItemIconPool = null;
            }
        }

        /// <summary>
        /// Set only when Init receives idol event data; Finish reads it for the per-item maximums.
        /// </summary>
        private UJKNET.UjkXrpcModuleTypes.SystemEventData2309Idol SystemData { get; set; }

        /// <summary>
        /// Not cached: each access fetches the current event save, so writes go straight to the
        /// shared object.
        /// </summary>
        private ChaseGame.UserData.Event2309Data UserData
        {
            get
            {
                return XrpcDataManager.Instance.EventData.Event2309;
            }
        }

        /// <summary>
        /// Stays NONE until Init gets idol data; SECOND means the second reward list is non-empty
        /// and both stages are traded.
        /// </summary>
        private WeddingEvent.TradeType CurrentType = WeddingEvent.TradeType.NONE;

        /// <summary>
        /// Becomes true only after the trade scene reports a completed init.
        /// </summary>
        public bool IsOpen
        {
            get; private set;
        }

        /// <summary>
        /// Stored inverted: the save keeps a started flag, so setting this to false marks the event
        /// as started.
        /// </summary>
        public bool IsFirstEvent
        {
            get { return !UserData.isStartEvent; }
            set { UserData.isStartEvent = !value; }
        }

        public float EventProgress
        {
            set { UserData.progress = value; }
        }

        public int PlayCount
        {
            get
            {
                return UserData.count;
            }
            set
            {
                UserData.count = value;
            }
        }

        public IEnumerator Init(UJKNET.UjkXrpcModuleTypes.SystemEventDataBase systemEventData)
        {
            // Any other event data type leaves the event closed and does nothing.
            if (systemEventData is UJKNET.UjkXrpcModuleTypes.SystemEventData2309Idol)
            {
                SystemData = systemEventData as UJKNET.UjkXrpcModuleTypes.SystemEventData2309Idol;
                ItemIconPool = new ItemIconPool();
                if (ItemIconPool == null) { yield break; }
                // Union merges both reward ID lists without duplicates, so an item offered in both
                // stages is loaded once.
                yield return ItemIconPool.Reload(SystemData.firstReward.Union(SystemData.secondReward));
                // GenerateRewardItem may append zeros to the saved acquired lists; a null result
                // means the list lengths disagreed.
                List<TradeItem> first = GenerateRewardItem(SystemData.firstReward, SystemData.firstPrice, UserData.firstAcquiredItems, SystemData.firstMaxRemain);
                List<TradeItem> second = GenerateRewardItem(SystemData.secondReward, SystemData.secondPrice, UserData.secondAcquiredItems, SystemData.secondMaxRemain);
                // A null or empty second list runs the first stage alone.
                CurrentType = (second == null || second.Count == 0) ? WeddingEvent.TradeType.FIRST : WeddingEvent.TradeType.SECOND;
                int CharaID = 10;
                yield return TradeScene.Init(ItemIconPool,
                       first, UserData.firstCurrencyCount,
                       second, UserData.secondCurrencyCount,
                      SystemData.period_message, CurrentType, CharaID);
                if (!TradeScene.IsInitComplete)
                {
                    yield break;
                }
                IsOpen = true;
            }
        }

        /// <summary>
        /// Copies the trade scene's first-stage results, and second-stage results when that stage
        /// ran, into the save.
        /// </summary>
        public IEnumerator Finish()
        {
            IsFirstEvent = false;
            PlayCount += 1;
            UserData.firstAcquiredItems = TradeScene.FirstResult.result;
            UserData.firstCurrencyCount = TradeScene.FirstResult.count;
            UserData.dirty = true;

            // The last acquired entry is left out of the rate. Example: acquired [2,3,1] with
            // firstMaxRemain starting [5,5] gives (2+3)/(5+5) = 0.5.
            var firstAcquired = UserData.firstAcquiredItems.Take(UserData.firstAcquiredItems.Count - 1);
            float firstResult = 0f;
            float firstMaxResult = 0f;
            for (var i = 0; i < firstAcquired.Count(); i++)
            {
                firstResult += firstAcquired.ElementAt(i);
                firstMaxResult += SystemData.firstMaxRemain[i];
            }

            // A zero maximum yields rate 0 instead of dividing by zero.
            float firstRate = (firstMaxResult == 0) ? 0f : firstResult / firstMaxResult;

            // The same accumulators are reused for the second stage; without this reset the first
            // stage's sums would carry into secondRate.
            firstResult = 0;
            firstMaxResult = 0;
            // For a first-only event secondRate stays 0, so progress tops out at 0.5.
            if (CurrentType == WeddingEvent.TradeType.SECOND)
            {
                UserData.secondAcquiredItems= TradeScene.SecondResult.result;
                UserData.secondCurrencyCount = TradeScene.SecondResult.count;
                var secondAcquired = UserData.secondAcquiredItems.Take(UserData.secondAcquiredItems.Count - 1);

                for (var i = 0; i < secondAcquired.Count(); i++)
                {
                    firstResult += secondAcquired.ElementAt(i);
                    firstMaxResult += SystemData.secondMaxRemain[i];
                }

            }
            float secondRate = (firstMaxResult == 0) ? 0f : firstResult / firstMaxResult;
            // Each stage counts for half: rates 0.5 and 1.0 give progress 0.75.
            EventProgress = firstRate * 0.5f + secondRate * 0.5f;

            yield return null;
        }

        public IEnumerator PlayOpening()
        {
            // Without a title object the opening is skipped entirely, including the BGM.
            if (OPScene != null)
            {
                // The title closes according to the stage type over 5 seconds; the trade scene is
                // readied only after the title has fully closed, and then the title opens again.
                OPScene.Close(CurrentType, 5f);
                CallStartBGM();
                yield return new WaitUntil(() => OPScene.IsClosed);
                yield return TradeScene.Ready();
                yield return OPScene.Open();
            }
        }

        public IEnumerator PlayResult(IResultInfo resultInfo)
        {
            // Passes whether the save still records the event as never finished.
            yield return TradeScene.Play(IsFirstEvent);
        }

        public IEnumerator PlayModeSelect()
        {
            yield return null;
        }

        public IEnumerator PlayEnding()
        {
            CallStopBGM();
            TradeScene.Finish();
            yield return null;
        }

        /// <summary>
        /// Builds one TradeItem per reward ID from parallel lists. An acquired list shorter than
        /// the ID list is padded with zeros in place, so the caller's saved list grows; any other
        /// length mismatch returns null. Example: 3 IDs with acquired [1] become acquired [1,0,0].
        /// </summary>
        private List<TradeItem> GenerateRewardItem(List<string> id, List<int> price, List<int> acquired, List<int> max)
        {
            int length = id.Count;
            if (acquired.Count < length)
            {
                int remain = length - acquired.Count;
                for (int i = 0; i < remain; i++)
                {
                    acquired.Add(0);
                }
            }
            if (length != price.Count || length != acquired.Count || length != max.Count) { return null; }

            List<TradeItem> result = new List<TradeItem>();
            for (int i = 0; i < length; i++)
            {
                var item = new TradeItem(id[i], price[i], acquired[i], max[i]);
                result.Add(item);
            }

            return result;
        }

        private void CallStartBGM()
        {
            OBLAZAAudio.PlayMenuBgm("BGM_EVENT7");
        }

        private void CallStopBGM()
        {
            OBLAZAAudio.StopBgm("BGM_EVENT7");
        }


    }
}
