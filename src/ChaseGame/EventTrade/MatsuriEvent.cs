/*
 * Runs the festival trade event's lifecycle for the IEventMain host. Init loads the reward icons,
 * builds the first and second reward item lists from period data and saved user data, picks the
 * starting trade type and initializes the trade scene, and sets IsOpen only if that succeeds.
 * PlayOpening closes the title, starts BGM, readies the trade scene and reopens the title.
 * PlayResult feeds a fixed battle reward into the trade scene, and PlayEnding stops BGM and
 * finishes the scene. Finish writes the trade results back into saved data and recomputes overall
 * progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UJKNET.UjkXrpcModuleTypes;
using ChaseGame.UserData;

namespace ChaseGame.EventTrade
{
    /// <summary>
    /// 祭ワット基礎トレードイベント処理
    /// </summary>
    public class MatsuriEvent : MonoBehaviour, IEventMain
    {
        [SerializeField]
        private MatsuriEventTitle OPScene = null;
        [SerializeField]
        private WeddingEventTradeScene TradeScene = null;

        //========================================================================
        // 解放処理
        //========================================================================
        void OnDestroy()
        {
            // The icon pool exists only after Init has created it, so if the component is
            // destroyed before Init ran, the release is skipped.
            if(ItemIconPool != null)
            {
                ItemIconPool.Dispose();
                ItemIconPool = null;
            }

        }

        /// <summary>
        /// 開催期間データ
        /// </summary>
        private SystemEventData2308Matsuri SystemData { get; set; }
        /// <summary>
        /// 保存データ
        /// </summary>
        private Event2308Data UserData { get { return XrpcDataManager.Instance.EventData.Event2308; } }
        /// <summary>
        /// 初回判定: 初開催時にTrueで、プレイ回数加算後に他いじらなければ再度アクセス時に参照
        /// </summary>
        public bool IsFirstEvent { get { return !UserData.isStartEvent;  } set { UserData.isStartEvent = !value; } }
        /// <summary>
        /// データ用: 進捗度合いセット
        /// </summary>
        public float EventProgress { set { UserData.progress = value; } }
        /// <summary>
        /// データ用: プレイ回数セット
        /// </summary>
        public int PlayCount { get { return UserData.count; } set { UserData.count = value; } }
        /// <summary>
        /// 基礎演出情報
        /// </summary>
        public bool IsOpen { get; private set; }
        /// <summary>
        /// 選択中タイプ
        /// </summary>
        private WeddingEvent.TradeType CurrentType = WeddingEvent.TradeType.NONE;

        //景品アイテム一覧
        private ItemIconPool ItemIconPool;
        /// <summary>
        /// 戦闘参加対象のレースの総数
        /// </summary>
        private const int BATTLE_REWARD_COUNT = 18;

        /// <summary>
        /// 初期化処理(UI確定後)
        /// </summary>
        public IEnumerator Init(SystemEventDataBase systemEventData)
        {
            // 外から設定された開始ライディングバトルの日時開催情報で開催情報の更新処理
            if (systemEventData is SystemEventData2308Matsuri)
            {
                // Everything from here runs only for SystemEventData2308Matsuri; any other data
                // type leaves IsOpen false and the coroutine simply ends.
                this.SystemData = (systemEventData as SystemEventData2308Matsuri);

                // アイコン読み込み開始
                ItemIconPool = new ItemIconPool();
                if (ItemIconPool == null)
                {
                    yield break;
                }
                else
                {
                    // Union loads each icon id once, even when it appears in both reward lists.
                    yield return ItemIconPool.Reload(SystemData.firstReward.Union(SystemData.secondReward));
                }
                // 第一アイテムリスト(ライディングランク)
                List<TradeItem> firstItemList = GenerateRewardItem(SystemData.firstReward,
                                                                   SystemData.firstPrice,
                                                                   UserData.firstAcquiredItems,
                                                                   SystemData.firstMaxRemain);
                // 第二アイテムリスト(戦闘ランク)
                List<TradeItem> secondItemList = GenerateRewardItem(SystemData.secondReward,
                                                                    SystemData.secondPrice,
                                                                    UserData.secondAcquiredItems,
                                                                    SystemData.secondMaxRemain);
                // 交換ページ設定
                var currentType = secondItemList == null || secondItemList.Count == 0 ? WeddingEvent.TradeType.FIRST : WeddingEvent.TradeType.SECOND;
                // The trade scene starts on SECOND when the second list has items. A null or empty
                // second list starts it on FIRST, and that includes the null returned on a length
                // mismatch.
                CurrentType = currentType;

                // Time limit in seconds; the trade scene keeps its own timer, and its last
                // parameter is the preview character, the player's as in the other shops.
                var timeLimitSec = 4;        // 制限時間
                // Both lists are passed with their saved currency counts; a null first list from
                // GenerateRewardItem is passed through unchanged.
                yield return TradeScene.Init(ItemIconPool, firstItemList, UserData.firstCurrencyCount,
                                                                    secondItemList, UserData.secondCurrencyCount,
                                                                    SystemData.period_message,
                                                                    currentType,
                                                                    GameConstants.GetCharacterID(GameConstants.Character.PLAYER1));

                // 初期化終了チェック
                if (!TradeScene.IsInitComplete)
                {
                    // 初期化失敗
                    yield break;
                }

                // ここからイベント有効化
                IsOpen = true;
            }
        }

        /// <summary>
        /// シーン退出処理(イベント終了時)
        /// </summary>
        public IEnumerator Finish()
        {
            // Clearing IsFirstEvent stores isStartEvent as true, so later visits no longer count
            // as the first.
            IsFirstEvent = false;

            PlayCount++;

            // 交換終了時に中身を保存する
            UserData.firstAcquiredItems = TradeScene.FirstResult.Item1;
            UserData.firstCurrencyCount = TradeScene.FirstResult.Item2;
            // First-page results are always written back. Second-page results are written below
            // only when the event started on SECOND.
            UserData.dirty = true;

            // Progress skips the last acquired entry. With acquired counts 2, 1, 0, 5 and max
            // remains 4, 2, 2, 9, it sums 3 over 8, giving 0.375.
            var firstTargets = UserData.firstAcquiredItems.Take(UserData.firstAcquiredItems.Count - 1);
            float firstSum = 0f;
            float firstMax = 0f;
            for (int i = 0; i < firstTargets.Count(); i++)
            {
                firstSum += firstTargets.ElementAt(i);
                firstMax += SystemData.firstMaxRemain[i];
            }
            // A zero maximum gives 0 progress instead of dividing by zero.
            float firstProg = firstMax == 0 ? 0f : firstSum / firstMax;

            float secondSum = 0f;
            float secondMax = 0f;

            if (CurrentType == WeddingEvent.TradeType.SECOND)
            {
                UserData.secondAcquiredItems = TradeScene.SecondResult.Item1;
                UserData.secondCurrencyCount = TradeScene.SecondResult.Item2;
                var secondTargets = UserData.secondAcquiredItems.Take(UserData.secondAcquiredItems.Count - 1);
                for (int i = 0; i < secondTargets.Count(); i++)
                {
                    secondSum += secondTargets.ElementAt(i);
                    secondMax += SystemData.secondMaxRemain[i];
                }
            }
            float secondProg = secondMax == 0 ? 0f : secondSum / secondMax;

            // Each page weighs half. A first progress of 0.375 with a second of 0 stores 0.1875,
            // so when the second page was not active the stored progress is at most 0.5.
            EventProgress = firstProg * 0.5f + secondProg * 0.5f;

            yield return null;
        }

        /// <summary>
        /// イベント開幕開始(初期設定アニメーションとタイトル表示演出とセーブ前に消費量を管理し、残量が超過した際に処理を分岐)
        /// </summary>
        public IEnumerator PlayOpening()
        {
            if (OPScene != null)
            {
                // Nothing here runs when OPScene is null. Otherwise the steps run in order: the
                // title closes with the current type and 5f, BGM starts, the coroutine waits for
                // IsClosed, the trade scene is readied, and only then does the title open again.
                OPScene.Close(CurrentType, 5f);
                CallStartBGM();
                yield return new WaitUntil(() => OPScene.IsClosed);
                yield return TradeScene.Ready();
                yield return OPScene.Open();
            }
        }

        /// <summary>
        /// リザルト表示演出開始
        /// </summary>
        public IEnumerator PlayResult(IResultInfo resultInfo)
        {
            // 戦闘
            // 参加で獲得トレード数を一定数に
            var battleReward = CalcBattleReward(resultInfo);
            // The result info does not change the amount, since CalcBattleReward always yields
            // BATTLE_REWARD_COUNT, which is 18.
            yield return TradeScene.Play(battleReward);
        }

        /// <summary>
        /// ローディングからイベント画面へのアニメーション開始
        /// </summary>
        public IEnumerator PlayModeSelect()
        {
            yield return null;
        }

        /// <summary>
        /// イベント画面からトップ画面へのアニメーション開始
        /// </summary>
        public IEnumerator PlayEnding()
        {
            CallStopBGM();

            TradeScene.Finish();

            yield return null;
        }

        /// <summary>
        /// アイテムリスト生成
        /// </summary>
        private List<TradeItem> GenerateRewardItem(List<string> id, List<int> price, List<int> acquired, List<int> max)
        {
            // アイテム数
            var count = id.Count;
            // 交換状況の内部配列数 アイテム数かつ残量分の二つ分
            if (acquired.Count < count)
            {
                // 残り欲しいアイテム数
                var dalta =  count - acquired.Count;
                // 既に取得済みのアイテムと同じ数の数字を0で初期化して詰める
                for(var i = 0; i < dalta; i++)
                {
                    // Pads the caller's acquired list in place with zeros up to the item count, so
                    // the saved user-data list itself grows. For example, 3 saved entries for 5
                    // items gain two zeros.
                    acquired.Add(0);
                }
            }
            // 先にアイテム数の確認
            if (count != price.Count || count != acquired.Count || count != max.Count) { return null; }
            // Reaching this point means price, acquired and max all have one entry per id. Any
            // mismatch, including an acquired list longer than id, has already returned null.
            var ret = new List<TradeItem>();
            // 対象アイテム分のループ
            for (int i = 0; i < count; i++)
            {
                TradeItem item = new TradeItem(id[i], 
                                    price[i],
                                    acquired[i],
                                    max[i]);
                ret.Add(item);
            }
            return ret;
        }

        /// <summary>
        /// 戦闘不参加ペナルティ算出
        /// </summary>
        private int CalcBattleReward(IResultInfo info)
        {
            // The info argument is never read, so every result grants the same count.
            return BATTLE_REWARD_COUNT;
        }

        /// <summary>
        /// BGMをスタートする
        /// </summary>
        private void CallStartBGM()
        {
            UJKAudio.PlayMenuBgm("BGM_EVENT8", null);
        }
        /// <summary>
        /// BGMをストップする
        /// </summary>
        private void CallStopBGM()
        {
            UJKAudio.StopBgm("BGM_EVENT8", 1);
        }


    }
}
