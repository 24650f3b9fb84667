/*
 * Turns clicks on the nationwide and local battle buttons into flags that last one frame. Each
 * click also records the match type in ModeSelectScene.isLocalMatch. LateUpdate clears both flags
 * every frame, so a poller sees a flag only until the end of the frame in which the click arrived.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame
{
	[DisallowMultipleComponent]
	public class ModeSelectBattleSelectTrigger : MonoBehaviour
	{
		/// <summary>Nationwide battle pressed</summary>
		public bool IsTriggerZenkoku { get; private set; }

		/// <summary>Local battle pressed</summary>
		public bool IsTriggerLocal { get; private set; }

		private void OnEnable()
		{
			if (m_zenkokuButton)
			{
				// Added here and removed in OnDisable, so enabling the component again does not
				// add duplicate listeners.
				m_zenkokuButton.onClick.AddListener(OnClickZenkokuButton);
			}

			if (m_localButton)
			{
				m_localButton.onClick.AddListener(OnClickLocalButton);
			}
		}

		private void OnDisable()
		{
			if (m_zenkokuButton)
			{
				m_zenkokuButton.onClick.RemoveListener(OnClickZenkokuButton);
			}

			if (m_localButton)
			{
				m_localButton.onClick.RemoveListener(OnClickLocalButton);
			}
		}

		private void LateUpdate()
		{
			IsTriggerLocal = false;
			IsTriggerZenkoku = false;
		}

		private void OnClickZenkokuButton()
		{
			IsTriggerZenkoku = true;

			// The static match-type flag is set even when no one polls IsTriggerZenkoku.
			ModeSelectScene.isLocalMatch = false;
		}

		private void OnClickLocalButton()
		{
			IsTriggerLocal = true;

			ModeSelectScene.isLocalMatch = true;
		}

		[SerializeField]
		private Button m_zenkokuButton = null;

		[SerializeField]
		private Button m_localButton = null;
	}
}
