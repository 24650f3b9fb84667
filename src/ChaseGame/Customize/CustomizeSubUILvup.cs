/*
 * Drives the level-up panel: a title with the character's name, level and bonus points, plus rows
 * of skill and three ability level-up items. Initialize caches the character's hito and oni names
 * from master data, which TitleUpdate later reads. RegisterModuleEvent sends a click on an
 * AVAILABLE item to a confirm dialog and a click on an OFF item to a not-enough-bonus window. It
 * turns a confirmed dialog into a skill, ability-master or ability update through
 * UserDataUpdateEvent. One captured isTransition flag, shared by every handler, blocks new clicks
 * while a dialog or window is in progress, and OnDataUpdate refreshes the title and then every
 * row.
 */
using ChaseGame.UserData;

namespace ChaseGame.Customize
{
	public class CustomizeSubUILvup : CustomizeUIFieldBase
	{
		[UnityEngine.SerializeField]
		private AccessaryScriptableObjs accessoryScriptableObjs;
		[UnityEngine.SerializeField]
		private LvupSettingItemData[] skillDataList;
		[UnityEngine.SerializeField]
		private LvupSettingItemData[] ability1DataList;
		[UnityEngine.SerializeField]
		private LvupSettingItemData[] ability2DataList;
		[UnityEngine.SerializeField]
		private LvupSettingItemData[] ability3DataList;
		[UnityEngine.SerializeField]
		private LvupSettingTitle title;
		[UnityEngine.SerializeField]
		private LvupSettingWindow window;
		[UnityEngine.SerializeField]
		private LvupSettingDialog dialog;

		/// <summary>
		/// スキル/アビリティマスターに使用するボーナス数
		/// </summary>
		private const int MASTER_LEVEL_STEP = 1;

		/// <summary>
		/// Names cached by Initialize; TitleUpdate picks one by display role, so Initialize has to
		/// run before OnDataUpdate.
		/// </summary>
		private string const_CharaHitoName;
		private string const_CharaOniName;
		
		private void Awake()
		{
		}

		protected override void Initialize(CharaCustomizeData customizeData, UserPossessionData possessionData)
		{
			const_CharaHitoName = MasterDataManager.GetInstance().CharaData.GetCharaData(this.CharaID).name;
			const_CharaOniName = MasterDataManager.GetInstance().CharaData.GetCharaData(this.CharaID).oniName;
		}

