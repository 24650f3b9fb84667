/*
 * Supplies the mode select screen with data it reads but does not change: a copy of the history,
 * the battle play count, the continue flag, the card-entry state and the present receipts. It also
 * answers queries over master and system data. GetBirthday builds birthday entries from the system
 * list. Each entry is either made from the system entry itself or looked up in master data by id.
 * An entry is kept only when its character is enabled and every reward it names is enabled in the
 * master table for that reward's category. The league methods compare the running season with the
 * season the player last played.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ChaseGame.UserData;
using UJKNET;
using UJKNET.UjkXrpcModuleTypes;
using UnityEngine;

namespace ChaseGame
{
	public class ModeSelectParameter : IModeSelectParameter
	{
		private List<ModeSelectOption> m_history;
		private int m_playCount;
		private bool m_isContinueModeSelect;
		/// <summary>
		/// A null history passed to the constructor comes back as an empty sequence.
		/// </summary>
		public IEnumerable<ModeSelectOption> History => this.m_history ?? Enumerable.Empty<ModeSelectOption>();
		public IEnumerable<UserReceiptData> PresentReceipts => XrpcDataManager.Instance.PresentReceipts;
		public int PlayBattleCount => this.m_playCount;

		public bool IsCardEntry => OBLAZAPlaySession.Instance.isCardEntry;

		public bool IsFirstAccessAfterContinue => m_isContinueModeSelect;

		public ModeSelectParameter(IEnumerable<ModeSelectOption> history, int playBattleCount, bool isContinueModeSelect)
		{
			this.m_playCount = playBattleCount;
			// ToList makes a separate list, so later changes to the caller's sequence do not reach
			// History.
			this.m_history = (null != history) ? history.ToList() : null;
			this.m_isContinueModeSelect = isContinueModeSelect;
		}

		/// <summary>
		/// Returns the birthday entries whose character and rewards are enabled
		/// </summary>
		/// <returns></returns>
		public List<BirthdayDataParam> GetBirthday()
		{
			var result = new List<BirthdayDataParam>();

			var chara = MasterDataManager.GetInstance().CharaData;
			var birthdayModel = MasterDataManager.GetInstance().BirthdayData;

			foreach (var param in SystemDataManager.Instance.Birthday)
			{
				BirthdayDataParam target = null;

				if (param.replace)
				{
					// A replacement entry needs at least one reward. Missing second and third
					// rewards become empty strings; for example, two rewards give reward3 = "".
					target = new BirthdayDataParam()
					{
						id = param.id,
						chara_id = param.chara_id,
						comment1 = param.comment1,
						comment2 = param.comment2,
						reward1 = param.reward[0],
						reward2 = param.reward.Count >= 2 ? param.reward[1] : "",
						reward3 = param.reward.Count >= 3 ? param.reward[2] : "",
					};
				}
				else
				{
					// A master lookup that finds nothing gives null, and the entry is skipped.
					target = birthdayModel.Find(param.id);
				}

				if (target != null)
				{

					// Every check runs, and any failing one drops the entry.
					bool enable = true;

					CharaDataParam charaData = chara.GetCharaData(target.chara_id);
					if (charaData == null || charaData.isEnable == false)
					{
						enable = false;
					}

					if (!CheckItemEnable(target.reward1))
					{
						enable = false;
					}

					// An empty second or third reward counts as no reward; reward1 is always
					// checked.
					if (!string.IsNullOrEmpty(target.reward2) && !CheckItemEnable(target.reward2))
					{
						enable = false;
					}

					if (!string.IsNullOrEmpty(target.reward3) && !CheckItemEnable(target.reward3))
					{
						enable = false;
					}


					if (enable)
					{
						result.Add(target);
					}

				}
			}

			return result;
		}
		
		private static bool CheckItemEnable(string itemId)
		{
			// The category comes from the item id, and it picks the master table searched below.
			ItemCategory category = BaseID.GetCategory(itemId);

			switch (category)
			{
				case ItemCategory.Body:
					{
						var param = MasterDataManager.GetInstance().CharaBody.FindById(itemId);
						return param != null && param.enable;
					}

				case ItemCategory.Head_accessory:
					{
						var param = MasterDataManager.GetInstance().CharaHeadAcc.FindById(itemId);
						return param != null && param.enable;
					}

				case ItemCategory.Foot:
					{
						var param = MasterDataManager.GetInstance().CharaFoot.FindById(itemId);
						return param != null && param.enable;
					}

				case ItemCategory.Color:
					{
						var param = MasterDataManager.GetInstance().CharaOthers.FindById(itemId);
						return param != null && param.enable;
					}

				case ItemCategory.Weapon:
					{
						var param = MasterDataManager.GetInstance().CharaWeapon.FindById(itemId);
						return param != null && param.enable;
					}

				default:
					{
						// Any other category counts as not enabled, which drops the birthday entry
						// that names it.
						Debug.LogError("対応していないカテゴリ " + itemId);
						return false;
					}
			}
		}

		/// <summary>
		/// Whether the league rank has to be reset
		/// </summary>
		/// <returns>
		/// (false, 0) when no card is entered or no league is running,
		/// (false, id) when the last played league is the current one,
		/// (true, id) otherwise
		/// </returns>
		public (bool IsLeagueRankReset, int LeagueId) IsLeagueRankReset()
		{
			if (!this.IsCardEntry)
			{
				return (false, 0);
			}
			if (null == SystemDataManager.Instance.League)
			{
				return (false, 0);
			}
			// A season id of 0 is treated the same as having no league.
			int id = SystemDataManager.Instance.League.season_id;

			if (id == 0)
			{
				return (false, 0);
			}

			// For example, with season 5 running, a last-played season of 5 gives (false, 5) and 4
			// gives (true, 5).
			if (XrpcDataManager.Instance.LeagueData.SeasonId.Equals(id))
			{
				return (false, id);
			}

			return (true, id);
		}

		/// <summary>
		/// Last played league id
		/// </summary>
		public int LastPlayLeagueId()
		{
			return XrpcDataManager.Instance.LeagueData.SeasonId;
		}

		/// <summary>
		/// Title of the current league
		/// </summary>
		/// <returns></returns>
		public string GetLeagueTitle()
		{
			// Requires SystemDataManager.Instance.League to be set, because it is read here
			// without a null check.
			return SystemDataManager.Instance.League.title;
		}

		/// <summary>
		/// Highest matching rank reached in the league
		/// </summary>
		public GameConstants.MatchingRank GetMaxMatchingRank()
		{
			return XrpcDataManager.Instance.LeagueData.MaxRank;
		}
	}
}
