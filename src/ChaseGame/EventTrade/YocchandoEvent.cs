/*
 * Runs a single-tier trade event through the same IEventMain lifecycle as the wedding event,
 * always starting on FIRST with the PLAYER1 character. Init builds the item list from event data
 * and saved counts, then replaces the counts for skill and ability rewards with the player's
 * current levels before passing the list to the trade scene. Finish writes counts and currency
 * back and marks user data dirty. The icon pool made in Init is shared with the scene and disposed
 * in OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UJKNET;
using OblazaXrpcModuleTypes = UJKNET.UjkXrpcModuleTypes;
using ChaseGame.UserData;

namespace ChaseGame.EventTrade
{
	public class YocchandoEvent : MonoBehaviour,
		IEventMain
	{
		[SerializeField] private YocchandoEventTitle OPScene;
		[SerializeField] private YocchandoEventTradeScene TradeScene;
		private ItemIconPool ItemIconPool;

		private WeddingEvent.TradeType CurrentType;

		private const int BATTLE_REWARD_COUNT = 18;

		private void OnDestroy()
		{
			if (ItemIconPool != null)
			{
				ItemIconPool.Dispose();
				ItemIconPool = null;
			}
		}

		private OblazaXrpcModuleTypes.SystemEventData2311Yocchando SystemData { get; set; }
		private Event2311YocchandoData UserData { get => ChaseGame.UserData.XrpcDataManager.Instance.EventData.Event2311YocchandoData; }

		private UserPossessionData PossessionData { get => ChaseGame.UserData.XrpcDataManager.Instance.PossessionData; }

		/***** IEventMain *****/
		public bool IsOpen { get; private set; }
		public bool IsFirstEvent
		{
			get => !UserData.isStartEvent;
			set => UserData.isStartEvent = !value;
		}

		public IEnumerator Init(OblazaXrpcModuleTypes.SystemEventDataBase systemEventData)
		{
			if (systemEventData is OblazaXrpcModuleTypes.SystemEventData2311Yocchando)
			{
				SystemData = systemEventData as OblazaXrpcModuleTypes.SystemEventData2311Yocchando;

				ItemIconPool = new ItemIconPool();
				if (ItemIconPool == null)
				{
					yield break;
				}
				// Loads icons for every reward id before the scene needs them.
				yield return ItemIconPool.Reload(SystemData.rewards);

				var rewardItemList = GenerateRewardItem(
					id: SystemData.rewards,
					price: SystemData.prices,
					acquired: UserData.acquiredItems,
					max: SystemData.maxRemaines);
				// There is only one tier, so the starting type is fixed and the shutter always
				// uses its FIRST close.
				CurrentType = WeddingEvent.TradeType.FIRST;
				int charaID = GameConstants.GetCharacterID(GameConstants.Character.PLAYER1);
				yield return TradeScene.Init(
					itemIconPool: ItemIconPool,
					firstList: rewardItemList,
					firstFlowerCount: UserData.currencyCount,
					period: SystemData.period_message,
					type: CurrentType,
					charaID: charaID);
				// The scene leaves IsInitComplete false when its setup aborts, and IsOpen then
				// stays false.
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
			UserData.acquiredItems = TradeScene.FirstResult.Item1;
			UserData.currencyCount = TradeScene.FirstResult.Item2;
			UserData.dirty = true;

			yield return null;
		}

		public IEnumerator PlayOpening()
		{
			if (OPScene != null)
			{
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
		/// Same zip and padding rules as the wedding version, except that skill and ability slots
		/// get their levels before the items are built.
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

			// Runs only after the length check, so acquired has already been padded to the length
			// of id.
			InitItemAcquired(id, acquired);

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

		/// <summary>
		/// For each skill and ability in master data, finds the reward id made of the four-letter
		/// prefix and the id padded to eight digits (skill 42 matches "SKIL00000042") and writes
		/// the owned level into that slot. Slots that match nothing keep their saved count.
		/// </summary>
		private void InitItemAcquired(List<string> idList, List<int> acquiredList)
		{
			MasterDataManager master = MasterDataManager.GetInstance();
			// スキルのレベル取得
			foreach (var skillParam in master.SkillData.param)
			{
				int skillId = skillParam.skillID;
				int level = PossessionData.GetSkillLevel(skillId);

				// The inner loop stops at the first match, so a duplicated id gets the level only
				// in its first slot.
				for (int i = 0; i < idList.Count && i < acquiredList.Count; i++)
				{
					if (idList[i] == "SKIL" + skillId.ToString("D8"))
					{
						acquiredList[i] = level;
						break;
					}
				}
			}

			// アビリティのレベル取得
			foreach (var param in master.AbilityData.param)
			{
				int abilityId = param.abilityID;
				int level = PossessionData.GetAbilityLevel(abilityId);

				// If the same reward id appeared for a skill and an ability, the ability pass runs
				// second and its level would win.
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
			OBLAZAAudio.PlayMenuBgm("BGM_EVENT7");		// ヨッちゃん所長シャッター
		}

		private void CallStopBGM()
		{
			OBLAZAAudio.StopBgm("BGM_EVENT7");
		}
	}
}
