/*
 * Runs the bingo-and-trade scene. Init stores the card, opened numbers and items, loads icons,
 * sets up each action with the shared TradeEvent and subscribes to its events. Play shows the
 * intro on a first event and draws one or two new numbers. If that completes a bingo, it opens the
 * shop until a trade, time-up or exit sets IsFinishRequest; otherwise it only runs the timer and
 * exit. Handlers lock the UI and set IsFinishRequest, which is the only signal that lets Play
 * finish. ItemResult exposes the state the event saves, and Finish releases pools and
 * unsubscribes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ChaseGame.UserData;
using TMPro;
using UnityEngine;
using Random = UnityEngine.Random;

namespace ChaseGame.EventTrade.Halloween
{
    internal class HalloweenEventBingoScene : WeddingEventScene
    {
        /// <summary>
        /// Passed to CheckTimerAction as the scene's time limit count.
        /// </summary>
        private const int SCENE_TIMER_COUNT = 30;

        [SerializeField]
        [Header("イベント")]
        private BingoCommonEvent BingoCommonEvent;
        [SerializeField]
        private TradeEvent TradeEvent;
        [SerializeField]
        [Header("アクション")]
        [Space]
        private BingoAction BingoAction;
        [SerializeField]
        private TradeRewardAction TradeRewardAction;
        [SerializeField]
        private HalloweenTradeAction TradeAction;
        [SerializeField]
        private SelectAction SelectAction;
        [SerializeField]
        private PageChangeAction PageChangeAction;
        [SerializeField]
        private CheckTimerAction CheckTimerAction;
        [SerializeField]
        private ExitAction ExitAction;

        [SerializeField]
        [Header("画像やモデル")]
        [Space]
        private TradeItemIconPool ItemIconPool;
        [SerializeField]
        private TradeCharaIconPool CharaIconPool;
        [SerializeField]
        private EventCharacterModel CharaModel;

        [SerializeField]
        [Header("情報")]
        [Space]
        private IntroUI IntroUI;

        [SerializeField] private Animator sceneAnim;
        [SerializeField] private Animator shopAnim;
        [SerializeField] private Animator bingoAnim;

        private int CharaID = 1;
        private CharacterModelCustomize defaultCustomize = new CharacterModelCustomize();
        
        [SerializeField]
        private TextMeshProUGUI periodText;


        List<TradeItem> ItemList;
        private ItemIconPool RewardIconPool;
        private int BingoCardNunber;
        private float AddExtraBallRate;
        /// <summary>
        /// The same list object the caller passed to Init, so the Add and Clear calls below change
        /// the caller's list too.
        /// </summary>
        private List<int> OpenedNumbers;

        public bool IsInitComplete { get; private set; }
        private bool IsFinishRequest { get; set; }

        internal IEnumerator Init(ItemIconPool itemIconPool, List<TradeItem> itemList, int bingoCardNumber, List<int> openedNumbers, string period, float addExtraBallRate, int charaID, bool isFirstEvent)
        {
            RewardIconPool = itemIconPool;
            CharaID = charaID;

            ItemList = itemList;
            BingoCardNunber = bingoCardNumber;
            OpenedNumbers = openedNumbers;
            AddExtraBallRate = addExtraBallRate;

            // With no items, the method returns before any setup, leaving IsInitComplete false.
            if (ItemList is null || ItemList.Count() == 0)
                yield break;

            var list = ItemList.Select(item => item.ID);

            yield return ItemIconPool.Reload(list);

            yield return CharaIconPool.Reload(list, CharaID);

            SetPeriod(period);

            // 初めてのイベントに参加した時、ビンゴカードをリセットする
            if (isFirstEvent)
                UpdateBingoSheet();

            // Runs after the optional reset above, so a first event starts on the newly generated
            // card with no opened numbers.
            BingoAction.Setup(BingoCardNunber, openedNumbers);

            TradeCurrency totalReward = new TradeCurrency(0);

            TradeRewardAction.Setup(TradeEvent);

            CheckTimerAction.Setup(TradeEvent, SCENE_TIMER_COUNT);

            // Prefers the first item that is not sold out with a non-negative Remain, then falls
            // back to one with a negative Remain; if neither exists, no item is preselected.
            var selectedItem = ItemList.FirstOrDefault(x => { return !x.IsSoldOut && x.Remain >= 0; });
            if (selectedItem == null)
                selectedItem = ItemList.FirstOrDefault(x => { return !x.IsSoldOut && x.Remain < 0; });
            TradeAction.Setup(TradeEvent, totalReward, WeddingEvent.TradeType.FIRST, selectedItem);

            SelectAction.Setup(TradeEvent);

            PageChangeAction.Setup(TradeEvent, ItemIconPool, CharaIconPool, itemList, WeddingEvent.TradeType.FIRST);

            ExitAction.Setup(TradeEvent);

            TradeEvent.PageUpdated += OnTradePageUpdated;

            TradeEvent.Trade += Trade;
            TradeEvent.TimeUp += TimeUp;
            TradeEvent.SelectItem += Select;
            TradeEvent.RequestExit += RequestExit;
            IsInitComplete = true;
        }

        internal IEnumerator Ready()
        {
            TradeRewardAction.Ready();
            CheckTimerAction.Ready();
            PageChangeAction.Ready();
            SelectAction.Ready();
            TradeAction.Ready();
            ExitAction.Ready();

            CharaModel.Ready(CharaEquipRole.UNJYO);
            yield return CoInitCharaModel(CharaID);
        }

        internal IEnumerator Play(bool isFirstEvent)
        {
            if (isFirstEvent)
            {
                IntroUI.StartIntro();
                yield return new WaitUntil(() => { return !IntroUI.IsActive; });
            }
            else
                IntroUI.IntroFinish();
            // Numbers are added to OpenedNumbers only after the open animation, so the draw can
            // never repeat a number already opened.
            var currentPlayDrawNumbers = CurrencyDrawNumbers(OpenedNumbers);
            yield return BingoAction.CoPlayOpenAnimation(currentPlayDrawNumbers);


            foreach (var number in currentPlayDrawNumbers)
                OpenedNumbers.Add(number);

            // After a bingo the card is replaced and the opened numbers cleared before the bingo
            // animation, so the next play starts on a fresh sheet.
            var bingoList = BingoAction.CheckBingo(3);

            if (bingoList != null && bingoList.Count > 0)
            {
                yield return new WaitForSeconds(1f);  // ボール出現から1秒待つ

                UpdateBingoSheet();
                yield return BingoAction.CoPlayBingoAnimation(bingoList);  // ビンゴ演出をします

                bingoAnim.SetTrigger("in");

                yield return new WaitForSeconds(3f);  // 引き換え開始演出のために数秒待つ

                shopAnim.SetTrigger("in");

                // Added on top of the TimeUp handler from Init, so while the shop is open a
                // time-up can also trade the selected item.
                TradeEvent.TimeUp += TimeUpTrade;

                SelectAction.StartAction();
                SelectAction.SelectCursor(TradeAction.SelectedItem);

                CheckTimerAction.Ready();
                CheckTimerAction.StartAction();

                TradeAction.StartAction();
                PageChangeAction.StartAction();
                TradeEvent.UILock(false);

                yield return new WaitUntil(() => { return IsFinishRequest; });

                TradeEvent.TimeUp -= TimeUpTrade;
            }
            else
            {
                CheckTimerAction.Ready();
                CheckTimerAction.StartAction();
                ExitAction.StartAction();

                yield return new WaitUntil(() => { return IsFinishRequest; });  // シーン遷移まで待機
            }

            TradeEvent.UILock(true);

            // Waits for a reward presentation started by a trade to end before the actions are
            // finished.
            yield return new WaitUntil(() => { return !TradeRewardAction.IsActive; });

            SelectAction.Finish();
            CheckTimerAction.Finish();
            ExitAction.Finish();

            shopAnim.SetTrigger("out");
        }

        internal void Finish()
        {
            ItemIconPool.Dispose();
            CharaIconPool.Dispose();

            TradeEvent.PageUpdated -= OnTradePageUpdated;

            TradeEvent.TimeUp -= TimeUp;
            TradeEvent.Trade -= Trade;

            TradeEvent.SelectItem -= Select;
            CharaModel.Finish();
        }

        /// <summary>
        /// 開けた数字を除いたランダムな数字を1 - 2個出す
        /// </summary>
        private List<int> CurrencyDrawNumbers(List<int> openedNumber)
        {
            var result = Enumerable.Range(1, 9).OrderBy(x => Random.Range(0f, 1f)).ToList();
            result.RemoveAll(x => openedNumber.Contains(x));
            var drawNumberCount = result.Count >= 2 && Random.Range(0f, 1f) < AddExtraBallRate ? 2 : 1;
            return result.Take(drawNumberCount).ToList();
        }

        /// <summary>
        /// Order matches the tuple HalloweenEvent.Finish assigns: acquired counts per item, card
        /// number, opened numbers.
        /// </summary>
        public (List<int>, int, List<int>) ItemResult => Result(ItemList);

        private (List<int>, int, List<int>) Result(List<TradeItem> list)
        {
            return new(list.Select(i => i.AcquiredCount).ToList(), BingoCardNunber, OpenedNumbers);
        }

        private IEnumerator CoInitCharaModel(int chara)
        {
            var charaData = MasterDataManager.GetInstance().CharaData.GetCharaData(chara);
            this.defaultCustomize.idHitoHeadAcc = charaData.defaultHitoHeadAccID;
            this.defaultCustomize.idHitoBody = charaData.defaultHitoBodyAccID;
            this.defaultCustomize.idHitoShoes = charaData.defaultHitoFootAccID;
            this.defaultCustomize.idHitoOthers = charaData.defaultHitoOthersAccID;
            this.defaultCustomize.idOniHeadAcc = charaData.defaultOniHeadAccID;
            this.defaultCustomize.idOniBody = charaData.defaultOniBodyAccID;
            this.defaultCustomize.idOniShoes = charaData.defaultOniFootAccID;
            this.defaultCustomize.idOniOthers = charaData.defaultOniOthersAccID;
            this.defaultCustomize.idOniWeapon = charaData.defaultOniWeaponAccID;
            yield return CharaModel.Init(chara, this.defaultCustomize);
        }

        // パーツ単位でモデルを更新する
        string lastPreviewItemId;  // プレビューで更新したパーツのバックアップ。プレビュー停止時にリセットしてつける
        /// <summary>
        /// Emotes are applied without recording lastPreviewItemId, so a null item later resets only
        /// the last previewed body part. Items outside the listed accessory categories change
        /// nothing beyond clearing the emote.
        /// </summary>
        void SetCharaModelUpdate(TradeItem item)
        {
            if (item == null)  // プレビュー中断
            {
                if (lastPreviewItemId != null)  // リセットする履歴がある場合のみ
                {
                    CharaModel.ResetCustomizeParts(lastPreviewItemId);
                    lastPreviewItemId = null;
                }
                return;
            }

            if (item.ID.GetCategory() == ItemCategory.EMOTE)
            {
                CharaModel.SetEmote(item.ID.GetItemIdNo());
                return;
            }

            CharaModel.ResetEmote();
            var partsCategory = new List<ItemCategory> { ItemCategory.ACC_O, ItemCategory.ACC_H, ItemCategory.ACC_F, ItemCategory.ACC_W, ItemCategory.ACC_S };
            if (partsCategory.Contains(item.ID.GetCategory()) == false)
                return;

            lastPreviewItemId = item.ID;
            CharaModel.SetCustomizeParts(item.ID);

        }

        public void Open() => sceneAnim.SetTrigger("in");

        private void SetPeriod(string period)
        {
            periodText.text = period;
        }

        private void Trade(TradeItem item)
        {
            TradeEvent.UILock(true);
            StartCoroutine(CoTrade(item));
        }

        /// <summary>
        /// The timer is unpaused after the reward plays, but TradeAction stays paused, so only one
        /// trade happens per shop visit.
        /// </summary>
        private IEnumerator CoTrade(TradeItem item)
        {
            CheckTimerAction.Pause(true);
            TradeAction.Pause(true);

            // Consumes one of the item's stock before the reward action shows it.
            item.Consume(1);
            SelectAction.Reset();
            TradeRewardAction.StartAction(RewardIconPool, item);

            yield return new WaitUntil(() => { return !TradeRewardAction.IsActive; });  // 余韻を待つ

            CheckTimerAction.Pause(false);
            IsFinishRequest = true;
        }

        private void TimeUp()
        {
            TradeEvent.UILock(true);
            IsFinishRequest = true;
        }

        /// <summary>
        /// Uses whatever item is selected when time runs out, which can be the one picked at Setup;
        /// with nothing selected the shop just closes.
        /// </summary>
        private void TimeUpTrade() { if (TradeAction.SelectedItem != null) Trade(TradeAction.SelectedItem); else TimeUp(); }

        private void Select(TradeItem item)
        {
            TradeEvent.UILock(true);
            if (item != null)
            {
                SetCharaModelUpdate(item);
                TradeAction.SelectItem(item);
            }
            TradeEvent.UILock(false);
        }

        private void RequestExit()
        {
            TradeEvent.UILock(true);
            IsFinishRequest = true;
        }

        private void OnTradePageUpdated()
        {
            SelectAction.SelectCursor(TradeAction.SelectedItem);
        }

        /// <summary>
        /// Random.Range with ints excludes the maximum, so card numbers run from 1 to int.MaxValue
        /// - 1.
        /// </summary>
        private void UpdateBingoSheet()
        {
            BingoCardNunber = Random.Range(1, int.MaxValue);
            OpenedNumbers.Clear();
        }
    }
}