		protected override void RegisterModuleEvent(UiUpdateEvent uiEvent, UserDataUpdateEvent dataEvent)
		{
			// A local captured by every closure below, so all item rows, the dialog and the window
			// share one busy flag. Once a dialog or window opens, further item clicks return early
			// until a callback sets it back to false.
			var isTransition = false;
			// スキルレベルアップ項目のイベントを登録
			foreach (var data in skillDataList)
			{
				data.SetOutputEvent((data) =>
				{
					if(data == null) { return; }
					if (isTransition) { return; }

					// AVAILABLE opens the confirm dialog and OFF shows the NOT_ENOUGH_BONUS
					// window; any other status does nothing. If the needed dialog or window is
					// unassigned, the flag stays false so later clicks still work.
					switch (data.Status)
					{
						case LvupSettingItemData.STATUS.AVAILABLE:
							if (dialog != null)
							{
								UJKAudio.PlaySfx("SFX_SYS_CURSOR1");
								isTransition = true;
								dialog.SetWindowData(data);
							}
							else
							{
								isTransition = false;
							}
							break;

						case LvupSettingItemData.STATUS.OFF:
							if (window != null)
							{
								UJKAudio.PlaySfx("SFX_SYS_INPUT6");
								isTransition = true;
								// The closure passed here clears the flag when the window calls it
								// back, which re-enables item clicks.
								window.SetWindowData(LvupSettingWindow.InfoType.NOT_ENOUGH_BONUS,
									() => { isTransition = false; });
							}
							else
							{
								isTransition = false;
							}
							break;
					}

				});
			}

			// 能力強化-1項目のイベントを登録
			foreach (var data in ability1DataList)
			{
				// Same handling as the skill rows; the four loops differ only in which array they
				// walk.
				data.SetOutputEvent((data) =>
				{
					if (data == null) { return; }
					if (isTransition) { return; }

					switch (data.Status)
					{
						case LvupSettingItemData.STATUS.AVAILABLE:
							if (dialog != null)
							{
								UJKAudio.PlaySfx("SFX_SYS_CURSOR1");
								isTransition = true;
								dialog.SetWindowData(data);
							}
							else
							{
								isTransition = false;
							}
							break;

						case LvupSettingItemData.STATUS.OFF:
							if (window != null)
							{
								UJKAudio.PlaySfx("SFX_SYS_INPUT6");
								isTransition = true;
								window.SetWindowData(LvupSettingWindow.InfoType.NOT_ENOUGH_BONUS,
									() => { isTransition = false; });
							}
							else
							{
								isTransition = false;
							}
							break;
					}
				});
			}

			// 能力強化-2項目のイベントを登録
			foreach (var data in ability2DataList)
			{
				data.SetOutputEvent((data) =>
				{
					if (data == null) { return; }
					if (isTransition) { return; }

					switch (data.Status)
					{
						case LvupSettingItemData.STATUS.AVAILABLE:
							if (dialog != null)
							{
								UJKAudio.PlaySfx("SFX_SYS_CURSOR1");
								isTransition = true;
								dialog.SetWindowData(data);
							}
							else
							{
								isTransition = false;
							}
							break;

						case LvupSettingItemData.STATUS.OFF:
							if (window != null)
							{
								UJKAudio.PlaySfx("SFX_SYS_INPUT6");
								isTransition = true;
								window.SetWindowData(LvupSettingWindow.InfoType.NOT_ENOUGH_BONUS,
									() => { isTransition = false; });
							}
							else
							{
								isTransition = false;
							}
							break;
					}
				});
			}

			// 能力強化-3項目のイベントを登録
			foreach (var data in ability3DataList)
			{
				data.SetOutputEvent((data) =>
				{
					if (data == null) { return; }
					if (isTransition) { return; }

					switch (data.Status)
					{
						case LvupSettingItemData.STATUS.AVAILABLE:
							if (dialog != null)
							{
								UJKAudio.PlaySfx("SFX_SYS_CURSOR1");
								isTransition = true;
								dialog.SetWindowData(data);
							}
							else
							{
								isTransition = false;
							}
							break;

						case LvupSettingItemData.STATUS.OFF:
							if (window != null)
							{
								UJKAudio.PlaySfx("SFX_SYS_INPUT6");
								isTransition = true;
								window.SetWindowData(LvupSettingWindow.InfoType.NOT_ENOUGH_BONUS,
									() => { isTransition = false; });
							}
							else
							{
								isTransition = false;
							}
							break;
					}
				});
			}

			// ダイアログのイベント登録
			dialog.SetOutputEvent(
				(data) =>
				{
					// Confirm path of the dialog: the flag set when the dialog opened is cleared
					// here, except for an ability master, which keeps it set until the
					// ABILITY_MASTER window calls back.
					if (data == null) { return; }
					if (dataEvent == null) { return; }

					UJKAudio.PlaySfx("SFX_SYS_LEVELUP2");

					// スキルを強化
					if (data.IsSkill)
					{
						dataEvent?.UpdateSkillLvup(CharaID, data.ItemID, data.UpLevel, data.RequireBonus);
						isTransition = false;
						return;
					}
					// アビリティマスターを強化
					else if (data.IsMaster)
					{
						dataEvent?.UpdateAbilityMaster(CharaID, data.ItemID, data.UpLevel, data.RequireBonus);

						// アビリティマスター獲得ダイアログ表示
						if (window != null)
						{
							isTransition = true;
							window.SetWindowData(LvupSettingWindow.InfoType.ABILITY_MASTER,
								() => { isTransition = false; });
						}
						else
						{
							isTransition = false;
						}
						return;
					}
					// アビリティを強化
					else
					{
						dataEvent?.UpdateAbilityLvup(CharaID, data.ItemID, data.UpLevel, data.RequireBonus);
						isTransition = false;
						return;
					}
				},
				() =>
				{
					// The dialog's second callback only clears the flag and applies no update.
					isTransition = false;
					return;
				}
			);
		}

