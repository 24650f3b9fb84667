/*
 * Runs a one- or two-tier wedding trade event through the IEventMain lifecycle. Init merges server
 * event data with saved user progress into item lists, picks the starting tier and hands
 * everything to the trade scene. PlayOpening closes the title shutter, starts music, readies the
 * trade scene and reopens the title. PlayResult runs the trade with a fixed battle reward,
 * PlayEnding stops music and detaches the scene, and Finish copies acquired counts and currency
 * back into user data and marks it dirty. The icon pool made in Init is shared with the scene and
 * released in OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UJKNET;
using OblazaXrpcModuleTypes = UJKNET.UjkXrpcModuleTypes;

namespace ChaseGame.EventTrade
{
	public class WeddingEvent : MonoBehaviour,
		IEventMain
	{
		/// <summary>
		/// The values double as list indices in TradeTitle and, plus one, as animator trigger names
		/// in the trade scene; NONE means no tier has been chosen.
		/// </summary>
		public enum TradeType
		{
			FIRST,
			SECOND,
			NONE = -1
		}

		[SerializeField] private WeddingEventTitle OPScene;
		[SerializeField] private WeddingEventTradeScene TradeScene;
		private ItemIconPool ItemIconPool;
		/// <summary>
		/// Every battle pays this same amount, because CalcBattleReward ignores the result info.
		/// </summary>
		private const int BATTLE_REWARD_COUNT = 18;

		private void OnDestroy()
		{
			if (ItemIconPool != null)
			{
				ItemIconPool.Dispose();
				ItemIconPool = null;
			}
		}

		private OblazaXrpcModuleTypes.SystemEventData2306Wedding SystemData { get; set; }
		/// <summary>
		/// Resolved through the data manager singleton on each access, so writes in Finish land
		/// directly in the shared event data.
		/// </summary>
		private UserData.Event2306Data UserData => ChaseGame.UserData.XrpcDataManager.Instance.EventData.Event2306;

		/***** IEventMain *****/
		public bool IsOpen { get; private set; }
		public bool IsFirstEvent
		{
			// Inverse of the saved isStartEvent flag, so Finish setting it to false records that
			// the event has been started.
			get => !UserData.isStartEvent;
			set => UserData.isStartEvent = !value;
		}

		public IEnumerator Init(OblazaXrpcModuleTypes.SystemEventDataBase systemEventData)
		{
			if (systemEventData is OblazaXrpcModuleTypes.SystemEventData2306Wedding)
			{
				SystemData = systemEventData as OblazaXrpcModuleTypes.SystemEventData2306Wedding;

				ItemIconPool = new ItemIconPool();
				if (ItemIconPool == null)
				{
					yield break;
				}
				// Union drops ids that appear in both tiers, so each icon loads once.
				yield return ItemIconPool.Reload(SystemData.firstReward.Union(SystemData.secondReward));

				var firstList = GenerateRewardItem(
					id: SystemData.firstReward,
					price: SystemData.firstPrice,
					acquired: UserData.firstAcquiredItems,
					max: SystemData.firstMaxRemain);
				var secondList = GenerateRewardItem(
					id: SystemData.secondReward,
					price: SystemData.secondPrice,
					acquired: UserData.secondAcquiredItems,
					max: SystemData.secondMaxRemain);

				//  配布されているものによって、開始タイプ
				CurrentType = (secondList == null || secondList.Count == 0) ? TradeType.FIRST : TradeType.SECOND;

				int charaID = 7;

				yield return TradeScene.Init(
					itemIconPool: ItemIconPool,
					firstList: firstList,
					firstFlowerCount: UserData.firstWeddingCount,
					secondList: secondList,
					secondFlowerCount: UserData.secondWeddingCount,
					period: SystemData.period_message,
					type: CurrentType,
					charaID: charaID);
				// The scene aborts when the first list is null or empty, and IsOpen then stays
				// false.
				if (!TradeScene.IsInitComplete)
				{
					yield break;
				}

				IsOpen = true;
			}
		}

		public IEnumerator Finish()
		{
			IsFirstEvent = false;
			UserData.firstAcquiredItems = TradeScene.FirstResult.Item1;
			UserData.firstWeddingCount = TradeScene.FirstResult.Item2;
			UserData.dirty = true;
			
			// CurrentType never changes after Init, so second-tier progress is saved only when a
			// usable second list existed at start.
			if (CurrentType == TradeType.SECOND)
			{
				UserData.secondAcquiredItems = TradeScene.SecondResult.Item1;
				UserData.secondWeddingCount = TradeScene.SecondResult.Item2;
			}

			yield return null;
		}

		public IEnumerator PlayOpening()
		{
			if (OPScene != null)
			{
				// The trade scene is readied behind the closing shutter, so it is in place before
				// the title opens again.
				OPScene.Close(CurrentType, 5.0f);

				CallStartBGM();
				yield return new WaitUntil(() => OPScene.IsClosed);

				yield return TradeScene.Ready();
				yield return OPScene.Open();
			}
		}

		public IEnumerator PlayResult(IResultInfo resultInfo)
		{
			yield return TradeScene.Play(
				battleReward: CalcBattleReward(resultInfo));
		}

		public IEnumerator PlayModeSelect()
		{
			yield return null;
		}

		public IEnumerator PlayEnding()
		{
			CallStopBGM();

			// モード選択シーンでボタンの判定を止める
			TradeScene.Finish();

			yield return null;
		}

		/// <summary>
		/// Zips four parallel lists into TradeItems. Missing acquired entries are padded with 0 in
		/// place, which also changes the saved user list; for example, 3 ids with acquired [2]
		/// become [2,0,0]. Price and max are not padded, so any remaining length mismatch returns
		/// null.
		/// </summary>
		private List<TradeItem> GenerateRewardItem(List<string> id, List<int> price, List<int> acquired, List<int> max)
		{
			int rewardListCount = id.Count;

			// 足りない分を0で加算
			if (acquired.Count < rewardListCount)
			{
				int countDiff = rewardListCount - acquired.Count;
				for (int i = 0; i < countDiff; i++)
				{
					acquired.Add(0);
				}
			}

			if (rewardListCount != price.Count || rewardListCount != acquired.Count || rewardListCount != max.Count)
			{
				return null;
			}

			var list = new List<TradeItem>();
			for (int i = 0; i < rewardListCount; i++)
			{
				var rewardData = new TradeItem(id[i], price[i], acquired[i], max[i]);
				list.Add(rewardData);
			}

			return list;
		}

		private int CalcBattleReward(IResultInfo info)
		{
			return BATTLE_REWARD_COUNT;
		}

		private void CallStartBGM()
		{
			OBLAZAAudio.PlayMenuBgm("BGM_EVENT6");		// 結婚資材
		}

		private void CallStopBGM()
		{
			OBLAZAAudio.StopBgm("BGM_EVENT6");
		}
		/// <summary>
		/// Stays NONE unless Init receives wedding event data.
		/// </summary>
		TradeType CurrentType = TradeType.NONE;
	}
}
