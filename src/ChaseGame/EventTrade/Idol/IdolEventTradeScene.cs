/*
 * Runs the idol trade screen with two trade types, FIRST and SECOND. Each type has its own
 * TradeAction, PageChangeAction and currency, and all are looked up by ActiveType. The calls go in
 * order. Init loads icon pools, builds the per-type actions and subscribes handlers to TradeEvent.
 * Ready opens the scene and prepares the active type. Play runs the intro and the make step,
 * starts trading, and waits for a finish request. Finish disposes the pools and unsubscribes. Each
 * event handler locks the UI while it changes state and unlocks it afterwards.
 */
using ChaseGame.EventKakigori;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

namespace ChaseGame.EventTrade.Idol
{
    internal class IdolEventTradeScene : WeddingEventScene
    {
        [SerializeField]
        TradeEvent TradeEvent;
        [SerializeField]
        MakeAction MakeAction;
        [SerializeField]
        TradeAction FirstTradeAction;
        [SerializeField]
        TradeAction SecondTradeAction;
        [SerializeField]
        PageChangeAction FirstPageChangeAction;
        [SerializeField]
        PageChangeAction SecondPageChangeAction;
        [SerializeField]
        TradeRewardAction TradeRewardAction;
        [SerializeField]
        SelectAction SelectAction;
        [SerializeField]
        ChangeAction ChangeAction;
        [SerializeField]
        ExitAction ExitAction;
        [SerializeField]
        CheckTimerAction CheckTimerAction;

        /// <summary>
        /// Passed to CheckTimerAction.Setup as its timer count.
        /// </summary>
        const int SCENE_TIMER_COUNT = 60;

        /// <summary>
        /// Stays NONE until Init passes its empty-data check. The per-type dictionaries have no
        /// NONE key.
        /// </summary>
        WeddingEvent.TradeType ActiveType = WeddingEvent.TradeType.NONE;
        /// <summary>
        /// The three per-type dictionaries are filled in Init with FIRST and SECOND keys. Calling
        /// Init twice would make Dictionary.Add throw on the duplicate keys.
        /// </summary>
        Dictionary<WeddingEvent.TradeType, TradeAction> TradeActionDic = new Dictionary<WeddingEvent.TradeType, TradeAction>();
        Dictionary<WeddingEvent.TradeType, TradeCurrency> TradeCurrencyDic = new Dictionary<WeddingEvent.TradeType, TradeCurrency>();
        Dictionary<WeddingEvent.TradeType, PageChangeAction> PageChangeActionDic = new Dictionary<WeddingEvent.TradeType, PageChangeAction>();

        public bool IsInitComplete { get; private set; }

        ItemIconPool RewardIconPool;

        [SerializeField]
        TradeCharaIconPool CharaIconPool;
        [SerializeField]
        TradeItemIconPool ItemIconPool;

        [SerializeField]
        EventCharacterModel CharaModel;

        int CharaID = 1;
        CharacterModelCustomize defaultCustomize = new CharacterModelCustomize();
        /// <summary>
        /// ID of the item currently previewed on the character model, or null when there is none.
        /// </summary>
        string lastPreviewItemId;

        bool IsFinishRequest { get; set; }

        /// <summary>
        /// Toggles between the two types. Any value other than FIRST, NONE included, maps to FIRST.
        /// </summary>
        WeddingEvent.TradeType NextType(WeddingEvent.TradeType type)
            => type == WeddingEvent.TradeType.FIRST ? WeddingEvent.TradeType.SECOND : WeddingEvent.TradeType.FIRST;

