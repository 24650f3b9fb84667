/*
 * Shows a paged carousel of information banners, with a row of page-marker icons, and uses the
 * attached Animator for its open, close and page-change effects. Rebuild copies the items,
 * recreates one marker per item and focuses the first item. Next and Forward step the page index
 * with wrap-around and pass it to Focus. Focus records a pending index. When the popup is in its
 * shown state, Focus only restarts the change effect and the index stays pending; otherwise
 * OnChangeContent applies it at once. OnChangeContent swaps the banner sprite from BannerPool,
 * shows or hides the message text, recolors the old and new markers, then commits the index.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UJKNET;
using UJKNET.UjkXrpcModuleTypes;
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame
{
	[DisallowMultipleComponent, RequireComponent(typeof(Animator))]
	public class InformationPopup : MonoBehaviour
	{
		[Space]
		[SerializeField] private Color m_activeColor = Color.white;
		/// <summary>
		/// White at half alpha, applied to every marker that is not the focused page.
		/// </summary>
		[SerializeField] private Color m_deactiveColor = new Color { r = 1, g = 1, b = 1, a = 0.5f };

		[SerializeField] private Image m_informationView;
		[Space, SerializeField] private GameObject m_positionMarkerPrefab;
		[SerializeField] private RectTransform m_indexContent;

		[SerializeField, HideInInspector] private Animator m_animator;
		/// <summary>
		/// These state names are looked up on Animator layer 0 and must match the controller's
		/// state names exactly.
		/// </summary>
		private string m_idleStateLabel = "mode_information_idle";
		private string m_openStateLabel = "mode_information_in";
		private string m_showStateLabel = "mode_information_loop";
		private string m_closeStateLabel = "mode_information_out";
		private string m_changeEffectStateLabel = "mode_information_change";
		[SerializeField]
		TextMeshProUGUI m_Date;
		[SerializeField]
		GameObject m_DateBase;
		private readonly List<Graphic> m_pageIndexIconViews = new List<Graphic>();
		private List<SystemInformationData> m_items;
		private int m_currentFocusIndex;
		/// <summary>
		/// Null when no page change is pending; Focus sets it and OnChangeContent consumes it.
		/// </summary>
		private int? m_requestedFocusIndex;
		private float m_DateWidth;

		public void Rebuild(IEnumerable<SystemInformationData> informations)
		{
			// A null argument leaves m_items null, and Contents then yields an empty sequence.
			m_items = informations?.ToList();

			// The always-true predicate destroys each old marker's GameObject and empties the list
			// in one pass; entries already destroyed are skipped by Unity's null check.
			m_pageIndexIconViews.RemoveAll(e => {
				if (e) Destroy(e.gameObject);
				return true;
			});

			if (m_indexContent) {
				foreach (var index in Enumerable.Range(0, Contents.Count()))
				{
					var icon = Instantiate(m_positionMarkerPrefab, m_indexContent)
						.GetComponent<Graphic>();
					if (icon)
						icon.color = m_deactiveColor;
					// Added even when the prefab has no Graphic, so list position keeps matching
					// item position.
					m_pageIndexIconViews.Add(icon);
				}
			}

			// With no items, Focus(0) returns early, so the banner and text keep whatever they
			// showed before.
			Focus(0);
		}

		public IEnumerable<SystemInformationData> Contents => m_items ?? Enumerable.Empty<SystemInformationData>();

		public IAssetPool<Sprite, int> BannerPool { get; set; }

		public void Next()
		{
			var maxCount = Contents.Count();
			if (maxCount > 1)
			{
				// Wraps forward, e.g. 3 items at index 2 gives (2 + 1) % 3 = 0; with one or zero
				// items nothing happens.
				var focus = (m_currentFocusIndex + 1) % maxCount;
				Focus(focus);
			}
		}

		public void Forward()
		{
			var maxCount = Contents.Count();
			if (maxCount > 1)
			{
				// Adding maxCount before subtracting keeps the result non-negative, e.g. 3 items
				// at index 0 gives (0 + 3 - 1) % 3 = 2.
				var focus = (m_currentFocusIndex + maxCount - 1) % maxCount;
				Focus(focus);
			}
		}

		public void Focus(int index)
		{
			// Negative or out-of-range indices yield null here and leave the popup unchanged.
			if (Contents.ElementAtOrDefault(index) == null)
				return;

			m_requestedFocusIndex = index;

			// Restarts the change effect on layer 0 from time 0; the content itself is not swapped
			// in this branch.
			if (IsAppeared){
				m_animator.Play(m_changeEffectStateLabel, 0, 0f);
			}
			else
				OnChangeContent();
		}

		public void Open()
		{
			if (m_animator)
			{
				m_animator.Play(m_openStateLabel, 0);
                UJKAudio.PlaySfx("SFX_SYS_WINDOW1");
            }
		}

		public void Close()
		{
			if (m_animator)
			{
				m_animator.Play(m_closeStateLabel, 0);
                UJKAudio.PlaySfx("SFX_SYS_WINDOW2");
            }
                
		}

		public bool IsAppeared =>
			m_animator
			&& m_animator.GetCurrentAnimatorStateInfo(0).IsName(m_showStateLabel);

		public bool IsDisappeared =>
			!m_animator
			|| m_animator.GetCurrentAnimatorStateInfo(0).IsName(m_idleStateLabel);

		private void Awake()
		{
			m_animator = GetComponent<Animator>();
			// The label's layout width is saved once here and later passed to SetTextAdjust for
			// every message.
			m_DateWidth = m_Date.rectTransform.rect.width;
		}

		private void OnChangeContent()
		{
			if (!m_requestedFocusIndex.HasValue)
				return;

			var currentInformation = Contents.ElementAtOrDefault(m_requestedFocusIndex.Value);
			if (currentInformation != null) {
				if (m_informationView)
					m_informationView.sprite = this.BannerPool?.Rent(currentInformation.information_id);
				if (string.IsNullOrEmpty(currentInformation.message))
				{
					m_Date.gameObject.SetActive(false);
					m_DateBase.SetActive(false);
				}
				else
				{
					m_Date.gameObject.SetActive(true);
					m_DateBase.SetActive(true);
					m_Date.SetTextAdjust(currentInformation.message, m_DateWidth);
				}
			}
			else
			{
				if (m_informationView) m_informationView.sprite = null;
				m_Date.gameObject.SetActive(false);
				m_DateBase.SetActive(false);
			}

			// The old marker is dimmed before the new one is lit, so refocusing the same index
			// leaves it lit.
			var prevFocusView = m_pageIndexIconViews.ElementAtOrDefault(m_currentFocusIndex);
			if (prevFocusView) prevFocusView.color = m_deactiveColor;

			var newFocusView = m_pageIndexIconViews.ElementAtOrDefault(m_requestedFocusIndex.Value);
			if (newFocusView) newFocusView.color = m_activeColor;

			m_currentFocusIndex = m_requestedFocusIndex.Value;
			m_requestedFocusIndex = null;
		}
	}
}
