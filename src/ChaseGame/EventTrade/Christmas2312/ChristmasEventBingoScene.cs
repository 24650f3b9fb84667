/*
 * Drives the bingo scene and the reward shop behind it. Init stores the item list, saved card
 * number and opened numbers and loads icons. It then sets up the trade, select, page, timer and
 * exit actions on a shared TradeEvent and subscribes this class's handlers, and Ready prepares
 * those actions and the character model. Play shows the intro on a first run and draws one or two
 * new numbers. On a bingo it opens the shop until a trade, a time-up or an exit sets
 * IsFinishRequest; without a bingo only the timer and exit run. ItemResult reports the outcome,
 * and Finish releases pools and handlers.
 */
namespace ChaseGame.EventTrade.Christmas2312
{
    using ChaseGame.EventTrade.Halloween;
    using global::System;
    using global::System.Collections;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using TMPro;
    using UnityEngine;

    using EventXrpc = UJKNET.UjkXrpcModuleTypes.SystemEventData2312Christmas;
    using GameData = ChaseGame.UserData.Event2312ChristmasData;
    using Rarity = ChaseGame.LoginBonusRarity;

    using BingoAction = ChaseGame.EventTrade.Halloween.BingoAction;
    using static WeddingEvent;
    using static WeddingEventScene;

    /// <summary>
    /// 2312　クリスマスイベントシーン
    /// </summary>
    internal class ChristmasEventBingoScene : WeddingEventScene
    {
        /// <summary>
        /// Timer length handed to CheckTimerAction; its unit is defined by that action.
        /// </summary>
        private const int SCENE_TIMER_COUNT = 30;

        [SerializeField][Header("イベント")] private BingoCommonEvent BingoCommonEvent = null;
        [SerializeField] private TradeEvent TradeEvent = null;

        [SerializeField][Header("アクション")][Space] private BingoAction BingoAction = null;
        [SerializeField] private TradeRewardAction TradeRewardAction = null;
        [SerializeField] private ChristmasTradeAction TradeAction = null;
        [SerializeField] private SelectAction SelectAction = null;
        [SerializeField] private PageChangeAction PageChangeAction = null;
        [SerializeField] private CheckTimerAction CheckTimerAction = null;
        [SerializeField] private ExitAction ExitAction = null;

        [SerializeField][Space][Header("画像やモデル")] private TradeItemIconPool ItemIconPool = null;
        [SerializeField] private TradeCharaIconPool CharaIconPool = null;
        [SerializeField] private EventCharacterModel CharaModel = null;

        [SerializeField][Space][Header("情報")]private ChaseGame.EventTrade.Halloween.IntroUI IntroUI = null;
        [SerializeField] private Animator sceneAnim = null;
        [SerializeField] private Animator shopAnim = null;
        [SerializeField] private Animator bingoAnim = null;
        [SerializeField] private TextMeshProUGUI periodText = null;

        /// <summary>
        /// 交換項品リスト
        /// </summary>
        private List<TradeItem> ItemList = null;
        /// <summary>
        /// リワードのアイコンプール
        /// </summary>
        private ItemIconPool RewardIconPool = null;
        /// <summary>
        /// ビンゴカードナンバー
        /// </summary>
        private int BingoCardNunber;
        /// <summary>
        /// ボール追加出現確率
        /// </summary>
        private float AddExtraBallRate;
        /// <summary>
        /// 開かれた数字
        /// </summary>
        private List<int> OpenedNumbers;

        /// <summary>
        /// Overwritten by Init before Ready builds the model with it.
        /// </summary>
        private int CharaID = 1;
        /// <summary>
        /// Reused for each model build; CoInitCharaModel fills it from the character's master data
        /// defaults.
        /// </summary>
        private CharacterModelCustomize defaultCustomize = new CharacterModelCustomize();

        /// <summary>
        /// 初期化が完了したか
        /// </summary>
        public bool IsInitComplete { get; private set; } = false;
        /// <summary>
        /// Set by CoTrade, TimeUp and RequestExit; Play waits on it to leave either the shop or the
        /// no-bingo wait.
        /// </summary>
        private bool IsFinishRequest { get; set; } = false;

        /// <summary>
        /// 前回プレビュー中に表示していたアイテムID（差し替え元）
        /// </summary>
        string lastPreviewItemId = null;

