/*
 * Shows the current and total page numbers of a paged item list and shows or hides the previous
 * and next arrows to match; SetEvent and SetActive only pass through to both arrows.
 */
using UnityEngine;
using TMPro;

namespace ChaseGame.Customize
{
	public class CustomizeSubUIPageSelector : MonoBehaviour
	{
		[SerializeField]
		private TextMeshProUGUI m_totalPageText;    //!< 全体のページ取得を表示するテキスト
		[SerializeField]
		private TextMeshProUGUI m_currentPageText;  //!< 現在のページを表示するテキスト

		[SerializeField]
		private CustomizeSubUIPageTransition m_nextPageArrow;   //!< ページ送り矢印(次)
		[SerializeField]
		private CustomizeSubUIPageTransition m_previewPageArrow;    //!< ページ戻り矢印(前)

		#region override

		void Awake()
		{
		}

		#endregion

		public void SetEvent(UiUpdateEvent eUI)
		{
			this.m_previewPageArrow.SetEvent(eUI);
			this.m_nextPageArrow.SetEvent(eUI);
		}

		/// <summary>
		/// 無効化
		/// </summary>
		/// <param name="isActive"></param>
		public void SetActive(bool isActive)
		{
			m_nextPageArrow.SetActive(isActive);
			m_previewPageArrow.SetActive(isActive);
		}

		/// <summary>
		/// ページ移送矢印と値周りの設定
		/// </summary>
		/// <param name="itemTotalNum"></param>
		/// <param name="currentPage"></param>
		/// <param name="displayMaxNum"></param>
		public void SetPageArrow(int itemTotalNum,
								 int currentPage,
								 int displayMaxNum)
		{
			//! ページはアイテム数を表示最大数で割って、余りがあれば+1する
			currentPage = currentPage <= 0 ? 1 : currentPage;
			// currentPage below 1 counts as page 1. Total pages use ceiling division with a floor
			// of one: 25 items at 10 per page gives 2.5, rounded up to 3, and zero items gives 0,
			// raised to 1.
			int totalPage = Mathf.CeilToInt((float)itemTotalNum / displayMaxNum);
			totalPage = totalPage <= 0 ? 1 : totalPage;

			//! ページは文字変換して、数値のテキストに表示する
			m_currentPageText.text = CGPUtility.ReplaceToWideNumber(currentPage, "D");
			m_totalPageText.text = CGPUtility.ReplaceToWideNumber(totalPage, "D");

			// 1ページなら前のページへ戻る矢印を無効化
			if (currentPage <= 1)
			{
				// With 3 pages, page 1 hides previous and shows next, page 3 shows previous and
				// hides next; a single page hides both.
				m_previewPageArrow.SetDisplay(false);
			}
			else
			{
				m_previewPageArrow.SetDisplay(true);
			}
			// 最後のページなら次のページへ行く矢印を無効化
			if (currentPage >= totalPage)
			{
				m_nextPageArrow.SetDisplay(false);
			}
			else
			{
				m_nextPageArrow.SetDisplay(true);
			}
		}
	}
}
