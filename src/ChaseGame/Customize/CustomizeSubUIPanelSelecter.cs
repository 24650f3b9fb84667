/*
 * Keeps one of the seven customize panels active according to the setting mode. SetEvent has to
 * run first: it subscribes OnModeChange to ChangeSettingMode, passes both event objects to every
 * panel and the UI event to the exit and change-role buttons, then leaves only the dress-up panel
 * active. OnDisable unsubscribes, calls UnsetEvent on the seven panels and drops the UI event
 * reference. Each mode change deactivates the other six panels and then activates the chosen one.
 */
using ChaseGame.UserData;
using UnityEngine;

namespace ChaseGame.Customize
{
	/// <summary>
	/// 設定画面のパネルを管理するコンポーネント
	/// </summary>
	public class CustomizeSubUIPanelSelecter : MonoBehaviour
	{
		[SerializeField]
		private CustomizeSubUIDressUp m_dressUpSetting;		//!< 着せ替えツール
		[SerializeField]
		private CustomizeSubUISkill m_skillSetting;			//!< スキル確認・装着ツール
		[SerializeField]
		private CustomizeSubUIAbility m_abilitySetting;		//!< アビリティ確認・装着ツール
		[SerializeField]
		private CustomizeSubUIChat m_chatSetting;
		[SerializeField]
		private CustomizeSubUILvup m_lvupSetting;
		[SerializeField]
		private CustomizeSubUIShogo m_shogoSetting;
		[SerializeField]
		private CustomizeSubUIBGM m_bgmSetting;
		[SerializeField]
		private CustomizeSubUIExitButton m_exitButton;
		[SerializeField]
		private CustomizeSubUIChangeRoleButton m_changeRoleButton;
		//----------------------------------------
		//	各変数
		//----------------------------------------
		private UiUpdateEvent m_uiUpdateEvent;		//!<	UI更新用のイベント
		private UserDataUpdateEvent m_dataUpdateEvent;	//!<	ロジック更新用のイベント

		void Awake()
		{
		}

		#region EVENT

		public void SetEvent(UiUpdateEvent eUI, UserDataUpdateEvent eData)
		{
			m_uiUpdateEvent = eUI;
			this.m_uiUpdateEvent.ChangeSettingMode += OnModeChange;

			//! 各モードにイベントをセットする
			m_dressUpSetting.SetEvent(eUI, eData);
			m_skillSetting.SetEvent(eUI, eData);
			m_chatSetting.SetEvent(eUI, eData);
			m_abilitySetting.SetEvent(eUI, eData);
			m_lvupSetting.SetEvent(eUI, eData);
			m_shogoSetting.SetEvent(eUI, eData);
			m_bgmSetting.SetEvent(eUI, eData);
			m_exitButton.SetEvent(eUI);
			m_changeRoleButton.SetEvent(eUI);

			//! 最初は着せ替えのパネルを有効化
			m_dressUpSetting.SetActive(true);

			//! その他は無効化しておく
			m_skillSetting.SetActive(false);
			m_chatSetting.SetActive(false);
			m_abilitySetting.SetActive(false);
			m_lvupSetting.SetActive(false);
			m_shogoSetting.SetActive(false);
			m_bgmSetting.SetActive(false);
		}

		protected void OnDisable()
		{
			// Only the seven panels get UnsetEvent here; the exit button clears its own event in
			// its own OnDisable.
			this.m_uiUpdateEvent.ChangeSettingMode -= OnModeChange;
			//! 各モードの破棄
			m_dressUpSetting.UnsetEvent();
			m_skillSetting.UnsetEvent();
			m_chatSetting.UnsetEvent();
			m_abilitySetting.UnsetEvent();
			m_lvupSetting.UnsetEvent();
			m_shogoSetting.UnsetEvent();
			m_bgmSetting.UnsetEvent();

			m_uiUpdateEvent = null;
		}

		/// <summary>
		/// モード切り替え時に該当するパネルを有効化に
		/// </summary>
		/// <param name="mode"></param>
		private void OnModeChange(CustomizeConstants.SettingMode mode)
		{
			// Switching away from LEVELUP closes its open dialog and window through its SetActive,
			// and switching to SHOGO marks the items on its current page as viewed. A mode with no
			// case leaves every panel as it was.
			switch (mode)
			{
				case CustomizeConstants.SettingMode.DRESS:
					m_skillSetting.SetActive(false);
					m_chatSetting.SetActive(false);
					m_abilitySetting.SetActive(false);
					m_lvupSetting.SetActive(false);
					m_shogoSetting.SetActive(false);
					m_bgmSetting.SetActive(false);
					m_dressUpSetting.SetActive(true);
					break;
				case CustomizeConstants.SettingMode.SKILL:
					m_dressUpSetting.SetActive(false);
					m_chatSetting.SetActive(false);
					m_abilitySetting.SetActive(false);
					m_lvupSetting.SetActive(false);
					m_shogoSetting.SetActive(false);
					m_bgmSetting.SetActive(false);
					m_skillSetting.SetActive(true);
					break;
				case CustomizeConstants.SettingMode.CHAT:
					m_dressUpSetting.SetActive(false);
					m_skillSetting.SetActive(false);
					m_abilitySetting.SetActive(false);
					m_lvupSetting.SetActive(false);
					m_shogoSetting.SetActive(false);
					m_bgmSetting.SetActive(false);
					m_chatSetting.SetActive(true);
					break;
				case CustomizeConstants.SettingMode.ABILITY:
					m_dressUpSetting.SetActive(false);
					m_skillSetting.SetActive(false);
					m_chatSetting.SetActive(false);
					m_lvupSetting.SetActive(false);
					m_shogoSetting.SetActive(false);
					m_bgmSetting.SetActive(false);
					m_abilitySetting.SetActive(true);
					break;
				case CustomizeConstants.SettingMode.LEVELUP:
					m_dressUpSetting.SetActive(false);
					m_skillSetting.SetActive(false);
					m_chatSetting.SetActive(false);
					m_abilitySetting.SetActive(false);
					m_shogoSetting.SetActive(false);
					m_bgmSetting.SetActive(false);
					m_lvupSetting.SetActive(true);
					break;
				case CustomizeConstants.SettingMode.SHOGO:
					m_dressUpSetting.SetActive(false);
					m_skillSetting.SetActive(false);
					m_chatSetting.SetActive(false);
					m_abilitySetting.SetActive(false);
					m_lvupSetting.SetActive(false);
					m_bgmSetting.SetActive(false);
					m_shogoSetting.SetActive(true);
					break;
				case CustomizeConstants.SettingMode.BGM:
					m_dressUpSetting.SetActive(false);
					m_skillSetting.SetActive(false);
					m_chatSetting.SetActive(false);
					m_abilitySetting.SetActive(false);
					m_lvupSetting.SetActive(false);
					m_shogoSetting.SetActive(false);
					m_bgmSetting.SetActive(true);
					break;
				default:
					break;
			}
		}

		#endregion
	}
}