        /// <summary>
        /// 初期化
        /// </summary>
        internal IEnumerator Init(ItemIconPool itemIconPool, List<TradeItem> itemList, int bingoCardNumber, List<int> openedNumbers, string period, float addExtraBallRate, int charaID, bool isFirstEvent)
        {
            // Pool owned by ChristmasEvent and used only for the reward popup in CoTrade; the
            // serialized pools are this scene's own.
            RewardIconPool = itemIconPool;

            CharaID = charaID;
            // 交換候補リストの内容確認
            ItemList = itemList;
            BingoCardNunber = bingoCardNumber;
            // Keeps the caller's list, so numbers added in Play and the clear in UpdateBingoSheet
            // change the saved list ChristmasEvent passed in.
            OpenedNumbers = openedNumbers;
            AddExtraBallRate = addExtraBallRate;
            // A null or empty list ends Init with IsInitComplete false, which leaves the event
            // closed.
            if (ItemList == null || ItemList.Count() == 0) yield break;

            IEnumerable<string> pieceList = ItemList.Select(item => item.ID);

            yield return ItemIconPool.Reload(pieceList);
            yield return CharaIconPool.Reload(pieceList, CharaID);

            SetPeriod(period);

            // On a first run the saved card is replaced by a random one and its opened numbers are
            // cleared before the card is set up.
            if (isFirstEvent) UpdateBingoSheet();

            BingoAction.Setup(BingoCardNunber, openedNumbers);

            // Currency starts at zero and is what the trade button checks with CanConsume.
            TradeCurrency Count = new TradeCurrency(0);
            TradeRewardAction.Setup(TradeEvent);
            CheckTimerAction.Setup(TradeEvent, SCENE_TIMER_COUNT);
            // Preselects the first item not sold out with Remain zero or more, then falls back to
            // one with negative Remain; if every item is sold out nothing is selected and the
            // trade button is disabled.
            var selectedItem = ItemList.FirstOrDefault(x =>
            {
                // 在庫がある
                return x.IsSoldOut == false && x.Remain >= 0;
            });
            if (selectedItem == null)
            {
                //　在庫がないものから自動選択確認
                selectedItem = ItemList.FirstOrDefault(x =>
                {
                    // 在庫がある
                    return x.IsSoldOut == false && x.Remain < 0;
                }
                );
            }
            TradeAction.Setup(TradeEvent, Count, TradeType.FIRST, selectedItem);
            SelectAction.Setup(TradeEvent);
            PageChangeAction.Setup(TradeEvent, ItemIconPool, CharaIconPool, itemList, TradeType.FIRST);
            ExitAction.Setup(TradeEvent);

            // Subscribed here; Finish removes the page, time-up, trade and select handlers.
            TradeEvent.PageUpdated += OnTradePageUpdated;
            TradeEvent.Trade += Trade;
            TradeEvent.TimeUp += TimeUp;
            TradeEvent.SelectItem += Select;
            TradeEvent.RequestExit += RequestExit;

            IsInitComplete = true;
        }

        /// <summary>
        /// 準備
        /// </summary>
        internal IEnumerator Ready()
        {
            TradeRewardAction.Ready();
            CheckTimerAction.Ready();

            PageChangeAction.Ready(1);
            SelectAction.Ready();
            TradeAction.Ready();
            ExitAction.Ready();

            // The model gets the human body role before it is built with the default outfit.
            CharaModel.Ready(CharaEquipRole.HitoBody);

            yield return CoInitCharaModel(CharaID);
        }

