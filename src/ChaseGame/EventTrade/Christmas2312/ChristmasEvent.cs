/*
 * Runs one play of the Christmas bingo event through its IEventMain steps. Init caches the event's
 * system data, loads reward icons, and builds the trade item list from system rewards, saved
 * acquired counts and per-reward caps. It hands that list and the saved bingo card to the bingo
 * scene. PlayOpening closes the title shutter, starts the event music, readies the scene and
 * reopens the title, and PlayResult runs the scene's play. Finish copies the scene's counts, card
 * number and opened numbers back into the saved event data and recomputes progress, and PlayEnding
 * stops the music and tears down the scene.
 */
namespace ChaseGame.EventTrade.Christmas2312
{
    using global::System;
    using global::System.Collections;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using UnityEngine;

    using EventXrpc = UJKNET.UjkXrpcModuleTypes.SystemEventData2312Christmas;
    using GameData = ChaseGame.UserData.Event2312ChristmasData;
    using ItemCategory = global::ItemCategory;
    using PlayData = ChaseGame.UserData.UserCustomizeData;
    using ResultInfo = global::IResultInfo;
    using XrpcManager = ChaseGame.UserData.XrpcDataManager;

    using static WeddingEvent;
    using static ChaseGame.EventTrade.Halloween.BingoAction;

    /// <summary>
    /// 2312　クリスマスイベント
    /// </summary>
    public class ChristmasEvent : MonoBehaviour, IEventMain
    {
        [SerializeField] private ChristmasEventTitle OPScene = null;
        [SerializeField] private ChristmasEventBingoScene BingoScene = null;

        /// <summary>
        /// Reward icon pool created in Init and passed to the scene for its reward popup; OnDestroy
        /// disposes it and clears the reference.
        /// </summary>
        private ItemIconPool ItemIconPool = null;

        private void OnDestroy()
        {
            if (ItemIconPool != null)
            {
                ItemIconPool.Dispose();
                ItemIconPool = null;
            }
        }

        /// <summary>
        /// システムデータキャッシュ
        /// </summary>
        private EventXrpc SystemData { get; set; } = null;
        /// <summary>
        /// セーブデータ
        /// </summary>
        private GameData UserData => XrpcManager.Instance.EventData.Event2312Christmas;
        /// <summary>
        /// プレイヤーデータ（キャラクターデータを参照する）
        /// </summary>
        private PlayData PlayData => XrpcManager.Instance.UserCustomize;
        /// <summary>
        /// 開始済み
        /// </summary>
        public bool IsOpen { get; private set; } = false;
        /// <summary>
        /// 最初のイベントか
        /// </summary>
        public bool IsFirstEvent
        {
            // Stored inverted: the save flag isStartEvent is true once an event has been played,
            // so IsFirstEvent is true while it is false, and setting IsFirstEvent to false stores
            // true.
            get => UserData.isStartEvent == false;
            set => UserData.isStartEvent = value == false;
        }
        /// <summary>
        /// イベント進度
        /// </summary>
        public float EventProgress
        {
            // Write-only; Finish sets it to the share of capped reward pieces collected, from 0 to
            // 1.
            set => UserData.progress = value;
        }
        public int PlayCount
        {
            get => UserData.count;
            set => UserData.count = value;
        }

        /// <summary>
        /// 通帳データー
        /// </summary>
        private ChaseGame.UserData.UserPossessionData PossessionData => XrpcManager.Instance.PossessionData;

        /// <summary>
        /// 初期化
        /// </summary>
        public IEnumerator Init(UJKNET.UjkXrpcModuleTypes.SystemEventDataBase systemEventData)
        {
            // Any other system data type leaves IsOpen false and the scene uninitialised.
            if (systemEventData is EventXrpc)
            {
                SystemData = systemEventData as EventXrpc;

                ItemIconPool = new ItemIconPool();

                if (ItemIconPool == null) yield break;

                // Icons are loaded before the item list is built, and the scene reuses this pool
                // for the reward shown after a trade.
                yield return ItemIconPool.Reload(SystemData.rewards);

                // Pads the saved acquired list in place and overwrites skill and ability counts
                // with owned levels; the result is null when the reward and cap lists differ in
                // length, which makes the scene's Init stop early.
                var itemList = GenerateRewardItem(SystemData.rewards, SystemData.prices, UserData.acquiredItems, SystemData.maxRemain);
                // Character ID the scene uses for its character icons and model.
                int chara = 2;
                // The title shutter reads this in PlayOpening; it stays NONE when Init received
                // other system data.
                CurrentType = TradeType.FIRST;

                // シーン初期化
                yield return BingoScene.Init(ItemIconPool, itemList, UserData.bingoCardNumber, UserData.openedNumbers, SystemData.period_message, SystemData.addExtraBallRate, chara, IsFirstEvent);
                // IsOpen is set only when the scene received a non-empty item list.
                if (!BingoScene.IsInitComplete) yield break;
                IsOpen = true;
            }
        }

