/*
 * Defines the reward rarity values and the view that presents a whole login bonus sheet. The view
 * lays out reward cells, the title, the end-date label and the left and right character images,
 * and drives show and hide through an Animator. Rebuild takes the sheet and the number of rewards
 * already received. It fills one cell per content entry and hides the rest. Icons and character
 * images come from ItemIconPool and CharacterPool, so these must be set before Rebuild. The
 * visibility properties read the animator's current state on layer 0.
 */
using System.Collections.Generic;
using System.Linq;
using UJKNET;
using UnityEngine;

namespace ChaseGame
{
	/// <summary>
	/// 限定の種類を表現する値型です
	/// </summary>
	public enum LoginBonusRarity
	{
		/// <summary>通常</summary>
		Normal,
		/// <summary>特別</summary>
		Special,
	}

	/// <summary>
	/// ログインボーナスシートを表示するコンポーネントです。
	/// 
	/// これを含む <see cref="GameObject"/> に <see cref="Animator"/> を追加する必要があります。
	/// さらに、アニメーションのステートに <c>login_in</c> , <c>login_loop</c> , <c>login_out</c> , <c>login_idle</c> という名前を付ける必要があります。
	/// </summary>
	[DisallowMultipleComponent]
	public class LoginBonusSheetView : MonoBehaviour
	{
		#region 依存する子コンポーネント参照

		[SerializeField] private Animator m_animator;

		[SerializeField] private TMPro.TMP_Text m_titleLabel;
		[SerializeField] private TMPro.TMP_Text m_periodLabel;
		
		[SerializeField] private List<LoginBonusRewardView> m_rewardViews;

		#endregion

		#region 依存する子コンポーネント参照２

		[Space, SerializeField] private CharacterImage m_leftCharacterView;
		[SerializeField] private CharacterImage m_rightCharacterView;
		[SerializeField] private GameObject m_notice;
		[SerializeField] private GameObject m_leftGearView;
		[SerializeField] private GameObject m_rightGearView;

		#endregion

		private string m_openStatusLabel = "login_in";
		private string m_showStatusLabel = "login_loop";
		private string m_closeStatusLabel = "login_out";
		private string m_idleSatatusLable = "login_idle";
		

		private LoginBonusSheet m_bonusSheet;

		/// <summary>
		/// 報酬表示欄のインスタンス列を返します
		/// </summary>
		public IEnumerable<LoginBonusRewardView> RewardViews =>
			m_rewardViews ?? Enumerable.Empty<LoginBonusRewardView>();

		public LoginBonusSheet LoginBonusSheet => m_bonusSheet;

		/// <summary>
		/// 報酬額表示欄に表示するアイコンを確保するオブジェクトプールを取得します（未設定の場合アイコンは表示されません）
		/// </summary>
		public IAssetPool<Sprite> ItemIconPool { get; set; }

		/// <summary>
		/// キャラクタービューに表示するキャラクターのイメージを確保するオブジェクトプールを取得します（未設定の場合キャラクターは表示されません）
		/// </summary>
		public IAssetPool<CharacterImageDataset> CharacterPool { get; set; }

