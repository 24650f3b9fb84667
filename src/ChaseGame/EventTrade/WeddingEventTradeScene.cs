/*
 * Drives the trade screen for one or two tiers of items, each paid for with its own currency. Init
 * stores the lists and currencies, loads icons, sets up a trade and page action for each tier plus
 * the shared actions, and subscribes handlers to TradeEvent. Ready opens the scene and readies the
 * active tier, and Play grants the battle reward, unlocks the UI and waits for exit or time-up.
 * Finish disposes the scene's pools and unsubscribes. Handlers use the TradeType-keyed
 * dictionaries to act on whichever tier ActiveType names, and most of them lock the UI while they
 * change state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TMPro;
using ChaseGame.EventTrade;
using static ChaseGame.EventTrade.WeddingEvent;

namespace ChaseGame.EventTrade
{
	internal class WeddingEventTradeScene : WeddingEventScene
	{
		[SerializeField] private TradeType ActiveType = TradeType.NONE;
		[SerializeField] private TradeEvent TradeEvent;
		[SerializeField] private TradeAction FirstTradeAction;
		[SerializeField] private TradeAction SecondTradeAction;
		[SerializeField] private PageChangeAction FirstPageChangeAction;
		[SerializeField] private PageChangeAction SecondPageChangeAction;
		[SerializeField] private BattleRewardAction BattleRewardAction;
		[SerializeField] private TradeRewardAction TradeRewardAction;
		[SerializeField] private SelectAction SelectAction;
		[SerializeField] private ChangeAction ChangeAction;
		[SerializeField] private ExitAction ExitAction;
		[SerializeField] private CheckTimerAction CheckTimerAction;
		/// <summary>
		/// Handed to CheckTimerAction in Init as its timer value.
		/// </summary>
		private const int SCENE_TIMER_COUNT = 60;
		private const int SCENE_ITEM_COUNT = 8;
		/// <summary> 交換所のアイテムアイコンプール </summary>
		private ItemIconPool RewardIconPool;
		/// <summary> 結婚資材のキャラアイコンプール </summary>
		[SerializeField] private TradeCharaIconPool CharaIconPool;
		/// <summary> 結婚資材のアイテムアイコンプール </summary>
		[SerializeField] private TradeItemIconPool ItemIconPool;

		[SerializeField] private EventCharacterModel CharaModel;
		/// <summary>
		/// Remembers the item currently worn on the model, so a deselect can undo just that part;
		/// null when no part is applied.
		/// </summary>
		string lastPreviewItemId;

		[SerializeField] private Animator sceneAnim;
		[SerializeField] TextMeshProUGUI periodText;
		[SerializeField] Animator titleAnim;
		[SerializeField] Animator bgAnim;

		/// <summary>
		/// Filled by Init with Dictionary.Add, which throws on a duplicate key, so Init can run
		/// only once per instance.
		/// </summary>
		Dictionary<TradeType, TradeAction> TradeActionDic = new Dictionary<TradeType, TradeAction>();
		Dictionary<TradeType, TradeCurrency> TradeCurrencyDic = new Dictionary<TradeType, TradeCurrency>();
		Dictionary<TradeType, PageChangeAction> PageChangeActionDic = new Dictionary<TradeType, PageChangeAction>();

		public bool IsInitComplete { get; private set; }

		List<TradeItem> ItemFirstList;
		List<TradeItem> ItemSecondList;
		/// <summary>
		/// Init overwrites this default.
		/// </summary>
		int CharaID = 1;
		CharacterModelCustomize defaultCustomize = new CharacterModelCustomize();

		TradeCurrency FlowerFirstCount;
		TradeCurrency FlowerSecondCount;
		bool IsFinishRequest { get; set; }
		/// <summary>
		/// Toggles between the two tiers; NONE also maps to SECOND.
		/// </summary>
		TradeType NextType(TradeType type)
		{
			return type == TradeType.SECOND ? TradeType.FIRST : TradeType.SECOND;
		}
		internal IEnumerator Init(
			ItemIconPool itemIconPool,
			List<TradeItem> firstList, int firstFlowerCount,
			List<TradeItem> secondList, int secondFlowerCount,
			string period,
			TradeType type,
			int charaID)
		{
			RewardIconPool = itemIconPool;

			// キャラ設定
			CharaID = charaID;

			ItemFirstList = firstList;
			ItemSecondList = secondList;
			// Both currencies are registered before the empty-list check, so an aborted Init still
			// leaves them in the dictionary while IsInitComplete stays false.
			FlowerFirstCount = new TradeCurrency(firstFlowerCount);
			TradeCurrencyDic.Add(TradeType.FIRST, FlowerFirstCount);
			FlowerSecondCount = new TradeCurrency(secondFlowerCount);
			TradeCurrencyDic.Add(TradeType.SECOND, FlowerSecondCount);

			if (ItemFirstList == null || ItemFirstList.Count() == 0)
			{
				yield break;
			}
			// Icon ids come from the first tier alone when the second is null or empty; otherwise
			// Union merges both tiers and removes duplicates.
			IEnumerable<string> itemList = (ItemSecondList == null || ItemSecondList.Count() == 0) ?
				ItemFirstList.Select(item => item.ID) :
				ItemFirstList.Select(item => item.ID).Union(ItemSecondList.Select(item => item.ID));


			// These are the scene's own pools; the pool passed in as RewardIconPool is used only
			// for the trade reward animation.
			yield return ItemIconPool.Reload(itemList);
			yield return CharaIconPool.Reload(itemList, CharaID);

			ActiveType = type;

			SetPeriod(period);
			SetTitle(type);
			SetBG(type);

			// Both tiers are set up and registered whatever ActiveType is, so ChangeTradeType can
			// switch to either; secondList may be null at this point.
			FirstTradeAction.Setup(this.TradeEvent, FlowerFirstCount, TradeType.FIRST);
			TradeActionDic.Add(TradeType.FIRST, FirstTradeAction);
			FirstPageChangeAction.Setup(this.TradeEvent, ItemIconPool, CharaIconPool, firstList, TradeType.FIRST);
			PageChangeActionDic.Add(TradeType.FIRST, FirstPageChangeAction);

			SecondTradeAction.Setup(this.TradeEvent, FlowerSecondCount, TradeType.SECOND);
			TradeActionDic.Add(TradeType.SECOND, SecondTradeAction);
			SecondPageChangeAction.Setup(this.TradeEvent, ItemIconPool, CharaIconPool, secondList, TradeType.SECOND);
			PageChangeActionDic.Add(TradeType.SECOND, SecondPageChangeAction);

			BattleRewardAction.Setup(this.TradeEvent, ActiveType);
			TradeRewardAction.Setup(this.TradeEvent);
			SelectAction.Setup(this.TradeEvent);
			ChangeAction.Setup(this.TradeEvent, ActiveType == TradeType.SECOND);
			ExitAction.Setup(this.TradeEvent);
			CheckTimerAction.Setup(this.TradeEvent, SCENE_TIMER_COUNT);

			// Finish removes exactly this set of handlers, so adding one here needs a matching
			// removal there.
			this.TradeEvent.GetBattleReward += GetBattleReward;
			this.TradeEvent.ChangeType += ChangeTradeType;
			this.TradeEvent.ChangePage += ChangeTradePage;
			this.TradeEvent.RequestExit += RequestExit;
			this.TradeEvent.TimeUp += TimeUp;
			this.TradeEvent.Trade += Trade;
			this.TradeEvent.SelectItem += Select;
			// The UI stays locked until Play has finished granting the battle reward.
			this.TradeEvent.UILock(true);

			IsInitComplete = true;

			yield return null;
		}

		internal IEnumerator Ready()
		{
			// 交換所をIN
			this.Open();

			// 現在のタイプのキャラ復帰
			TradeActionDic[ActiveType].Ready();

			// The active tier always starts on page 1, here and after each tier change.
			PageChangeActionDic[ActiveType].Ready(1);
			BattleRewardAction.Ready();
			TradeRewardAction.Ready();
			SelectAction.Ready();
			ChangeAction.Ready(ActiveType);
			ExitAction.Ready();
			CheckTimerAction.Ready();

			// キャラモデル初期化
			CharaModel.Ready(CharaEquipRole.HITO);
			// The model is built in the character's default outfit before the opening shutter
			// lifts.
			yield return CoInitCharaModel(CharaID);
		}

		internal IEnumerator Play(int battleReward)
		{
			yield return new WaitForSeconds(0.8f);

			BattleRewardAction.StartAction(battleReward);
			// The reward plays out before any trade action starts, so the currency is credited
			// before the first purchase.
			yield return new WaitUntil(() => !BattleRewardAction.IsActive);

			SelectAction.StartAction();
			ChangeAction.StartAction(NextType(ActiveType));
			ExitAction.StartAction();
			CheckTimerAction.StartAction();
			TradeActionDic[ActiveType].StartAction();
			PageChangeActionDic[ActiveType].StartAction();
			TradeEvent.UILock(false);

			// Waits until TimeUp or RequestExit sets the flag, then lets a running trade reward
			// animation end before the shared actions shut down.
			yield return new WaitUntil(() => IsFinishRequest);
			yield return new WaitUntil(() => !TradeRewardAction.IsActive);

			SelectAction.Finish();
			ChangeAction.Finish();
			ExitAction.Finish();
			CheckTimerAction.Finish();
		}

		/// <summary>
		/// Called from PlayEnding. RewardIconPool is left alone because WeddingEvent disposes it in
		/// OnDestroy.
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
		/// Credits whichever tier the event names, which need not be the active one.
		/// </summary>
		private void GetBattleReward(int value, TradeType type)
		{
			TradeCurrencyDic[type].Add(value);
		}

		/// <summary>
		/// Finishes the current tier's actions, switches ActiveType, readies the new tier at page 1
		/// and restarts it. ChangeAction is then offered the other tier, so a switch from FIRST to
		/// SECOND leaves it pointing back at FIRST.
		/// </summary>
		private void ChangeTradeType(TradeType type)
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
		/// A new page clears the selection and any emote shown for the previous one.
		/// </summary>
		private void ChangeTradePage(int page)
		{
			SelectAction.Reset();
			CharaModel.ResetEmote();
		}

		/// <summary>
		/// TimeUp and RequestExit both leave the UI locked for good and release the wait in Play.
		/// </summary>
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
		/// Previews the item on the model and passes it to the active trade action; a null item
		/// deselects and also resets the selection and the trade action.
		/// </summary>
		private void Select(TradeItem item)
		{
			TradeEvent.UILock(true);
			SetCharaModelUpdate(item);

			TradeActionDic[ActiveType].SelectItem(item);
			if (item == null)
			{
				SelectAction.Reset();
				TradeActionDic[ActiveType].Reset();
			}
			TradeEvent.UILock(false);
		}

		/// <summary>
		/// The UI stays locked until CoTrade has finished.
		/// </summary>
		private void Trade(TradeItem item)
		{
			TradeEvent.UILock(true);
			StartCoroutine(CoTrade(item));
		}
		/// <summary>
		/// Pauses the timer and the trade action, takes the price from the active tier's currency
		/// and consumes one of the item. If either CanConsume check fails after the payment, the
		/// selection and trade action reset so the item must be chosen again; the reward animation
		/// then plays before the timer and UI resume.
		/// </summary>
		IEnumerator CoTrade(TradeItem item)
		{
			CheckTimerAction.Pause(true);
			TradeActionDic[ActiveType].Pause(true);
			TradeCurrencyDic[ActiveType].Consume(item.Price);
			item.Consume();

			if (!TradeCurrencyDic[ActiveType].CanConsume(item) || !item.CanConsume())
			{
				SelectAction.Reset();
				TradeActionDic[ActiveType].Reset();
				TradeActionDic[ActiveType].Pause(false);
			}
			else
			{
				TradeActionDic[ActiveType].Pause(false);
			}

			TradeRewardAction.StartAction(RewardIconPool, item);
			yield return new WaitUntil(() => !TradeRewardAction.IsActive);
			CheckTimerAction.Pause(false);
			TradeEvent.UILock(false);
		}

		// モデル初期化
		IEnumerator CoInitCharaModel(int chara)
		{
			// キャラクタIDからキャラクタ外見情報を取得する
			CharaDataParam charaData = MasterDataManager.GetInstance().CharaData.GetCharaData(chara);

			// Copies the character's default outfit from master data into the shared customize
			// object, which is then passed to the model's Init.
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

		/// <summary>
		/// An emote plays and returns without touching lastPreviewItemId. Items in the listed
		/// categories are worn and remembered. Any other category only clears the emote.
		/// </summary>
		void SetCharaModelUpdate(TradeItem item)
		{
			// null設定の場合、装着品リセット判定
			if (item == null)
			{
				if (lastPreviewItemId != null)
				{
					CharaModel.ResetCustomizeParts(lastPreviewItemId);		// lastPreviewItemIdのリセット処理
					lastPreviewItemId = null;
				}
				return;
			}
			ItemCategory cat = BaseID.GetCategory(item.ID);
			if (cat == ItemCategory.EMOTE)
			{
				CharaModel.SetEmote(BaseID.GetItemIdNo(item.ID));
				return;
			}

			CharaModel.ResetEmote();

			List<ItemCategory> catList = new List<ItemCategory>();
			catList.Add(ItemCategory.HIT_HEAD_ACC);
			catList.Add(ItemCategory.HIT_COS);
			catList.Add(ItemCategory.HIT_SHOES);
			catList.Add(ItemCategory.HIT_OTHERS);
			catList.Add(ItemCategory.ONI_COS_OTHERS);
			if (!catList.Contains(cat))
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

		private void SetTitle(TradeType type)
		{
			// Trigger names are the type plus one, so FIRST fires "1" and SECOND fires "2"; SetBG
			// follows the same rule.
			titleAnim.SetTrigger((((int)type) + 1).ToString());
		}

		private void SetBG(TradeType type)
		{
			bgAnim.SetTrigger((((int)type) + 1).ToString());
		}

		/// <summary>
		/// Returns acquired counts in list order together with the tier's current currency.
		/// WeddingEvent reads SecondResult only when it started on SECOND.
		/// </summary>
		public (List<int> result, int count) FirstResult { get { return Result(ItemFirstList, FlowerFirstCount.Count); } }
		public (List<int> result, int count) SecondResult { get { return Result(ItemSecondList, FlowerSecondCount.Count); } }
		(List<int>, int) Result(List<TradeItem> list, int count)
		{
			// 交換数
			return (list.Select(i => i.AcquiredCount).ToList(), count);
		}
	}
}