		public override void SetActive(bool isActive)
		{
			// Every item row follows the panel's active state, and any open dialog or window is
			// closed whether the panel is activated or deactivated.
			base.SetActive(isActive);
			// スキル
			foreach (var data in skillDataList)
			{
				data.IsActive = isActive;
			}
			// 能力強化-1
			foreach (var data in ability1DataList)
			{
				data.IsActive = isActive;
			}
			// 能力強化-2
			foreach (var data in ability2DataList)
			{
				data.IsActive = isActive;
			}
			// 能力強化-3
			foreach (var data in ability3DataList)
			{
				data.IsActive = isActive;
			}

			// 共通
			if (dialog.IsOpenWindow) { dialog.Close(); }
			if (window.IsOpenWindow) { window.Close(); }
		}

		#region UPDATEE

		protected override void OnDataUpdate()
		{
			TitleUpdate(CharaID, Role, CharaData);
			FieldUpdate(CharaID, CharaData, PossessionData);
		}

		/// <summary>
		/// The NEW mark shows while the character has unspent level bonus points: bonus 1 gives
		/// true, 0 gives false.
		/// </summary>
		protected override bool CheckNewTab()
		{
			// ボーナスポイントが1以上でNEW演出
			return CharaData.GetLevelBonus(CharaID) > 0;
		}

		#endregion

		#region INTERNAL

		private void TitleUpdate(int charaID, CustomizeConstants.DisplayRole role, CharaCustomizeData charaData)
		{
			var playerLevel = charaData.GetLevel(charaID);
			var playerBonus = charaData.GetLevelBonus(charaID);

			// The Hito role shows the cached hito name and any other role shows the oni name.
			this.title.SetTitleData(charaID,
				role == CustomizeConstants.DisplayRole.Hito ? const_CharaHitoName : const_CharaOniName,
				playerLevel, playerBonus);
		}

		private void FieldUpdate(int charaID, CharaCustomizeData charaData,
			UserPossessionData possessionData)
		{
			var skillParam = GetCharacterSkill(charaID);
			var levelBonus = charaData.GetLevelBonus(charaID);

			// スキル
			var count = 0;
			foreach (var dataObj in this.skillDataList)
			{
				// Rows beyond the skill's max level are disabled, and each enabled row stands for
				// level count+1. With maxLv 3 and five rows, rows 0–2 get levels 1–3 and rows 3
				// and 4 are disabled.
				if (count < skillParam.maxLv)
				{
					dataObj.SetData(skillParam, count + 1,
						possessionData.GetSkillLevel(skillParam.skillID),levelBonus);
				}
				else
				{
					dataObj.SetDisabled();
				}
				count++;
			}

			// アビリティ
			var allSettingItem = new LvupSettingItemData[][]
			{
				this.ability1DataList, this.ability2DataList, this.ability3DataList
			};
			// Rows i = 0, 1, 2 map to ability slots 1–3, which GetCharacterAbility reads from
			// abilityIDs[0..2].
			for (var i = 0; i < 3; i++)
			{
				var abilityParam = GetCharacterAbility(charaID, i + 1);

				count = 0;
				foreach (var dataObj in allSettingItem[i])
				{
					// Abilities of the hito category get MASTER_LEVEL_STEP extra row for the
					// master stage: maxLv 3 gives four enabled rows for hito and three otherwise.
					if (count < abilityParam.maxLv +
						(abilityParam.category == GameConstants.AbilityCategory.hito ? MASTER_LEVEL_STEP : 0))
					{
						dataObj.SetData(
							abilityParam, count + 1, 
							possessionData.GetAbilityLevel(abilityParam.abilityID),
							possessionData.IsAbilityMaster(abilityParam.abilityID),
							levelBonus
						);
					}
					else
					{
						dataObj.SetDisabled();
					}
					count++;
				}
			}
		}

		private SkillDataParam GetSkill(int skillID)
		{
			return this.accessoryScriptableObjs.SkillDataTable.GetSkillData(skillID);
		}
		private SkillDataParam GetCharacterSkill(int charaID)
		{
			var chara = MasterDataManager.GetInstance().CharaData.GetCharaData(charaID);
			// Only the character's first skill ID is shown.
			return GetSkill(chara.skillIDs[0]);
		}
		private AbilityParam GetAbility(int abilityID)
		{
			return this.accessoryScriptableObjs.AbilityTable.GetAbilityData(abilityID);
		}
		private AbilityParam GetCharacterAbility(int charaID, int index)
		{
			var chara = MasterDataManager.GetInstance().CharaData.GetCharaData(charaID);
			// index is 1-based, so index 1 reads abilityIDs[0].
			return GetAbility(chara.abilityIDs[index - 1]);
		}

		#endregion
	}
}
