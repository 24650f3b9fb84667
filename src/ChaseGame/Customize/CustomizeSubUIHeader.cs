/*
 * Keeps the customize header's tab highlights in step with the current setting mode. Awake
 * collects the seven tab animators into one list and puts each in its Normal state. SetEvent
 * subscribes OnModeChange to the shared ChangeSettingMode event and hands that event to every
 * category button, and OnDisable unsubscribes. On each mode change the matching tab is driven to
 * Pressed and every other listed tab goes back to Normal.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ChaseGame.Customize
{
	public class CustomizeSubUIHeader : CustomizeUIBase
	{
		/// <summary>
		/// Holds the same seven animators as the fields below so OnModeChange can loop over them; a
		/// new tab needs its animator added in Awake too.
		/// </summary>
		private List<Animator> m_animators;//!< 中身を管理するためのリスト

		//----------------------------------------
		//	各タブ		
		//----------------------------------------
		[SerializeField]
		private CustomizeSubUICategoryButton[] ItemButtons;

		//----------------------------------------
		//	各タブのアニメーション
		//----------------------------------------
		[SerializeField]
		private Animator m_dressUpTabAnimator;

		[SerializeField]
		private Animator m_skillTabAnimator;

		[SerializeField]
		private Animator m_abilityAnimator;

		[SerializeField]
		private Animator m_chatTabAnimator;

		[SerializeField]
		private Animator m_levelUpTabAnimator;

		[SerializeField]
		private Animator m_titleTabAnimator;

		[SerializeField]
		private Animator m_bgmTabAnimator;
		//--

		private void Awake()
		{
			//! 中身を管理するためのリストに登録
			m_animators = new List<Animator>();
			m_animators.Add(m_dressUpTabAnimator);
			m_animators.Add(m_skillTabAnimator);
			m_animators.Add(m_abilityAnimator);
			m_animators.Add(m_chatTabAnimator);
			m_animators.Add(m_levelUpTabAnimator);
			m_animators.Add(m_titleTabAnimator);
			m_animators.Add(m_bgmTabAnimator);
			//! ここまで

			//! 初期化
			m_dressUpTabAnimator.SetTrigger("Normal");
			m_skillTabAnimator.SetTrigger("Normal");
			m_abilityAnimator.SetTrigger("Normal");
			m_chatTabAnimator.SetTrigger("Normal");
			m_levelUpTabAnimator.SetTrigger("Normal");
			m_titleTabAnimator.SetTrigger("Normal");
			m_bgmTabAnimator.SetTrigger("Normal");
		}

		//----------------------------------------
		//	イベントのセット
		//----------------------------------------
		public override void SetEvent(UiUpdateEvent e)
		{
			//! UI更新用のイベントをセット
			this.m_uiUpdateEvent = e;
			m_uiUpdateEvent.ChangeSettingMode += OnModeChange;

			//! ここまで

			//! 各アイテムボタンにイベントをセットする
			foreach (var data in ItemButtons)
			{
				data.SetEvent(m_uiUpdateEvent);
			}
		}

		protected override void OnDisable()
		{
			m_uiUpdateEvent.ChangeSettingMode -= OnModeChange;
			m_uiUpdateEvent = null;
		}

		private void OnModeChange(CustomizeConstants.SettingMode mode)
		{
			Animator currentTrigger = null;
			switch (mode)
			{
				case CustomizeConstants.SettingMode.DRESS:
					currentTrigger = m_dressUpTabAnimator;
					break;
				case CustomizeConstants.SettingMode.SKILL:
					currentTrigger = m_skillTabAnimator;
					break;
				case CustomizeConstants.SettingMode.ABILITY:
					currentTrigger = m_abilityAnimator;
					break;
				case CustomizeConstants.SettingMode.CHAT:
					currentTrigger = m_chatTabAnimator;
					break;
				case CustomizeConstants.SettingMode.LEVELUP:
					currentTrigger = m_levelUpTabAnimator;
					break;
				case CustomizeConstants.SettingMode.SHOGO:
					currentTrigger = m_titleTabAnimator;
					break;
				case CustomizeConstants.SettingMode.BGM:
					currentTrigger = m_bgmTabAnimator;
					break;
			}

			// Clearing the opposite trigger first keeps a still-pending Normal from firing after
			// Pressed. A mode with no case leaves currentTrigger null, and then every tab is set
			// to Normal.
			currentTrigger?.ResetTrigger("Normal");
			currentTrigger?.SetTrigger("Pressed");
			for(int i = 0; i < m_animators.Count; i++)
			{
				// Reference comparison: every tab other than the selected one is reset, so only
				// the selected tab keeps Pressed.
				if(m_animators[i] != currentTrigger)
				{
					m_animators[i]?.ResetTrigger("Pressed");
					m_animators[i]?.SetTrigger("Normal");
				}
			}
		}
	}
}
