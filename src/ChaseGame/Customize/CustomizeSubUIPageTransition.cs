/*
 * Handles one page arrow: a click, when SetDisplay has enabled the arrow, invokes the shared
 * TurnSettingPage event with the serialized direction and setting mode and plays the move
 * animation and a sound.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame.Customize
{
	/// <summary>
	/// ページ送りスクリプト
	/// </summary>
	[RequireComponent(typeof(Button))]
	public class CustomizeSubUIPageTransition : MonoBehaviour
	{
		[SerializeField]
		private CustomizeConstants.PageTurning m_transition;    //!< 移動方向
		[SerializeField]
		private CustomizeConstants.SettingMode m_mode;      //!< モード切り替え
		[SerializeField]
		private Animator m_animator;        //!< アニメーション
		private Image m_image;

		//----------------------------------------
		//	イベントの変数
		//----------------------------------------
		private UiUpdateEvent m_uiUpdateEvent;

		//! 機能のON/OFFを実現
		bool m_funcEnuble;

		/// <summary>
		/// Each call adds one more click listener to the Button; OnDestroy removes them all along
		/// with the event.
		/// </summary>
		public void SetEvent(UiUpdateEvent e)
		{
			this.m_uiUpdateEvent = e;

			var button = GetComponent<Button>();
			button.onClick.AddListener(this.OnButtonClick);
		}

		/// <summary>
		/// m_image is cached here, so SetActive has no effect until the object has been enabled
		/// once.
		/// </summary>
		private void OnEnable()
		{
			m_image = GetComponent<Image>();
		}
		private void OnDestroy()
		{
			m_uiUpdateEvent = null;
			var button = GetComponent<Button>();
			button.onClick.RemoveAllListeners();
		}

		/// <summary>
		/// 表示有無を設定
		/// </summary>
		/// <param name="isDisp"></param>
		public void SetDisplay(bool isDisp)
		{
			// m_funcEnuble is what gates OnButtonClick, while the animator triggers only show the
			// state. Resetting the opposite trigger stops a queued one from firing after this one.
			if (isDisp)
			{
				m_funcEnuble = true;
				m_animator?.ResetTrigger("no");
				m_animator?.SetTrigger("loop");
			}
			else
			{
				m_funcEnuble = false;
				m_animator?.ResetTrigger("loop");
				m_animator?.SetTrigger("no");
			}
		}

		/// <summary>
		/// 無効化
		/// </summary>
		/// <param name="isActive"></param>
		public void SetActive(bool isActive)
		{
			// Only toggles raycast hits on the Image; the arrow stays drawn and its enabled flag
			// is untouched.
			if (m_image != null)
			{
				m_image.raycastTarget = isActive;
			}
		}

		#region UI EVENT

		public void OnButtonClick()
		{
			//! 機能ONの時に動く
			if (m_funcEnuble)
			{
				m_uiUpdateEvent?.TurnSettingPage?.Invoke(m_transition, m_mode);
				m_animator?.SetTrigger("move");
				UJKAudio.PlaySfx("SFX_SYS_INPUT6");
			}
		}

		#endregion
	}
}
