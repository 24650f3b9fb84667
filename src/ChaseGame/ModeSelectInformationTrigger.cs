/*
 * Turns clicks on the information panel's next, close, left-page and right-page buttons into flags
 * that last one frame. LateUpdate resets all four flags every frame, so pollers must read them
 * within the frame of the click. Listeners are paired between OnEnable and OnDisable, and both
 * handlers skip buttons that are not assigned. The public helpers show or hide the page arrow
 * buttons and hide the next button.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame
{
	[DisallowMultipleComponent]
	public class ModeSelectInformationTrigger : MonoBehaviour
	{
		/// <summary>Next</summary>
		public bool IsTriggerNext { get; private set; }

		/// <summary>Close</summary>
		public bool IsTriggerClose { get; private set; }

		/// <summary>Left</summary>
		public bool IsTriggerLeft { get; private set; }

		/// <summary>Right</summary>
		public bool IsTriggerRight { get; private set; }

		private void OnEnable()
		{
			if (this.m_nextButton)
			{
				this.m_nextButton.onClick.AddListener(OnClickNextPageButton);
			}

			if (this.m_closeButton)
			{
				this.m_closeButton.onClick.AddListener(OnClickCloseButton);
			}

			if (this.m_leftPageButton)
			{
				this.m_leftPageButton.onClick.AddListener(OnClickLeftPageButton);
			}

			if (this.m_rightPageButton)
			{
				this.m_rightPageButton.onClick.AddListener(OnClickRightPageButton);
			}
		}

		private void OnDisable()
		{
			if (this.m_nextButton)
			{
				this.m_nextButton.onClick.RemoveListener(OnClickNextPageButton);
			}

			if (this.m_closeButton)
			{
				this.m_closeButton.onClick.RemoveListener(OnClickCloseButton);
			}

			if (this.m_leftPageButton)
			{
				this.m_leftPageButton.onClick.RemoveListener(OnClickLeftPageButton);
			}

			if (this.m_rightPageButton)
			{
				this.m_rightPageButton.onClick.RemoveListener(OnClickRightPageButton);
			}
		}

		/// <summary>
		/// Clears every flag after all Update calls of the frame, so one click yields true for a
		/// single frame only.
		/// </summary>
		private void LateUpdate()
		{
			IsTriggerNext = false;
			IsTriggerClose = false;
			IsTriggerLeft = false;
			IsTriggerRight = false;
		}

		private void OnClickNextPageButton()
		{
			IsTriggerNext = true;
		}

		private void OnClickCloseButton()
		{
			IsTriggerClose = true;
		}

		private void OnClickLeftPageButton()
		{
			IsTriggerLeft = true;
		}

		private void OnClickRightPageButton()
		{
			IsTriggerRight = true;
		}

		public void ActiveYajiButton()
		{
			// Both the Button component and its GameObject are toggled. These helpers have no null
			// checks, so the page buttons must be assigned.
			m_leftPageButton.enabled = true;
			m_rightPageButton.enabled = true;
			m_leftPageButton.gameObject.SetActive(true);
			m_rightPageButton.gameObject.SetActive(true);
		}

		public void NotActiveYajiButton()
		{
			m_leftPageButton.enabled = false;
			m_rightPageButton.enabled = false;
			m_leftPageButton.gameObject.SetActive(false);
			m_rightPageButton.gameObject.SetActive(false);
		}

		/// <summary>
		/// This class has no method that shows the next button again.
		/// </summary>
		public void NotActiveNextButton()
		{
			m_nextButton.enabled = false;
			m_nextButton.gameObject.SetActive(false);
		}

		[SerializeField]
		private Button m_nextButton = null;

		[SerializeField]
		private Button m_closeButton = null;

		[SerializeField]
		private Button m_leftPageButton = null;

		[SerializeField]
		private Button m_rightPageButton = null;
	}
}