        internal IEnumerator Init(ItemIconPool itemIconPool, List<TradeItem> firstList, int firstFlowerCount, List<TradeItem> secondList, int secondFlowerCount, string period, WeddingEvent.TradeType type, int charaID)
        {
            RewardIconPool = itemIconPool;
            CharaID = charaID;

            ItemFirstList = firstList;
            ItemSecondList = secondList;

            // Both currencies are created before the empty-data check, so FirstResult and
            // SecondResult have counts even when Init exits early.
            FlowerFirstCount = new TradeCurrency(firstFlowerCount);
            TradeCurrencyDic.Add(WeddingEvent.TradeType.FIRST, FlowerFirstCount);

            FlowerSecondCount = new TradeCurrency(secondFlowerCount);
            TradeCurrencyDic.Add(WeddingEvent.TradeType.SECOND, FlowerSecondCount);


            //no Eventdata
            if (ItemFirstList == null || ItemFirstList.Count() == 0)
            {
                // With no first-list data, nothing is subscribed and IsInitComplete stays false.
                yield break;
            }

            // Union removes IDs shared by both lists, so each icon is loaded once. An empty or
            // null second list uses only the first list.
            var itemList = ItemSecondList == null || ItemSecondList.Count() == 0 ? ItemFirstList.Select(item => item.ID) : ItemFirstList.Select(item => item.ID).Union(ItemSecondList.Select(item => item.ID));

            // The icon pools are reloaded before the page actions that receive them are set up.
            yield return ItemIconPool.Reload(itemList);

            yield return CharaIconPool.Reload(itemList, CharaID);

            ActiveType = type;

            SetPeriod(period);
            SetTitle(type);
            SetBG(type);


            MakeAction.Setup(TradeEvent, ActiveType);

            FirstTradeAction.Setup(TradeEvent, FlowerFirstCount, WeddingEvent.TradeType.FIRST);
            TradeActionDic.Add(WeddingEvent.TradeType.FIRST, FirstTradeAction);
            FirstPageChangeAction.Setup(TradeEvent, ItemIconPool, CharaIconPool, firstList, WeddingEvent.TradeType.FIRST);
            PageChangeActionDic.Add(WeddingEvent.TradeType.FIRST, FirstPageChangeAction);

            SecondTradeAction.Setup(TradeEvent, FlowerSecondCount, WeddingEvent.TradeType.SECOND);
            TradeActionDic.Add(WeddingEvent.TradeType.SECOND, SecondTradeAction);
            SecondPageChangeAction.Setup(TradeEvent, ItemIconPool, CharaIconPool, secondList, WeddingEvent.TradeType.SECOND);
            PageChangeActionDic.Add(WeddingEvent.TradeType.SECOND, SecondPageChangeAction);

            TradeRewardAction.Setup(TradeEvent);
            SelectAction.Setup(TradeEvent);
            // ChangeAction receives only whether the active type is SECOND.
            ChangeAction.Setup(TradeEvent, ActiveType == WeddingEvent.TradeType.SECOND);
            ExitAction.Setup(TradeEvent);
            CheckTimerAction.Setup(TradeEvent, SCENE_TIMER_COUNT);

            TradeEvent.GetBattleReward += GetBattleReward;
            TradeEvent.ChangeType += ChangeTradeType;
            TradeEvent.ChangePage += ChangeTradePage;
            TradeEvent.RequestExit += RequestExit;
            TradeEvent.TimeUp += TimeUp;
            TradeEvent.Trade += Trade;
            TradeEvent.SelectItem += Select;

            // The UI stays locked until Play unlocks it after the make step.
            TradeEvent.UILock(true);
            IsInitComplete = true;
            yield return null;

        }

        /// <summary>
        /// Only the active type's trade and page actions are readied, and the page action starts at
        /// page 1.
        /// </summary>
        internal IEnumerator Ready()
        {
            Open();

            TradeActionDic[ActiveType].Ready();
            PageChangeActionDic[ActiveType].Ready(1);
            TradeRewardAction.Ready();
            SelectAction.Ready();
            ChangeAction.Ready(ActiveType);
            ExitAction.Ready();

            CharaModel.Ready(CharaEquipRole.Idol);
            yield return CoInitCharaModel(CharaID);
        }