        internal IEnumerator Play(bool isFirstEvent)
        {
            if (isFirstEvent)
            {
                IntroUI.StartIntro();
                yield return new WaitUntil(() => IntroUI.IsActive == false);
            }
            else IntroUI.IntroFinish();

            // Numbers are drawn before the animation and appended afterwards, so the animation
            // sees only this play's numbers.
            var currentPlayDrawNumbers = CurrencyDrawNumbers(OpenedNumbers);
            yield return BingoAction.CoPlayOpenAnimation(currentPlayDrawNumbers);
            foreach (var item in currentPlayDrawNumbers) OpenedNumbers.Add(item);

            // ビンゴ判定
            var bingoList = BingoAction.CheckBingo(3);
            // A non-empty bingo list opens the shop; null or empty takes the timer-only path.
            if (bingoList != null && bingoList.Count > 0)
            {
                #region isEnableなやつ
                // The next card is drawn before the bingo animation, while bingoList still holds
                // lines from the old card, so the saved result is the fresh card with no opened
                // numbers.
                yield return new WaitForSeconds(1f);
                // 新たなビンゴシートを作る
                UpdateBingoSheet();
                // ビンゴ演出を行う
                yield return BingoAction.CoPlayBingoAnimation(bingoList);


                bingoAnim.SetTrigger("in");
                yield return new WaitForSeconds(3f);
                shopAnim.SetTrigger("in");

                // Only in the shop does a time-up trade the selected item; TimeUp from Init stays
                // subscribed as well.
                TradeEvent.TimeUp += TimeUpTrade;
                SelectAction.StartAction();
                SelectAction.SelectCursor(TradeAction.SelectedItem);

                CheckTimerAction.Ready();
                CheckTimerAction.StartAction();

                TradeAction.StartAction();
                PageChangeAction.StartAction();

                // The UI unlocks only after every shop action has started.
                TradeEvent.UILock(false);

                yield return new WaitUntil(() => IsFinishRequest);

                // Removed so a later time-up no longer starts a trade.
                TradeEvent.TimeUp -= TimeUpTrade;
                #endregion
            }
            else
            #region NoEnable
            {
                // Without a bingo the player can only wait for the timer or exit.
                CheckTimerAction.Ready();
                CheckTimerAction.StartAction();
                ExitAction.StartAction();
                yield return new WaitUntil(() => IsFinishRequest);
            }
            #endregion

            #region result
            TradeEvent.UILock(true);

            // Waits for any reward popup started by CoTrade, including one from a time-up trade,
            // before the actions are finished.
            yield return new WaitUntil(() => TradeRewardAction.IsActive == false);

            // アクション終了
            SelectAction.Finish();
            CheckTimerAction.Finish();
            ExitAction.Finish();

            #endregion

            shopAnim.SetTrigger("out");
        }

        /// <summary>
        /// 終わり
        /// </summary>
        internal void Finish()
        {
            // Releases this scene's own icon pools; RewardIconPool belongs to ChristmasEvent,
            // which disposes it in OnDestroy.
            ItemIconPool.Dispose();
            CharaIconPool.Dispose();
            TradeEvent.PageUpdated -= OnTradePageUpdated;
            TradeEvent.TimeUp -= TimeUp;
            TradeEvent.Trade -= Trade;
            TradeEvent.SelectItem -= Select;
            CharaModel.Finish();
        }

        /// <summary>
        /// 開かれる数字
        /// </summary>
        private List<int> CurrencyDrawNumbers(List<int> openedNumber)
        {
            // Shuffles 1 to 9 by random sort keys and drops opened ones: with {1, 5, 9} opened six
            // remain, and a roll of 0.13 against a rate of 0.2 draws two, otherwise one; with all
            // nine open the result is empty.
            List<int> drawNumbers = Enumerable.Range(1, 9).OrderBy(x => UnityEngine.Random.Range(0f, 1f)).ToList<int>();
            drawNumbers.RemoveAll((int x) => openedNumber.Contains(x));

            // Two numbers need at least two left, so a single remaining number is always drawn
            // alone.
            var drawNumberCount = (drawNumbers.Count >= 2 && UnityEngine.Random.Range(0f, 1f) < AddExtraBallRate) ? 2 : 1;
            var result = drawNumbers.Take(drawNumberCount).ToList<int>();
            return result;
        }

        /// <summary>
        /// リザルト用情報
        /// </summary>
        public (List<int> countList, int sheetNumber, List<int> openedNumbers) ItemResult => Result(ItemList);

        /// <summary>
        /// 最初のイベント用リザルト情報
        /// </summary>
        private (List<int> countList, int sheetNumber, List<int> openedNumbers) Result(List<TradeItem> list)
        {
            // Counts follow ItemList order, which matches the reward order ChristmasEvent built,
            // so Finish can save them by index.
            var countList = list.Select(i => i.AcquiredCount).ToList();
            return (countList, BingoCardNunber, OpenedNumbers);
        }

        /// <summary>
        /// キャラモデル初期化
        /// </summary>
        private IEnumerator CoInitCharaModel(int chara)
        {
            // Fills the reused customize object with the character's default human and oni parts
            // before the model is built.
            CharaDataParam charaData = MasterDataManager.GetInstance().CharaData.GetCharaData(chara);
            defaultCustomize.idHitoHeadAcc = charaData.defaultHitoHeadAccID;
            defaultCustomize.idHitoBody = charaData.defaultHitoBodyAccID;
            defaultCustomize.idHitoShoes = charaData.defaultHitoFootAccID;
            defaultCustomize.idHitoOthers = charaData.defaultHitoOthersAccID;
            defaultCustomize.idOniHeadAcc = charaData.defaultOniHeadAccID;
            defaultCustomize.idOniBody = charaData.defaultOniBodyAccID;
            defaultCustomize.idOniShoes = charaData.defaultOniFootAccID;
            defaultCustomize.idOniOthers = charaData.defaultOniOthersAccID;
            defaultCustomize.idOniWeapon = charaData.defaultOniWeaponAccID;
            yield return CharaModel.Init(chara, defaultCustomize);
        }

