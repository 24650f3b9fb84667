/*
 * Shows information entries one page at a time, as a banner sprite with an optional message, plus
 * a row of page markers that lights the current page. Rebuild replaces the entries and markers and
 * switches between the content area and the empty-message area. Next, Forward and Focus change
 * pages, and RebuildFocus jumps without animation. With an Animator, Focus leaves the request
 * pending in m_requestedFocusIndex and plays the change state instead of calling OnChangeContent;
 * without one, it applies the request at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UJKNET.UjkXrpcModuleTypes;
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame
{
	[DisallowMultipleComponent]
	public class InformationView : MonoBehaviour
	{
		[SerializeField]
		private Image m_informationView;

		[SerializeField]
		private CanvasGroup m_contentArea;

		[SerializeField]
		private CanvasGroup m_messageArea;

		[SerializeField]
		[Space]
		private GameObject m_positionMarkerPrefab;

		[SerializeField]
		private RectTransform m_indexContent;

		[SerializeField]
		[Space]
		private Color m_activeColor = Color.white;

		[SerializeField]
		private Color m_deactiveColor = new Color(1f, 1f, 1f, 0.5f);

		[SerializeField]
		[HideInInspector]
		private Animator m_animator;

		[SerializeField]
		private TextMeshProUGUI m_Date;

		[SerializeField]
		private GameObject m_DateBase;

		private readonly List<Graphic> m_pageIndexIconViews = new List<Graphic>();

		private List<SystemInformationData> m_items;

		private int m_currentFocusIndex;

		/// <summary>
		/// The page waiting to be applied by OnChangeContent; it is null when no request is
		/// pending.
		/// </summary>
		private int? m_requestedFocusIndex;

		private string m_changeEffectStateLabel = "info_sub_change";

		/// <summary>
		/// The message width cached in Awake and used as the fitting width for every message.
		/// </summary>
		private float m_DateWidth;

		/// <summary>
		/// Never null, and empty when no entries are set.
		/// </summary>
		public IEnumerable<SystemInformationData> Contents => m_items ?? Enumerable.Empty<SystemInformationData>();

		/// <summary>
		/// Maps information_id to a banner sprite; if the pool is null, the banner is left with no
		/// sprite.
		/// </summary>
		public IAssetPool<Sprite, int> BannerPool { get; set; }

		/// <summary>
		/// インフォメーションの情報を再構成します。
		/// </summary>
		/// <param name="informations">情報の一覧。</param>
		public void Rebuild(IEnumerable<SystemInformationData> informations)
		{
			// A null argument leaves m_items null, which makes Contents empty.
			m_items = informations?.ToList();
			// The predicate always returns true, so the list is emptied. Markers that still exist
			// are destroyed, and ones already destroyed are skipped by the bool check.
			m_pageIndexIconViews.RemoveAll(delegate(Graphic e)
			{
				if ((bool)e)
				{
					UnityEngine.Object.Destroy(e.gameObject);
				}
				return true;
			});
			if ((bool)m_indexContent)
			{
				// One marker is made per entry, and each one starts in the inactive color.
				foreach (int item in Enumerable.Range(0, Contents.Count()))
				{
					Graphic component = UnityEngine.Object.Instantiate(m_positionMarkerPrefab, m_indexContent).GetComponent<Graphic>();
					if (component != null)
					{
						component.color = m_deactiveColor;
					}
					m_pageIndexIconViews.Add(component);
				}
			}
			if ((m_items?.Count() ?? 0) > 0)
			{
				if ((bool)m_animator)
				{
					m_animator.enabled = true;
				}
				VisibleSupport.Activate(m_contentArea);
				VisibleSupport.Deactivate(m_messageArea);
			}
			else
			{
				if ((bool)m_animator)
				{
					m_animator.enabled = false;
				}
				VisibleSupport.Deactivate(m_contentArea);
				VisibleSupport.Activate(m_messageArea);
			}
			// Jumps to the first entry without animation; with no entries this does nothing.
			RebuildFocus(0);
		}

		/// <summary>
		/// 次の項目を選択状態にします。
		/// </summary>
		public void Next()
		{
			int num = Contents.Count();
			if (num > 1)
			{
				// The index wraps to the start. For example, with 3 entries, moving on from index
				// 2 gives 0.
				int index = (m_currentFocusIndex + 1) % num;
				Focus(index);
			}
		}

		/// <summary>
		/// 前の項目を選択状態にします。
		/// </summary>
		public void Forward()
		{
			int num = Contents.Count();
			if (num > 1)
			{
				// Adding num keeps the value non-negative before the modulo. For example, with 3
				// entries at index 0, (0 + 3 - 1) % 3 gives 2.
				int index = (m_currentFocusIndex + num - 1) % num;
				Focus(index);
			}
		}

		/// <summary>
		/// 指定したインデックスの項目を選択状態にします。
		/// </summary>
		/// <param name="index">表示する情報のインデックス値。</param>
		public void Focus(int index)
		{
			// An out-of-range index, or a null entry, is ignored.
			if (Contents.ElementAtOrDefault(index) != null)
			{
				m_requestedFocusIndex = index;
				if ((bool)m_animator)
				{
					m_animator.Play(m_changeEffectStateLabel, 0, 0f);
				}
				else
				{
					OnChangeContent();
				}
			}
		}

		/// <summary>
		/// 指定したインデックスの項目を選択状態に再構成します。
		/// </summary>
		/// <param name="index">表示する情報のインデックス値。</param>
		public void RebuildFocus(int index)
		{
			if (Contents.ElementAtOrDefault(index) != null)
			{
				m_requestedFocusIndex = index;
				OnChangeContent();
			}
		}

		private void Awake()
		{
			m_animator = GetComponent<Animator>();
			m_DateWidth = m_Date.rectTransform.rect.width;
		}

		private void Start()
		{
			// Start shows the empty state until Rebuild is called with data.
			Rebuild(null);
		}

		private void OnChangeContent()
		{
			if (!m_requestedFocusIndex.HasValue)
			{
				return;
			}
			SystemInformationData systemInformationData = Contents.ElementAtOrDefault(m_requestedFocusIndex.Value);
			if (systemInformationData != null)
			{
				if ((bool)m_informationView)
				{
					m_informationView.sprite = BannerPool?.Rent(systemInformationData.information_id);
				}
				// The message and its base are hidden together when the message is empty.
				if (string.IsNullOrEmpty(systemInformationData.message))
				{
					m_Date.gameObject.SetActive(false);
					m_DateBase.SetActive(false);
				}
				else
				{
					m_Date.gameObject.SetActive(true);
					m_DateBase.SetActive(true);
					TextMeshProUtility.SetTextAdjust(m_Date, systemInformationData.message, m_DateWidth);
				}
			}
			else
			{
				if ((bool)m_informationView)
				{
					m_informationView.sprite = null;
				}
				m_Date.gameObject.SetActive(false);
				m_DateBase.SetActive(false);
			}
			// The old marker is dimmed before the new one is lit, so refocusing the same index
			// still leaves it lit.
			Graphic graphic = m_pageIndexIconViews.ElementAtOrDefault(m_currentFocusIndex);
			if ((bool)graphic)
			{
				graphic.color = m_deactiveColor;
			}
			graphic = m_pageIndexIconViews.ElementAtOrDefault(m_requestedFocusIndex.Value);
			if ((bool)graphic)
			{
				graphic.color = m_activeColor;
			}
			// The request is committed and then cleared, so a repeated call returns early at the
			// HasValue check.
			m_currentFocusIndex = m_requestedFocusIndex.Value;
			m_requestedFocusIndex = null;
		}
	}
}