        /// <summary>
        /// 終了時の結果発表終了後
        /// </summary>
        /// <returns></returns>
        public IEnumerator Finish()
        {
            // Marks the event as played, so the next run skips the intro and keeps its saved card
            // instead of drawing a new one.
            IsFirstEvent = false;
            PlayCount += 1;
            (UserData.acquiredItems, UserData.bingoCardNumber, UserData.openedNumbers) = BingoScene.ItemResult;
            UserData.dirty = true;

            // The last reward is left out of progress: for acquired [2,1,5] and maxRemain [3,3,1]
            // the first two give current 3 and max 6, so progress is 0.5; an empty list gives 0.
            var lastPieceRemove = UserData.acquiredItems.Take(UserData.acquiredItems.Count - 1);
            float current = 0;
            float max = 0;
            for (int i = 0; i < lastPieceRemove.Count(); i++)
            {
                current += lastPieceRemove.ElementAt(i);
                max += SystemData.maxRemain[i];
            }
            // Avoids dividing by zero when every counted cap is zero or nothing is left after
            // dropping the last reward.
            float result = max == 0 ? 0 : current / max;
            EventProgress = result * 1f;

            yield return null;
        }

        /// <summary>
        /// シーンレディー（オープニングが始まったら実行）
        /// </summary>
        public IEnumerator PlayOpening()
        {
            if (OPScene != null)
            {
                // Starts the title close with a time of 5, then waits for IsClosed before readying
                // the scene behind it.
                OPScene.Close(CurrentType, 5f);
                CallStartBGM();
                yield return new WaitUntil(() => OPScene.IsClosed);

                yield return BingoScene.Ready();

                // The title opens again only after the scene's actions and character model are
                // ready.
                yield return OPScene.Open();
            }
            yield return null;
        }

        /// <summary>
        /// 結果報告
        /// </summary>
        public IEnumerator PlayResult(IResultInfo resultInfo)
        {
            // IsFirstEvent is still true here on a first run because only Finish clears it; the
            // scene uses it to decide whether to show the intro.
            yield return BingoScene.Play(IsFirstEvent);
        }

        /// <summary>
        /// モード選択シーン初期開始
        /// </summary>
        public IEnumerator PlayModeSelect()
        {
            yield return null;
        }

        /// <summary>
        /// 結果報告終わって、TOPシーン終わって、なんかある場合はここで
        /// </summary>
        /// <returns></returns>
        public IEnumerator PlayEnding()
        {
            // Stops the track started in PlayOpening and has the scene dispose its own icon pools
            // and drop its handlers.
            CallStopBGM();
            BingoScene.Finish();
            yield return null;
        }

        /// <summary>
        /// リワードアイテムリストを作る
        /// </summary>
        private List<TradeItem> GenerateRewardItem(List<string> id, List<int> price, List<int> acquired, List<int> max)
        {
            int rewardCount = id.Count;
            // Rewards added after the save was made get zero counts, e.g. 5 rewards with 3 saved
            // counts appends two zeros; the list is the saved acquiredItems, so the padding
            // changes the save data too.
            if (acquired.Count < rewardCount)
            {
                int getPlusPieceCount = rewardCount - acquired.Count;
                for (int i = 0; i < getPlusPieceCount; i++)
                {
                    acquired.Add(0);
                }
            }

            // A mismatch returns null, which makes the scene's Init end without completing.
            if (rewardCount != acquired.Count || rewardCount != max.Count) return null;

            InitItemAcquired(id, acquired);

            List<TradeItem> result = new List<TradeItem>();
            for (int i = 0; i < rewardCount; i++)
            {
                // Each item pairs a reward ID with its acquired count and cap by index.
                TradeItem item = new TradeItem(id[i], 0, acquired[i], max[i]);
                result.Add(item);
            }
            return result;
        }

        /// <summary>
        /// 報酬獲得数更新
        /// </summary>
        private void InitItemAcquired(List<string> idList, List<int> acquiredList)
        {
            // 通帳から取得済みのスキルとアビリティの情報をアイテム取得数に上書きする
            MasterDataManager md = MasterDataManager.GetInstance();

            // Each skill in master data is checked; a reward whose ID is SKIL plus the eight-digit
            // zero-padded skill ID (skill 42 gives SKIL00000042) takes the owned skill level as
            // its count, replacing the saved value.
            foreach (var data in md.SkillData.param)
            {
                var skillId = data.skillID;
                var level = PossessionData.GetSkillLevel(skillId);
                for (int i = 0; i < idList.Count && i < acquiredList.Count; i++)
                {
                    if (idList[i] == "SKIL" + skillId.ToString("D8"))
                    {
                        acquiredList[i] = level;
                        break;
                    }
                }
            }

            // Same matching for abilities with the ABIL prefix, so owned levels override saved
            // counts for these rewards.
            foreach (var data in md.AbilityData.param)
            {
                var abilityId = data.abilityID;
                var level = PossessionData.GetAbilityLevel(abilityId);
                for (int i = 0; i < idList.Count && i < acquiredList.Count; i++)
                {
                    if (idList[i] == "ABIL" + abilityId.ToString("D8"))
                    {
                        acquiredList[i] = level;
                        break;
                    }
                }
            }
        }

        private void CallStartBGM()
        {
            OBLAZAAudio.PlayMenuBgm("BGM_EVENT7");
        }

        private void CallStopBGM()
        {
            OBLAZAAudio.StopBgm("BGM_EVENT7", 1f);
        }

        /// <summary>
        /// 現在の取引タイプ
        /// </summary>
        private TradeType CurrentType = TradeType.NONE;
    }
}
