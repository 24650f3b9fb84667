/*
 * Shows the banner sprite for a mode selected on the mode select screen. Awake starts loading one
 * sprite for each entry of m_bannerPathTable and keeps the handles until OnDestroy releases them.
 * Focus stores the wanted mode in m_requested and starts the change animation. While a request is
 * pending, more Focus calls only replace it, so the latest mode wins. OnChangeBanner, also called
 * by the Displayed setter, copies the request into m_displayed and clears it. It then sets both
 * images to the loaded sprite, or to null for a mode without a table entry. Without an animator,
 * the change applies at once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame
{
	[RequireComponent(typeof(Animator))]
	public class ModeSelectBanner : MonoBehaviour
	{
		[SerializeField]
		private Image m_bannerView = null;

		[SerializeField]
		private Image m_effectBanenrView = null;

		private Animator m_animator;

		/// <summary>Displayed mode banner</summary>
		public GameConstants.Mode Displayed
		{
			get
			{
				return m_displayed;
			}
			set
			{
				// Overwrites any pending request with the given value and applies it immediately.
				m_requested = value;
				this.OnChangeBanner();
			}
		}

		/// <summary>
		/// Switches the banner to the given mode
		/// </summary>
		/// <param name="mode">Mode to display</param>
		public void Focus(GameConstants.Mode mode)
		{
			if (this.m_animator)
			{
				// A null request means no change is pending. Focusing the mode that is already
				// pending falls through and does nothing.
				if (null == m_requested)
				{
					this.m_requested = mode;

					// The change is applied from the animation
					this.m_animator.Play("mode_banner_change", 0, 0.0f);

					return;
				}
				else if (this.m_requested != mode)
				{
					// A change is already running; only update the request
					this.m_requested = mode;

					return;
				}
			}
			else
			{
				// No animator: change immediately
				this.m_requested = mode;

				this.OnChangeBanner();

				return;
			}
		}

		/// <summary>
		/// Plays the decide animation
		/// </summary>
		public void Decide()
		{
			if (this.m_animator)
			{
				// Restarts the decide animation from its first frame; without an animator, nothing
				// happens.
				this.m_animator.Play("mode_banner_decide", 0, 0.0f);

				return;
			}
			else
			{
				return;
			}
		}

		private void Awake()
		{
			m_animator = GetComponent<Animator>();

			foreach (var modeBannerPath in m_bannerPathTable)
			{
				var handle = ContentsAssetLoader.LoadUIAsset<Sprite>("ModeSelect", modeBannerPath.Value);

				// Only the handle is stored; OnChangeBanner reads the sprite from handle.resource
				// when the banner changes.
				m_modeBannerSprites.Add(modeBannerPath.Key, handle);
			}
		}

		void OnDestroy()
		{
			foreach (var modeBanner in m_modeBannerSprites)
			{
				modeBanner.Value.Release();
			}
			m_modeBannerSprites.Clear();
		}

		private void OnChangeBanner()
		{
			if (null == m_requested)
			{
				return;
			}

			m_displayed = m_requested.Value;

			// Clearing the request marks no change as pending, so the next Focus starts a new
			// animation.
			m_requested = null;

			if (m_modeBannerSprites.TryGetValue(m_displayed, out var handle))
			{
				if (this.m_bannerView)
				{
					this.m_bannerView.sprite = handle.resource;
				}
				if (this.m_effectBanenrView)
				{
					this.m_effectBanenrView.sprite = handle.resource;
				}
			}
			else
			{
				// Reached for a mode outside the five table keys; both images are cleared.
				if (this.m_bannerView)
				{
					this.m_bannerView.sprite = null;
				}
				if (this.m_effectBanenrView)
				{
					this.m_effectBanenrView.sprite = null;
				}
			}
		}

		// Loaded banner sprites
		private readonly Dictionary<GameConstants.Mode, ContentsAssetLoadOperator<Sprite>> m_modeBannerSprites = new Dictionary<GameConstants.Mode, ContentsAssetLoadOperator<Sprite>>();

		private readonly IReadOnlyDictionary<GameConstants.Mode, string> m_bannerPathTable = new Dictionary<GameConstants.Mode, string>
		{
			{ GameConstants.Mode.SECURITY, "Textures/Main/ui_banner_zenkoku.png" },
			{ GameConstants.Mode.TUTORIAL, "Textures/Main/ui_banner_tutorial.png" },
			{ GameConstants.Mode.PRESENT_CLOSET, "Textures/Main/ui_banner_shop.png" },
			{ GameConstants.Mode.SERVICE_TOWER, "Textures/Main/ui_banner_tower.png" },
			{ GameConstants.Mode.LEAGUE, "Textures/Main/ui_banner_tennai.png" },
		};

		private GameConstants.Mode m_displayed;

		private GameConstants.Mode? m_requested;
	}

}