        internal IEnumerator Play(bool isFirstEvent)
        {
            if (isFirstEvent)
            {
                IntroUI.StartIntro();
                // When this is the first event, Play waits for the intro to end. Otherwise it
                // waits 0.8 seconds and ends the intro itself.
                yield return new WaitUntil(() => !IntroUI.IsActive);
            }
            else
            {
                yield return new WaitForSeconds(0.8f);
                IntroUI.IntroFinish();
            }

            MakeAction.StartAction();
            yield return new WaitUntil(() => !MakeAction.IsActive);

            SelectAction.StartAction();
            ChangeAction.StartAction(NextType(ActiveType));
            ExitAction.StartAction();
            CheckTimerAction.Ready();
            CheckTimerAction.StartAction();
            TradeActionDic[ActiveType].StartAction();
            PageChangeActionDic[ActiveType].StartAction();

            TradeEvent.UILock(false);

            // TimeUp and RequestExit both set the finish request. Play then also waits for any
            // reward display still running, so a trade in progress finishes showing first.
            yield return new WaitUntil(() => IsFinishRequest);
            yield return new WaitUntil(() => !TradeRewardAction.IsActive);

            SelectAction.Finish();
            ChangeAction.Finish();
            ExitAction.Finish();
            CheckTimerAction.Finish();
        }

        /// <summary>
        /// Unsubscribes the same seven handlers that Init added.
        /// </summary>
        internal void Finish()
        {
            ItemIconPool.Dispose();
            CharaIconPool.Dispose();

            TradeEvent.GetBattleReward -= GetBattleReward;
            TradeEvent.ChangeType -= ChangeTradeType;
            TradeEvent.ChangePage -= ChangeTradePage;
            TradeEvent.RequestExit -= RequestExit;
            TradeEvent.TimeUp -= TimeUp;
            TradeEvent.Trade -= Trade;
            TradeEvent.SelectItem -= Select;

            CharaModel.Finish();
        }

        /// <summary>
        /// The reward goes into the given type's currency. A type outside FIRST and SECOND has no
        /// key and throws.
        /// </summary>
        void GetBattleReward(int value, WeddingEvent.TradeType type)
            => TradeCurrencyDic[type].Add(value);

        /// <summary>
        /// The old type's actions are finished before ActiveType changes, and the new type's
        /// actions are readied and started after it. The selection is cleared in between, so no
        /// item carries over to the other list.
        /// </summary>
        void ChangeTradeType(WeddingEvent.TradeType type)
        {
            TradeEvent.UILock(true);
            TradeActionDic[ActiveType].Finish();
            PageChangeActionDic[ActiveType].Finish();
            ChangeAction.Finish();

            ActiveType = type;

            TradeActionDic[ActiveType].Ready();
            PageChangeActionDic[ActiveType].Ready(1);
            ChangeAction.Ready(ActiveType);
            SelectAction.Reset();

            TradeActionDic[ActiveType].StartAction();
            PageChangeActionDic[ActiveType].StartAction();
            ChangeAction.StartAction(NextType(ActiveType));
            TradeEvent.UILock(false);
        }

        /// <summary>
        /// Any page change clears the selection.
        /// </summary>
        void ChangeTradePage(int page) => SelectAction.Reset();

        void TimeUp()
        {
            TradeEvent.UILock(true);
            IsFinishRequest = true;
        }

        void RequestExit()
        {
            TradeEvent.UILock(true);
            IsFinishRequest = true;
        }

        /// <summary>
        /// A null item clears both the selection UI and the trade action. A non-null item is
        /// previewed on the model and then selected.
        /// </summary>
        void Select(TradeItem item)
        {
            TradeEvent.UILock(true);

            if (item != null)
            {

                SetCharaModelUpdate(item);
                TradeActionDic[ActiveType].SelectItem(item);
            }
            else
            {
                SelectAction.Reset();
                TradeActionDic[ActiveType].Reset();
            }

            TradeEvent.UILock(false);
        }

        void Trade(TradeItem item)
        {
            TradeEvent.UILock(true);
            StartCoroutine(CoTrade(item));
        }

        /// <summary>
        /// The currency is charged the price and the item's stock drops by one before the check.
        /// For example, with 10 flowers and a price of 4, 6 flowers remain and the selection stays.
        /// A second trade leaves 2, which is under 4, so the selection is cleared.
        /// </summary>
        IEnumerator CoTrade(TradeItem item)
        {
            CheckTimerAction.Pause(true);
            TradeActionDic[ActiveType].Pause(true);
            TradeCurrencyDic[ActiveType].Consume(item.Price);
            item.Consume(1);

            if (!(TradeCurrencyDic[ActiveType].CanConsume(item) && item.CanConsume(1)))
            {
                SelectAction.Reset();
                TradeActionDic[ActiveType].Reset();
                TradeActionDic[ActiveType].Pause(false);
            }
            else
            {
                TradeActionDic[ActiveType].Pause(false);
            }

            // The timer stays paused until the reward display finishes, and only then is the UI
            // unlocked.
            TradeRewardAction.StartAction(RewardIconPool, item);
            yield return new WaitUntil(() => !TradeRewardAction.IsActive);
            CheckTimerAction.Pause(false);
            TradeEvent.UILock(false);
        }