		/// <summary>
		/// 指定したログインボーナスシートとログイン済みの回数をもとにビューのコンテンツを再構築します。
		/// </summary>
		/// <param name="loginBonusSheet"></param>
		/// <param name="receivedCount"></param>
		public void Rebuild(LoginBonusSheet loginBonusSheet, int receivedCount)
		{
			m_bonusSheet = loginBonusSheet;

			// A null sheet or null content list gives 0, and then every reward cell is hidden.
			int contentCount = m_bonusSheet?.Contents?.Count() ?? 0;
			var hasKakera = false;
			// Only as many cells as there are contents are filled; content entries beyond the
			// number of cells are not shown.
			foreach(var (index, view) in RewardViews.Take(contentCount).Enumerate())
			{
				view.gameObject.SetActive(true);

				// 報酬テキストの充填
				var content = m_bonusSheet?.Contents?.ElementAtOrDefault(index);
				if(content != null)
				{
					view.Icon = ItemIconPool?.Rent(content.Item);
					view.Count = content.Count;

					// Records whether any reward, received or not, is a kakera item.
					hasKakera |= content.Item.IsKakera();
				
					// E.g. with receivedCount 3, cells 0 to 2 are stamped with a normal
					// background, and cell 3 gets the special background only if it is a kakera
					// item.
					if(index < receivedCount)
					{
						view.Rarity = LoginBonusRarity.Normal;
						view.IsMarked = true;
					}
					else if(content.Item.IsKakera())
					{
						view.Rarity = LoginBonusRarity.Special;
					}
					else
					{
						view.Rarity = LoginBonusRarity.Normal;
					}
				}
				else
				{
					view.Icon = null;
					view.Count = 0;
					view.Rarity = LoginBonusRarity.Normal;
				}

			}
			
			// The notice is only ever hidden here, never re-enabled, so its state when kakera is
			// present comes from the scene.
			if(!hasKakera)
				m_notice.SetActive(false);

			
			foreach(var view in RewardViews.Skip(contentCount))
			{
				view.gameObject.SetActive(false);
			}

			if(m_titleLabel)
			{
				m_titleLabel.text = m_bonusSheet?.Title;
			}

			if(m_periodLabel)
			{
				// The sheet's end date is formatted with ToFormatOneMinAgo and this pattern,
				// followed by a fixed suffix.
				m_periodLabel.text = $"{loginBonusSheet.EndDate.ToFormatOneMinAgo("yyyy/MM/dd H:mm")}まで";
			}

			if (m_leftCharacterView)
			{
				// The cast gives null when the sheet or the character is missing, and null is not
				// equal to 0, so the Rent branch still runs in that case; a character value of 0
				// shows the gear image instead.
				if ((int?)loginBonusSheet?.LeftCharacter?.Character != 0)
				{
					var characterDataset = CharacterPool?.Rent(loginBonusSheet?.LeftCharacter?.Identifier);
					if(characterDataset != null)
					{
						m_leftCharacterView.SetDataset(characterDataset);
					}
					else
					{
						// When the pool has no dataset, the gear image stands in for the
						// character.
						m_leftCharacterView.gameObject.SetActive(false);
						m_leftGearView.SetActive(true);
					}
				}
				else
				{
					m_leftCharacterView.gameObject.SetActive(false);
					m_leftGearView.SetActive(true);
				}
			}

			if (m_rightCharacterView)
			{
				// Same handling for the right side as for the left.
				if ((int?)loginBonusSheet?.RigntCharcter?.Character != 0)
				{
					var characterDataset = CharacterPool?.Rent(loginBonusSheet?.RigntCharcter?.Identifier);
					if(characterDataset != null)
					{
						m_rightCharacterView.SetDataset(characterDataset);
					}
					else
					{
						m_rightCharacterView.gameObject.SetActive(false);
						m_rightGearView.SetActive(true);
					}
				}
				else
				{
					m_rightCharacterView.gameObject.SetActive(false);
					m_rightGearView.SetActive(true);
				}
			}
		}

		/// <summary>
		/// ビューが構築されて、ステージに現れているかを判定します。
		/// 
		/// この値は真理値の反転値ではありません。
		/// </summary>
		public bool IsVisible
		{
			// True during the opening effect as well as the shown loop.
			get =>
				m_animator
				&& ( m_animator.GetCurrentAnimatorStateInfo(0).IsName(m_openStatusLabel)
				  || m_animator.GetCurrentAnimatorStateInfo(0).IsName(m_showStatusLabel) );
			set
			{
				if(!m_animator)
					return;

				if(value)
				{
					// Jumps straight to the loop or idle state, with no opening or closing effect
					// and no sound.
					m_animator.Play(m_showStatusLabel);
				}
				else
				{
					m_animator.Play(m_idleSatatusLable);
				}
			}
		}

        /// <summary>
        /// 登場時の演出を開始します。
        /// </summary>
        public void Open()
        {
            if (m_animator)
            {
                // Starts the opening effect on layer 0; with no animator, neither the effect nor
                // the sound plays.
                m_animator.Play(m_openStatusLabel, 0);
                UJKAudio.PlaySfx("SFX_SYS_WINDOW1");
            }
        }

        /// <summary>
        /// 退場時の演出を開始します。
        /// </summary>
        public void Close()
        {
            if (m_animator)
            {
                // Starts the closing effect on layer 0; IsDisappeared becomes true once the
                // animator reaches the idle state.
                m_animator.Play(m_closeStatusLabel, 0);
                UJKAudio.PlaySfx("SFX_SYS_WINDOW2");
            }
                
        }

        /// <summary>
        /// 登場時の演出が完了しているかを判定します。
        /// </summary>
        public bool IsAppeared =>
			m_animator
			&& (m_animator.GetCurrentAnimatorStateInfo(0).IsName(m_showStatusLabel));

		/// <summary>
		/// 退場時の演出が完了しているかを判定します。
		/// </summary>
		public bool IsDisappeared =>
			m_animator
			&& (m_animator.GetCurrentAnimatorStateInfo(0).IsName(m_idleSatatusLable));
	}
}
