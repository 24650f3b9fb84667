/*
 * Runs a paged information banner with three pages, arrow indicators and page dots. Start builds
 * the dots and loads one sprite per page in sequence before showing the first page. MoveNext and
 * MovePrev change the page index at once but leave the redraw to a short coroutine. While that
 * coroutine's handle is set, further moves and Open are ignored.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame
{
    public class ModeSelInformation : MonoBehaviour
    {
        /// <summary>
        /// Half-transparent white, used for every page dot except the current one.
        /// </summary>
        private readonly Color DISABLE_COLOR = new Color(1f,1f,1f,0.5f);

        // リソース管理カテゴリ
        private const string BANNER_ASSET_CATEGORY = "ModeSelect";

        //アニメータ(大元)
        [SerializeField]
        private Animator m_mainAnimator;

        [SerializeField]
        private GameObject m_nextYajirushi;
        [SerializeField]
        private GameObject m_prevYajirushi;
        [SerializeField]
        private Image m_infoBanner;

        [SerializeField]
        private Transform m_pagePointParent;
        [SerializeField]
        private GameObject m_pagePointOrg;

        private List<Sprite> m_bannerSprites;
        private List<Image> m_pagePoints;

        public bool IsOpen { get; private set; }
        public int CurrentPage { get; private set; }
        public int MaxPage { get; private set; }

        private Coroutine m_changeBannerCoroutine;
        IEnumerator Start()
        {
            m_bannerSprites = new List<Sprite>();
            m_pagePoints = new List<Image>();

            CurrentPage = 0;
            MaxPage = 3;

            //先に作っておく
            m_pagePoints.Add(m_pagePointOrg.GetComponent<Image>());
            // The original dot counts as page 0, so only MaxPage - 1 copies are made, which is two
            // for three pages.
            for (int i = 1; i < MaxPage; i++)
            {
                //画像そのまま使う
                var pagePoint = Instantiate(m_pagePointOrg, m_pagePointParent).GetComponent<Image>();
                m_pagePoints.Add(pagePoint);
            }

            //アセット読み込んで表示
            for (int i = 0; i < MaxPage; i++)
            {
                //ファイルは1スタート, 000形式
                string fileName = string.Format("Textures/Information/ui_information_banner_{0:D3}.png", i + 1);
                // Page index i maps to a 1-based, three-digit file name, so page 0 loads
                // ui_information_banner_001.png.
                var loadOp = ContentsAssetLoader.LoadUIAsset<Sprite>(BANNER_ASSET_CATEGORY, fileName);
                // Each load is awaited before the next starts, so sprites are added in page order
                // and the list index equals the page.
                yield return loadOp;
                m_bannerSprites.Add(loadOp.resource);
            }

            // The first page is drawn only after all sprites have loaded.
            UpdatePage();
            yield return null;
        }
        /// <summary>
        /// Arrows show only where a move is possible. The dot for the current page is opaque and
        /// the others are half transparent.
        /// </summary>
        private void UpdatePage()
        {
            //ボタン見た目
            m_nextYajirushi.SetActive(IsMovableNext());
            m_prevYajirushi.SetActive(IsMovablePrev());

            for (int i = 0; i < m_pagePoints.Count; i++)
            {
                if (i == CurrentPage)
                {
                    m_pagePoints[i].color = Color.white;
                }
                else
                {
                    m_pagePoints[i].color = DISABLE_COLOR;
                }
            }

            //表示変更
            m_infoBanner.sprite = m_bannerSprites[CurrentPage];
        }
        public void Open()
        {
            // Opening is refused while the banner is already open or a page change is in progress.
            if (IsOpen || m_changeBannerCoroutine != null)
            {
                return;
            }
            if(m_mainAnimator != null)
            {
                m_mainAnimator.SetTrigger("in");
            }
            IsOpen = true;
        }
        public void Close()
        {
            if (!IsOpen)
            {
                return;
            }
            UJKAudio.PlaySfx("SFX_SYS_INPUT1");
            if (m_mainAnimator != null)
            {
                m_mainAnimator.SetTrigger("out");
            }
            IsOpen = false;
        }

        public bool IsMovableNext()
        {
            // Example: with MaxPage 3, page 1 can advance to 2 but page 2 cannot, and paging does
            // not wrap.
            return CurrentPage + 1 < MaxPage;
        }

        public bool IsMovablePrev()
        {
            return 0 < CurrentPage;
        }

        public void MoveNext()
        {
            if (!IsMovableNext() || m_changeBannerCoroutine != null)
            {
                return;
            }
            UJKAudio.PlaySfx("SFX_SYS_CURSOR1");
            // The index changes now, and the visuals change after the coroutine's delay.
            CurrentPage++;
            m_changeBannerCoroutine = StartCoroutine(CoChangeBanner());
        }

        public void MovePrev()
        {
            if(!IsMovablePrev() || m_changeBannerCoroutine != null)
            {
                return;
            }
            UJKAudio.PlaySfx("SFX_SYS_CURSOR1");
            CurrentPage--;
            m_changeBannerCoroutine = StartCoroutine(CoChangeBanner());
        }

        private IEnumerator CoChangeBanner()
        {
            //アニメ(フェード)
            if (m_mainAnimator != null)
            {
                m_mainAnimator.SetTrigger("change");
            }

            // 10/60 s is about 0.17 s, or ten frames at 60 fps, which lets the change animation
            // start before the sprite swaps.
            yield return new WaitForSeconds(10 / 60f);
            UpdatePage();
            // Clearing the handle unblocks MoveNext, MovePrev and Open.
            m_changeBannerCoroutine = null;
        }
    }
}