        private void SetCharaModelUpdate(TradeItem item)
        {
            // A null item undoes the last previewed outfit part, if any; an active emote is left
            // as is.
            if (item == null)
            {
                if (lastPreviewItemId != null)
                {
                    CharaModel.ResetCustomizeParts(lastPreviewItemId);
                    lastPreviewItemId = null;
                }
                return;
            }

            // エモートセット
            if (BaseID.GetCategory(item.ID) == ItemCategory.EMOTE)
            {
                CharaModel.SetEmote(BaseID.GetItemIdNo(item.ID));
                return;
            } else
            {
                CharaModel.ResetEmote();
            }
            // Only these outfit and background categories are previewed; other categories change
            // nothing after the emote reset.
            List<ItemCategory> categoryList = new List<ItemCategory>();
            categoryList.Add(ItemCategory.HITO_BODY);
            categoryList.Add(ItemCategory.HITO_HEAD_ACCESSORY);
            categoryList.Add(ItemCategory.HITO_FOOT);
            categoryList.Add(ItemCategory.HITO_OTHERS);
            categoryList.Add(ItemCategory.BACKGROUND);
            if (categoryList.Contains(BaseID.GetCategory(item.ID)))
            {
                // キャラ装備更新
                lastPreviewItemId = item.ID;
                // Only the latest part is remembered, so a null selection resets just that one.
                CharaModel.SetCustomizeParts(item.ID);
            }
        }

        /// <summary>
        /// 開始
        /// </summary>
        public void Open()
        {
            sceneAnim.SetTrigger("in");
        }

        private void SetPeriod(string period)
        {
            periodText.text = period;
        }

        /// <summary>
        /// 交換処理
        /// </summary>
        private void Trade(TradeItem item)
        {
            // Locks the UI at once; the coroutine then carries the trade over several frames.
            TradeEvent.UILock(true);
            StartCoroutine(CoTrade(item));
        }

        /// <summary>
        /// 交換処理コルーチン
        /// </summary>
        private IEnumerator CoTrade(TradeItem item)
        {
            // Pauses the timer and disables the trade button so no second trade or time-up starts
            // while the reward shows.
            CheckTimerAction.Pause(true);
            TradeAction.Pause(true);
            // ItemResult later reads the item's AcquiredCount after this consume.
            item.Consume(1);
            SelectAction.Reset();

            TradeRewardAction.StartAction(RewardIconPool, item);

            yield return new WaitUntil(() => TradeRewardAction.IsActive == false);

            // Only the timer resumes; the trade button stays disabled, and setting IsFinishRequest
            // closes the shop after one trade.
            CheckTimerAction.Pause(false);
            IsFinishRequest = true;
        }

        /// <summary>
        /// 終了要求
        /// </summary>
        private void TimeUp()
        {
            TradeEvent.UILock(true);
            IsFinishRequest = true;
        }

        /// <summary>
        /// 時間切れ購入
        /// </summary>
        private void TimeUpTrade()
        {
            // On time-up the currently selected item is traded; with nothing selected the shop just closes.
            if (TradeAction.SelectedItem != null) Trade(TradeAction.SelectedItem); else TimeUp();
        }

        /// <summary>
        /// 選択アイテム切り替え
        /// </summary>
        private void Select(TradeItem item)
        {
            TradeEvent.UILock(true);
            // A null selection leaves the current item and model unchanged; the UI is unlocked
            // either way.
            if (item != null)
            {
                SetCharaModelUpdate(item);
                TradeAction.SelectItem(item);
            }
            TradeEvent.UILock(false);
        }

        /// <summary>
        /// 退出要求
        /// </summary>
        private void RequestExit()
        {
            TradeEvent.UILock(true);
            IsFinishRequest = true;
        }

        /// <summary>
        /// 表示中のアイテムが切り替えられた
        /// </summary>
        private void OnTradePageUpdated()
        {
            // Re-marks the selected item after the page changes.
            SelectAction.SelectCursor(TradeAction.SelectedItem);
        }

        private void UpdateBingoSheet()
        {
            // Random.Range with int arguments excludes the upper bound, so card numbers run from 1
            // to int.MaxValue minus one.
            BingoCardNunber = UnityEngine.Random.Range(1, int.MaxValue);
            // Clears the shared list, so the saved opened numbers are emptied too.
            OpenedNumbers.Clear();
        }
    }
}