        /// <summary>
        /// Builds the default outfit from the character's master data defaults, then initialises
        /// the model with it.
        /// </summary>
        IEnumerator CoInitCharaModel(int chara)
        {
            var charaData = MasterDataManager.GetInstance().CharaData;
            CharaDataParam charaParam = charaData.GetCharaData(chara);

            defaultCustomize.idHitoHeadAcc = charaParam.defaultHitoHeadAccID;
            defaultCustomize.idHitoBody = charaParam.defaultHitoBodyAccID;
            defaultCustomize.idHitoShoes = charaParam.defaultHitoFootAccID;
            defaultCustomize.idHitoOthers = charaParam.defaultHitoOthersAccID;
            defaultCustomize.idOniHeadAcc = charaParam.defaultOniHeadAccID;
            defaultCustomize.idOniBody = charaParam.defaultOniBodyAccID;
            defaultCustomize.idOniShoes = charaParam.defaultOniFootAccID;
            defaultCustomize.idOniOthers = charaParam.defaultOniOthersAccID;
            defaultCustomize.idOniWeapon = charaParam.defaultOniWeaponAccID;
            yield return CharaModel.Init(chara, defaultCustomize);
        }

        /// <summary>
        /// A null item takes off the last previewed part. Select only calls this with non-null
        /// items.
        /// </summary>
        void SetCharaModelUpdate(TradeItem item)
        {
            if (item == null)
            {
                if (lastPreviewItemId != null)
                {
                    // 切る
                    CharaModel.ResetCustomizeParts(lastPreviewItemId);
                    lastPreviewItemId = null;
                }
                return;
            }
            var acceptCategory = new List<ItemCategory>() {
                ItemCategory.HitoHeadAcc,
                ItemCategory.HitoBody,
                ItemCategory.HitoShoes,
                ItemCategory.HitoOthers,
                ItemCategory.OniWeapon};
            var category = BaseID.GetCategory(item.ID);
            // Items outside the five accepted categories leave the model and lastPreviewItemId
            // unchanged.
            if (!acceptCategory.Contains(category))
            {
                // 受け入れ可能なカテゴリ以外
                return;
            }
            lastPreviewItemId = item.ID;
            CharaModel.SetCustomizeParts(item.ID);
        }

        public void Open() => sceneAnim.SetTrigger("in");

        void SetPeriod(string period)
        {
            periodText.text = period;
        }

        void SetTitle(WeddingEvent.TradeType type)
        {
            // The trigger name is the type's integer value plus one, as text, so an enum value of
            // 0 fires "1". SetBG uses the same rule.
            titleAnim.SetTrigger(((int)(type + 1)).ToString());
        }

        void SetBG(WeddingEvent.TradeType type)
        {
            bgAnim.SetTrigger(((int)(type + 1)).ToString());
        }

        [SerializeField]
        IntroUI IntroUI;
        [SerializeField]
        Animator sceneAnim;
        [SerializeField]
        TextMeshProUGUI periodText;
        [SerializeField]
        Animator titleAnim;
        [SerializeField]
        Animator bgAnim;

        List<TradeItem> ItemFirstList;
        List<TradeItem> ItemSecondList;

        TradeCurrency FlowerFirstCount;
        TradeCurrency FlowerSecondCount;

        /// <summary>
        /// Returns AcquiredCount for each item in list order, together with the currency left for
        /// that type.
        /// </summary>
        public (List<int> result, int count) FirstResult => Result(ItemFirstList, FlowerFirstCount.Count);
        public (List<int> result, int count) SecondResult => Result(ItemSecondList, FlowerSecondCount.Count);

        (List<int>, int) Result(List<TradeItem> list, int count) => (list.Select(i => i.AcquiredCount).ToList(), count);
    }
}
