/*
 * Drives one reward cell of a login bonus sheet: a count label, an item icon, a normal or special
 * background, and a stamp mark animated on layer 0. Marking, focus and suggestion are not stored
 * in fields; each is read back from the mark animator's current state. PressStamp plays the
 * stamping state, waits until its normalized time reaches m_LoginStampDelay, and then plays a
 * sound.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame
{
	[DisallowMultipleComponent]
	public class LoginBonusRewardView : MonoBehaviour
	{
		[SerializeField] private TMP_Text m_countLabel;
		[SerializeField] private Image m_itemIconView;
		[SerializeField] private GameObject m_normalBackground;
		[SerializeField] private GameObject m_specialBackground;


		[Space, SerializeField] private Animator m_markAnimator;

		private string m_acquiringStatusLabel = "masu_gettoday";
		private string m_acquiredStatusLabel = "masu_gettoday_loop";
		private string m_idleStatusLabel = "masu_idle";
		private string m_receivedStatusLabel = "masu_got";
		private string m_nextStatusLabel = "masu_next";

		private LoginBonusRarity m_rarity;

		public int Count
		{
			// Reads the count back from the label after converting it to narrow characters;
			// returns 0 when the label is missing or the text does not parse.
			get =>
				m_countLabel
				&& int.TryParse(m_countLabel.text.ReplaceToNarrowString(), out var count) ? count : 0;
			set
			{
				if (m_countLabel)
					m_countLabel.text = $"{value}".ReplaceToWideString();
			}
		}

		public Sprite Icon
		{
			get => m_itemIconView ? m_itemIconView.sprite : null;
			set
			{
				if (m_itemIconView)
					m_itemIconView.sprite = value;
			}
		}

		public bool IsMarked
		{
			// Counts as marked in either the settled received state or the looping just-acquired
			// state.
			get =>
				m_markAnimator
				&& ( m_markAnimator.GetCurrentAnimatorStateInfo(0).IsName(m_receivedStatusLabel)
				  || m_markAnimator.GetCurrentAnimatorStateInfo(0).IsName(m_acquiredStatusLabel) );
			set
			{
				if (m_markAnimator)
				{
					if (value)
					{
						// A cell that is currently acquiring or in its acquired loop goes to the
						// acquired loop; any other cell goes to the plain received state.
						if (IsFocused)
							m_markAnimator.Play(m_acquiredStatusLabel);
						else
							m_markAnimator.Play(m_receivedStatusLabel);
					}
					else
						m_markAnimator.Play(m_idleStatusLabel);
				}
			}
		}

		public bool IsFocused =>
			m_markAnimator
				&& ( m_markAnimator.GetCurrentAnimatorStateInfo(0).IsName(m_acquiringStatusLabel)
				  || m_markAnimator.GetCurrentAnimatorStateInfo(0).IsName(m_acquiredStatusLabel) );

		public bool IsSuggested =>
			m_markAnimator
				&& m_markAnimator.GetCurrentAnimatorStateInfo(0).IsName(m_nextStatusLabel);

		public LoginBonusRarity Rarity
		{
			get => m_rarity;
			set
			{
				m_rarity = value;
				// Values other than Normal and Special leave both backgrounds as they are.
				switch (m_rarity)
				{
					case LoginBonusRarity.Normal:
						if (m_normalBackground)
							m_normalBackground.SetActive(true);
						if (m_specialBackground)
							m_specialBackground.SetActive(false);
						break;
					case LoginBonusRarity.Special:
						if (m_normalBackground)
							m_normalBackground.SetActive(false);
						if (m_specialBackground)
							m_specialBackground.SetActive(true);
						break;
				}
			}
		}

        public IEnumerator PressStamp()
		{
			if (m_markAnimator)
			{
				m_markAnimator.Play(m_acquiringStatusLabel);

				// Waits one frame so that the Play call has taken effect before the state is read.
				yield return null;

				{
					// デバッグ用
					var currentAnimatorStateInfo = m_markAnimator.GetCurrentAnimatorStateInfo(0);
					Debug.Log(currentAnimatorStateInfo.normalizedTime);
				}

				// スタンプ演出が指定の進行度に達するまで待つ
				yield return new WaitUntil(() =>
					m_markAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= m_LoginStampDelay);
                UJKAudio.PlaySfx("SFX_SYS_BONUS3");
            }
		}

		public void SuggestNext()
		{
			if (m_markAnimator)
				m_markAnimator.Play(m_nextStatusLabel);
		}

		/// <summary>
		/// Normalized-time threshold of the stamping animation at which PressStamp continues.
		/// </summary>
		private float m_LoginStampDelay = 0.5f;
	}
}
