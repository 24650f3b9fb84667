/*
 * Drives a single-stage trade screen. Init loads icons, wires each action to the shared TradeEvent
 * and subscribes the scene's handlers; Ready opens the scene and character model; Play grants the
 * battle reward and runs trading until time-up or exit; Finish disposes the icon pools and
 * unsubscribes. The UI is locked between steps and around each select or trade so input cannot
 * overlap a running change. MoneyCount is raised by battle rewards and lowered by trades, and
 * FirstResult reads the final per-item counts and currency back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace ChaseGame.EventTrade
{

    internal class YocchandoEventTradeScene : WeddingEventScene
    {
        [SerializeField]
        [Header("イベント")]
        private TradeEvent TradeEvent;
        [Header("アクション")]
        [SerializeField]
        private TradeAction TradeAction;
        [SerializeField]
        private PageChangeAction PageChangeAction;
        [SerializeField]
        private BattleRewardAction BattleRewardAction;
        [SerializeField]
        private TradeRewardAction TradeRewardAction;
        [SerializeField]
        private SelectAction SelectAction;
        [SerializeField]
        private ExitAction ExitAction;
        [SerializeField]
        private CheckTimerAction CheckTimerAction;
        private const int SCENE_TIMER_COUNT = 60;
        private const int SCENE_ITEM_COUNT = 8;
        /// <summary>
        /// Reward icon pool supplied by the caller; used for trade reward display and not disposed
        /// here.
        /// </summary>
        private ItemIconPool RewardIconPool;
        [SerializeField]
        [Header("アイコンなど")]
        private TradeCharaIconPool CharaIconPool;
        [SerializeField]
        private TradeItemIconPool ItemIconPool;
        [SerializeField]
        private EventCharacterModel CharaModel;
        /// <summary>
        /// Replaced by Init; Ready uses it to load the character model.
        /// </summary>
        private int CharaID = 1;
        /// <summary>
        /// Filled from master data in CoInitCharaModel and passed to the model as its base outfit.
        /// </summary>
        private CharacterModelCustomize defaultCustomize = new CharacterModelCustomize();
        /// <summary>
        /// ID of the customize part currently previewed, so deselecting can revert it; null when
        /// none.
        /// </summary>
        private string lastPreviewItemId;

        [Header("アニメータ関連")]
        [SerializeField]
        private Animator sceneAnim;
        [SerializeField]
        private TMPro.TextMeshProUGUI periodText;

        public bool IsInitComplete { get; private set; }

        private bool IsFinishRequest { get; set; }

        private List<TradeItem> ItemFirstList;

        private TradeCurrency MoneyCount;

        internal IEnumerator Init(ItemIconPool itemIconPool, List<TradeItem> firstList, int firstFlowerCount, string period, WeddingEvent.TradeType type, int charaID)
        {
            this.RewardIconPool = itemIconPool;
            CharaID = charaID;
            ItemFirstList = firstList;
            MoneyCount = new TradeCurrency(firstFlowerCount);
            // A null or empty list ends init early: IsInitComplete stays false and no handlers are
            // subscribed, though MoneyCount is already set.
            if (ItemFirstList == null || ItemFirstList.Count() == 0)
            {
                yield break;
            }
            var itemList = ItemFirstList.Select(item => item.ID);
            yield return ItemIconPool.Reload(itemList);
            yield return CharaIconPool.Reload(itemList, CharaID);
            SetPeriod(period);
            // Every action is set up for the first stage only; this scene has no second list.
            TradeAction.Setup(TradeEvent, MoneyCount, WeddingEvent.TradeType.FIRST);
            PageChangeAction.Setup(TradeEvent, ItemIconPool, CharaIconPool, firstList, WeddingEvent.TradeType.FIRST);
            BattleRewardAction.Setup(TradeEvent, WeddingEvent.TradeType.FIRST);
            TradeRewardAction.Setup(TradeEvent);
            SelectAction.Setup(TradeEvent);
            ExitAction.Setup(TradeEvent);
            CheckTimerAction.Setup(TradeEvent, SCENE_TIMER_COUNT);
            // These subscriptions are removed only in Finish.
            TradeEvent.GetBattleReward += GetBattleReward;
            TradeEvent.ChangePage += ChangeTradePage;
            TradeEvent.RequestExit += RequestExit;
            TradeEvent.TimeUp += TimeUp;
            TradeEvent.Trade += Trade;
            TradeEvent.SelectItem += Select;
            // Input stays locked until Play has granted the battle reward.
            TradeEvent.UILock(true);
            IsInitComplete = true;
            yield return null;
        }

        internal IEnumerator Ready()
        {
            Open();
            TradeAction.Ready();
            PageChangeAction.Ready(1);
            BattleRewardAction.Ready();
            TradeRewardAction.Ready();
            SelectAction.Ready();
            ExitAction.Ready();
            CheckTimerAction.Ready();
            CharaModel.Ready(CharaEquipRole.Idol);
            yield return CoInitCharaModel(CharaID);
        }

        /// <summary>
        /// Waits 0.8 seconds, then runs the battle reward action to completion before enabling
        /// trading.
        /// </summary>
        internal IEnumerator Play(int battleReward)
        {
            yield return new WaitForSeconds(0.8f);
            BattleRewardAction.StartAction(battleReward);
            yield return new WaitUntil(() => !BattleRewardAction.IsActive);
            SelectAction.StartAction();
            ExitAction.StartAction();
            CheckTimerAction.StartAction();
            TradeAction.StartAction();
            PageChangeAction.StartAction();
            TradeEvent.UILock(false);
            // Finish is requested by TimeUp or RequestExit; a trade reward still showing is
            // allowed to end before the actions stop.
            yield return new WaitUntil(() => IsFinishRequest);
            yield return new WaitUntil(() => !TradeRewardAction.IsActive);
            SelectAction.Finish();
            ExitAction.Finish();
            CheckTimerAction.Finish();
        }

        /// <summary>
        /// Call after Play; without it the handlers stay attached to TradeEvent and the icon pools
        /// stay loaded.
        /// </summary>
        internal void Finish()
        {
            ItemIconPool.Dispose();
            CharaIconPool.Dispose();
            TradeEvent.GetBattleReward -= GetBattleReward;
            TradeEvent.ChangePage -= ChangeTradePage;
            TradeEvent.RequestExit -= RequestExit;
            TradeEvent.TimeUp -= TimeUp;
            TradeEvent.Trade -= Trade;
            TradeEvent.SelectItem -= Select;
            CharaModel.Finish();
        }

        private void GetBattleReward(int value, WeddingEvent.TradeType type)
        {
            // The stage type is ignored; every battle reward goes to the one currency.
            MoneyCount.Add(value);
        }

        private void ChangeTradePage(int page)
        {
            // Changing pages drops the current selection and any emote preview.
            SelectAction.Reset();
            CharaModel.ResetEmote();
        }

        private void TimeUp()
        {
            TradeEvent.UILock(true);
            IsFinishRequest = true;
        }

        private void RequestExit()
        {
            TradeEvent.UILock(true);
            IsFinishRequest = true;
        }

        /// <summary>
        /// A null item means deselection: the preview is reverted and selection and trade state are
        /// reset.
        /// </summary>
        private void Select(TradeItem item)
        {
            TradeEvent.UILock(true);
            SetCharaModelUpdate(item);
            TradeAction.SelectItem(item);
            if (item == null)
            {
                SelectAction.Reset();
                TradeAction.Reset();
            }
            TradeEvent.UILock(false);
        }

        private void Trade(TradeItem item)
        {
            TradeEvent.UILock(true);
            StartCoroutine(CoTrade(item));
        }

        private IEnumerator CoTrade(TradeItem item)
        {
            // The scene timer stays paused for the whole reward animation, so trade time does not
            // count down meanwhile.
            CheckTimerAction.Pause(true);
            TradeAction.Pause(true);
            MoneyCount.Consume(item.Price);
            item.Consume(1);
            // Price and one unit are taken first; if either check for another trade then fails,
            // the selection and trade action are reset. In both branches trading is unpaused
            // before the reward plays.
            if (!MoneyCount.CanConsume(item) || !item.CanConsume(1))
            {
                SelectAction.Reset();
                TradeAction.Reset();
                TradeAction.Pause(false);
            }
            else
            {
                TradeAction.Pause(false);
            }
            TradeRewardAction.StartAction(RewardIconPool, item);
            yield return new UnityEngine.WaitUntil(() => !TradeRewardAction.IsActive);
            CheckTimerAction.Pause(false);
            TradeEvent.UILock(false);
        }

        private IEnumerator CoInitCharaModel(int chara)
        {
            // Copies the character's default hito and oni accessory IDs from master data into the
            // base outfit before loading the model.
            CharaDataParam data = MasterDataManager.GetInstance().CharaData.GetCharaData(chara);
            defaultCustomize.idHitoHeadAcc = data.defaultHitoHeadAccID;
            defaultCustomize.idHitoBody = data.defaultHitoBodyAccID;
            defaultCustomize.idHitoShoes = data.defaultHitoFootAccID;
            defaultCustomize.idHitoOthers = data.defaultHitoOthersAccID;
            defaultCustomize.idOniHeadAcc = data.defaultOniHeadAccID;
            defaultCustomize.idOniBody = data.defaultOniBodyAccID;
            defaultCustomize.idOniShoes = data.defaultOniFootAccID;
            defaultCustomize.idOniOthers = data.defaultOniOthersAccID;
            defaultCustomize.idOniWeapon = data.defaultOniWeaponAccID;
            yield return CharaModel.Init(chara, defaultCustomize);
        }

        private void SetCharaModelUpdate(TradeItem item)
        {
            // Deselecting reverts only a previewed customize part; an emote preview is not touched
            // here.
            if(item == null) {
                if (lastPreviewItemId != null)
                {
                    CharaModel.ResetCustomizeParts(lastPreviewItemId);
                    lastPreviewItemId = null;
                }
                return;
            }
            var category = BaseID.GetCategory(item.ID);
            // Emote items play the emote and stop; any other item clears the current emote first.
            if (category == ItemCategory.ITEM_EMOTE)
            {
                CharaModel.SetEmote(BaseID.GetItemIdNo(item.ID));
                return;
            }
            else
            {
                CharaModel.ResetEmote();
            }
            var enable = new List<ItemCategory>();
            enable.Add(ItemCategory.CHARA_HITO_BODY);
            enable.Add(ItemCategory.CHARA_HITO_HEADACC);
            enable.Add(ItemCategory.CHARA_HITO_SHOES);
            enable.Add(ItemCategory.CHARA_HITO_OTHERS);
            enable.Add(ItemCategory.CHARA_ONI_WEAPON);
            // Items outside these five categories show no outfit preview, and a previous preview
            // stays in place.
            if (!enable.Contains(category))
            {
                return;
            }
            CharaModel.SetCustomizeParts(item.ID);
            lastPreviewItemId = item.ID;
        }

        public void Open()
        {
            sceneAnim.SetTrigger("in");
        }

        private void SetPeriod(string period)
        {
            periodText.text = period;
        }

        /// <summary>
        /// Pairs each item's acquired count, in list order, with the current currency count; needs
        /// Init to have set the list.
        /// </summary>
        public (List<int> result, int count) FirstResult
        {
            get { return Result(ItemFirstList, MoneyCount.Count); }
        }

        private (List<int> result, int count) Result(List<TradeItem> list, int count)
        {
            return (list.Select(i => i.AcquiredCount).ToList(), count);
        }
        
    }
}
