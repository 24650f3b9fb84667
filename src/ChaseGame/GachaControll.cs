/*
 * Runs gacha draws through the user XRPC data manager and reads gacha schedules and results from
 * the XRPC singletons. A draw only reaches the manager when KamunityInstance.isEa3Boot is set;
 * otherwise the callback gets Failed at once. GetGachaResult reads GachaDataList from the same
 * singleton that CoDrawGacha drives.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using KAMUNITY;
using UJKNET;
using UJKNET.UjkXrpcModuleTypes;
using UnityEngine;

namespace ChaseGame
{
	public class GachaControll : IGachaControll
	{
		public IEnumerable<GachaScheduleData> GetGachaScheduleList()
		{
			return XrpcSystemDataManager.Instance.GachaScheduleList;
		}

		public IEnumerator CoDrawGacha(string gachaId, GachaType.KAISU kaisu, Action<DrawGachaResult> finishCallback)
		{
			if (KamunityInstance.isEa3Boot)
			{
				UserData.XrpcDataManager xrpcDataMng = UserData.XrpcDataManager.Instance;
				yield return xrpcDataMng.CoDrawGacha(gachaId, kaisu, false);
				// The outcome comes from GachaErrorType, read after the nested coroutine finishes,
				// and any value other than None maps to Failed.
				DrawGachaResult arg = (xrpcDataMng.GachaErrorType == UserData.XrpcMethodErrorType.None) ? DrawGachaResult.Succeeded : DrawGachaResult.Failed;
				CallbackUtil.InvokeSafety<DrawGachaResult>(finishCallback, arg);
			}
			else
			{
				CallbackUtil.InvokeSafety<DrawGachaResult>(finishCallback, DrawGachaResult.Failed);
			}
			yield break;
		}

		public IEnumerable<UserReceiptData> GetGachaResult()
		{
			return UserData.XrpcDataManager.Instance.GachaDataList;
		}

		public BillingResult.Result ConvertConsumeResult(BillingResult.Result result)
		{
			return result;
		}

		/// <summary>
		/// True when any bonus ID still has something to gain: a character shard not yet unlocked,
		/// a skill or ability below max level, or any CURRENCY2 item. Other categories never count,
		/// and an empty list gives false.
		/// </summary>
		public bool IsOmakeGettable(GachaScheduleData gachaScheduleData)
		{
			bool result = false;
			UserData.XrpcDataManager instance = UserData.XrpcDataManager.Instance;
			foreach (string text in gachaScheduleData.omakeBaseIDs)
			{
				switch (BaseID.GetCategory(text))
				{
				case ItemCategory.CharacterKakera:
				{
					int itemIdNo = BaseID.GetItemIdNo(text);
					if (!instance.CharaCustomize.GetUnlock(itemIdNo))
					{
						result = true;
					}
					break;
				}
				case ItemCategory.Skill:
				{
					int itemIdNo2 = BaseID.GetItemIdNo(text);
					if (!instance.PossessionData.IsSkillLevelMax(itemIdNo2))
					{
						result = true;
					}
					break;
				}
				case ItemCategory.ABILITY:
				{
					int itemIdNo3 = BaseID.GetItemIdNo(text);
					if (!instance.PossessionData.IsAbilityLevelMax(itemIdNo3))
					{
						result = true;
					}
					break;
				}
				case ItemCategory.CURRENCY2:
					result = true;
					break;
				}
				// A later ID cannot turn true back to false, so the loop stops at the first
				// gettable bonus.
				if (result)
				{
					break;
				}
			}
			return result;
		}
	}
}
