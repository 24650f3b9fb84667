/*
 * Drives the top-level mode menu, which holds five modes in a fixed-order list, each with a
 * button, a highlight object and an enabled flag. Button clicks, Next and Forward all go through
 * Focus. Focus swaps the highlight, refreshes the ranking area and banner, and moves the selected
 * index, whose setter keeps SelectMenu in step. Rebuild sets the starting selection and falls back
 * to Battle, and Decide locks the choice once. Highlights appear only after Start has filled the
 * mode-to-object map, and OnEnable and OnDisable add and remove the same listeners in pairs.
 */
using System.Collections.Generic;
using System.Linq;
using ChaseGame;
using ChaseGame.UserData;
using UnityEngine;
using UnityEngine.UI;
using Camera = UnityEngine.Camera;

namespace ChaseGame
{
    /// <summary>
    /// ゲームモード選択（前半：トップ画面→バトル画面まで）
    /// </summary>
    public class ModeSel : MonoBehaviour
    {
        /// <summary>
        /// One menu entry: the mode it selects and whether Next, Forward and Rebuild may land on
        /// it.
        /// </summary>
        private class Element
        {
            public GameConstants.Mode Mode { get; set; }
            public bool IsEnable { get; set; }
        }

        // リソース管理カテゴリ
        private const string BANNER_ASSET_CATEGORY = "ModeSelect";

        //ボタンアニメオブジェクト
        [SerializeField]
        private GameObject m_tutorialButtonAnim;
        [SerializeField]
        private GameObject m_shopButtonAnim;
        [SerializeField]
        private GameObject m_battleButtonAnim;
        [SerializeField]
        private GameObject m_practiceButtonAnim;
        [SerializeField]
        private GameObject m_sakasamaButtonAnim;

        [SerializeField]
        private ModeSelectBanner m_modeBanner = null;

        //ボタンたち
        [Space]
        [SerializeField]
        private Button m_tutorialButton;
        [SerializeField]
        private Button m_shopButton;
        [SerializeField]
        private Button m_battleButton;
        [SerializeField]
        private Button m_practiceButton;
        [SerializeField]
        private Button m_sakasamaButton;

        [Space]
        [SerializeField]
        private Toggle m_rankingToggle;

        [SerializeField]
        private RankingView m_selfRankView;
        [SerializeField]
        private CanvasGroup m_rankingArea;

        //よっちゃんクリック時発声処理（今回だけ緊急実装）
        [Space]
        [SerializeField]
        private Button m_yochanAreaTrigger;
        /// <summary>
        /// Handle of the last touch voice; null until the first tap.
        /// </summary>
        private int? m_yochanVoice;

        [SerializeField]
        private Image m_touchGuard;

        /// <summary>
        /// Backs IsVisibleRank and starts true, so the ranking area is shown on Focus by default.
        /// </summary>
        private bool m_enableShowRanking = true;

        public GameConstants.Mode SelectMenu { get; private set; }
        public bool IsDecided { get; private set; }

        /// <summary>
        /// Assigning the index also looks up the element at that position and copies its Mode into
        /// SelectMenu; an index outside the list leaves SelectMenu unchanged. Only this setter
        /// writes SelectMenu, and the initializer of _currentSelectedIndex bypasses it, so
        /// SelectMenu holds the enum's default until the first assignment.
        /// </summary>
        private int? m_currentSelectedIndex { get => _currentSelectedIndex; set { _currentSelectedIndex = value; var e = m_optionItems.ElementAtOrDefault(m_currentSelectedIndex.Value); if (e != null) { SelectMenu = e.Mode; return; } } }
        private int? _currentSelectedIndex = 0;

        /// <summary>
        /// Filled in Start with one highlight object per mode and looked up by SelectMenu to show
        /// or hide highlights.
        /// </summary>
        private readonly Dictionary<GameConstants.Mode, GameObject> m_selectAnimObjects = new Dictionary<GameConstants.Mode, GameObject>();

        /// <summary>
        /// List order is the cursor order for Next and Forward: Tutorial, Shop, Battle, Practice,
        /// Sakasama, at indices 0 to 4. All entries start enabled, and SetElementStatus changes
        /// them.
        /// </summary>
        private readonly List<Element> m_optionItems = new List<Element>()
        {
            new Element
            {
                Mode = GameConstants.Mode.Tutorial,
                IsEnable = true
            },
            new Element
            {
                Mode = GameConstants.Mode.Shop,
                IsEnable = true
            },
            new Element
            {
                Mode = GameConstants.Mode.Battle,
                IsEnable = true
            },
            new Element
            {
                Mode = GameConstants.Mode.Practice,
                IsEnable =  true,
            },
            new Element
            {
                Mode = GameConstants.Mode.Sakasama,
                IsEnable =  true,
            },
        };

        /// <summary>
        /// 選択メニューを利用可能かセットする
        /// </summary>
        /// <param name="option"></param>
        /// <param name="selectable"></param>
        public void SetElementStatus(GameConstants.Mode option, bool selectable)
        {
            // A mode with no entry in the list is ignored entirely.
            var element = m_optionItems.FirstOrDefault(e => e.Mode == option);

            if (element != null)
            {
                element.IsEnable = selectable;

                // For Battle only the flag changes; this method does not touch the battle button's
                // interactable state.
                switch (element.Mode)
                {
                    case GameConstants.Mode.Practice:
                        m_practiceButton.interactable = selectable;
                        break;

                    case GameConstants.Mode.Battle:
                        break;

                    case GameConstants.Mode.Shop:
                        m_shopButton.interactable = selectable;
                        break;

                    case GameConstants.Mode.Tutorial:
                        m_tutorialButton.interactable = selectable;
                        break;

                    case GameConstants.Mode.Sakasama:
                        m_sakasamaButton.interactable = selectable;
                        break;
                }
            }
        }


        /// <summary>
        /// 選択メニューが利用可能かを取得する
        /// </summary>
        /// <param name="option"></param>
        /// <returns></returns>
        public bool GetElementStatus(GameConstants.Mode option)
        {
            var element = m_optionItems.FirstOrDefault(e => e.Mode == option);
            // A mode with no entry reports false.
            return element != null && element.IsEnable;
        }

        /// <summary>
        /// メニューを構築する
        /// </summary>
        /// <param name="mode"></param>
        public void Rebuild(GameConstants.Mode mode)
        {
            // Example: Rebuild(Practice) with Practice disabled gives Battle, index 2. The ??
            // false makes a missing entry count as disabled.
            var requestMode = mode;
            // 渡されたモードが利用不可であれば初期メニューを設定する
            if (!(m_optionItems.FirstOrDefault(e => e.Mode == requestMode)?.IsEnable ?? false))
            {
                // A mode with no element of its own (Local) or a disabled one falls back to Battle,
                // without checking whether Battle itself is enabled.
                requestMode = GameConstants.Mode.Battle;
            }

            // 選択インデックスを確定
            m_currentSelectedIndex = m_optionItems.FindFirstIndex(e => e.Mode == requestMode);

            if (m_modeBanner)
            {
                m_modeBanner.Displayed = requestMode;
            }

            // アニメーション対応するメニューだけ
            foreach (var selected in m_selectAnimObjects)
            {
                // Only the highlight for SelectMenu, just set through the index, is switched on,
                // and every other highlight is switched off. Before Start fills the map, this loop
                // does nothing.
                selected.Value.SetActive(selected.Key == SelectMenu);
            }
        }


        /// <summary>
        /// 指定のモードに合わせたUIに遷移
        /// </summary>
        public void Focus(GameConstants.Mode mode)
        {
            //アニメ更新
            var current = this.SelectMenu;
            // current has to be read before the index is assigned below, because that assignment
            // rewrites SelectMenu. If it were read afterwards, current would equal nextMode and
            // the banner would never change.
            var nextMode = mode;
            // A mode with no highlight object is skipped.
            if (m_selectAnimObjects.TryGetValue(current, out var currentValue))
            {
                currentValue.SetActive(false);
            }
            if (m_selectAnimObjects.TryGetValue(nextMode, out var nextValue))
            {
                nextValue.SetActive(true);
            }

            // Ranking area visibility follows IsVisibleRank on each call, and this is where
            // setting IsVisibleRank back to true takes effect.
            if (m_rankingArea)
            {
                if (m_enableShowRanking)
                {
                    VisibleSupport.Activate(m_rankingArea);
                }
                else
                {
                    VisibleSupport.Deactivate(m_rankingArea);
                }
            }

            // Focus itself does not check IsEnable; only Next, Forward and Rebuild skip disabled
            // entries.
            m_currentSelectedIndex = m_optionItems.FindFirstIndex(e => e.Mode == nextMode);

            // 選択モードが変更された場合はバナー変更
            if (nextMode != current && m_modeBanner)
            {
                m_modeBanner.Focus(nextMode);
            }

            // The cursor sound plays on every call, even when the mode stays the same.
            UJKAudio.PlaySfx("SFX_SYS_CURSOR1");
        }

        /// <summary>
        /// 次の選択肢に遷移
        /// </summary>
        public void Next()
        {
            // Moves to the first enabled entry after the current index and does not wrap. Example:
            // from index 2 (Battle) with Practice disabled, it skips to Sakasama at 4. At index 4
            // nothing is found, the default tuple has a null Item2, and the cursor stays.
            if (m_currentSelectedIndex != null)
            {
                var currentIndex = m_currentSelectedIndex.Value;
                var next = m_optionItems.Enumerate()
                                        .Skip(currentIndex + 1)
                                        .FirstOrDefault(e => e.Item2.IsEnable);

                if (next.Item2 != null)
                {
                    Focus(next.Item2.Mode);
                }
            }
            else
            {
                //v1.3.0未満環境
                var next = m_optionItems.Enumerate()
                                        .FirstOrDefault(e => e.Item2.IsEnable);

                // With no current index, the search starts at the top and lands on the first
                // enabled entry.
                if (next.Item2 != null)
                {
                    Focus(next.Item2.Mode);
                }
            }
        }

        /// <summary>
        /// 前の選択肢に遷移
        /// </summary>
        public void Forward()
        {
            // Despite its name, this moves backward. Take(currentIndex) keeps only the entries
            // before the current one, and LastOrDefault picks the nearest enabled one. Example:
            // from index 2 with Shop disabled, it lands on Tutorial at 0. At index 0, Take yields
            // nothing and the cursor stays.
            if (m_currentSelectedIndex != null)
            {
                var currentIndex = m_currentSelectedIndex.Value;
                var prev = m_optionItems.Enumerate()
                                       .Take(currentIndex)
                                       .LastOrDefault(e => e.Item2.IsEnable);

                if (prev.Item2 != null)
                {
                    Focus(prev.Item2.Mode);
                }
            }
            else
            {
                //v1.3.0未満環境
                var prev = m_optionItems.Enumerate()
                                       .LastOrDefault(e => e.Item2.IsEnable);

                // With no current index, this lands on the last enabled entry.
                if (prev.Item2 != null)
                {
                    Focus(prev.Item2.Mode);
                }
            }
        }

        /// <summary>
        /// 選択肢決定
        /// </summary>
        public void Decide()
        {
            // Decide runs once: IsDecided has a private setter that nothing in this class clears,
            // so later calls return here.
            if (IsDecided)
            {
                return;
            }

            // 選択モードも含め、非表示にする
            foreach (var selected in m_selectAnimObjects)
            {
                // All highlights go off, the chosen one included.
                selected.Value.SetActive(false);
            }

            if (m_modeBanner)
            {
                m_modeBanner.Decide();
            }

            IsDecided = true;

            UJKAudio.PlaySfx("SFX_SYS_INPUT1");
        }

        public void SetActiveTouchGuard(bool isActive)
        {
            // Only the Image's enabled flag is toggled, and OnEnable switches it on every time.
            m_touchGuard.enabled = isActive;
        }

        /// <summary>
        /// 自身のランキング順位
        /// </summary>
        public int SelfRank
        {
            get
            {
                if (!m_selfRankView)
                {
                    // Returns -1 when no rank view is assigned; in that case the setter drops the
                    // value.
                    return -1;
                }
                return m_selfRankView.Rank;
            }

            set
            {
                if (m_selfRankView)
                {
                    m_selfRankView.Rank = value;
                }
            }
        }

        public bool IsVisibleRank
        {
            get => m_enableShowRanking;
            // Turning visibility off hides the ranking area at once. Turning it on only sets the
            // flag, and the area reappears on the next Focus.
            set
            {
                m_enableShowRanking = value;
                if (!m_enableShowRanking)
                {
                    VisibleSupport.Deactivate(m_rankingArea);
                }
            }
        }

        /// <summary>
        /// Dictionary.Add throws on a repeated key, and Start runs once per component, so each mode
        /// is added once. All highlights start hidden until Rebuild or Focus turns one on.
        /// </summary>
        private void Start()
        {
            //ボタンアニメ
            m_selectAnimObjects.Add(GameConstants.Mode.Tutorial, m_tutorialButtonAnim);
            m_selectAnimObjects.Add(GameConstants.Mode.Shop, m_shopButtonAnim);
            m_selectAnimObjects.Add(GameConstants.Mode.Battle, m_battleButtonAnim);
            m_selectAnimObjects.Add(GameConstants.Mode.Practice, m_practiceButtonAnim);
            m_selectAnimObjects.Add(GameConstants.Mode.Sakasama, m_sakasamaButtonAnim);

            foreach (var selected in m_selectAnimObjects)
            {
                selected.Value.SetActive(false);
            }
        }

        /// <summary>
        /// Handlers are added here and removed in OnDisable, so each enable cycle registers one
        /// copy of each.
        /// </summary>
        private void OnEnable()
        {
            if (m_battleButton)
            {
                m_battleButton.onClick.AddListener(OnClickBattleSelectOpen);
            }

            if (m_tutorialButton)
            {
                m_tutorialButton.onClick.AddListener(OnClickTutorialPlay);
            }

            if (m_shopButton)
            {
                m_shopButton.onClick.AddListener(OnClickShop);
            }

            if (m_sakasamaButton)
            {
                m_sakasamaButton.onClick.AddListener(OnClickSakasamaPlay);
            }

            if (m_practiceButton)
            {
                m_practiceButton.onClick.AddListener(OnClickPracticePlay);
            }

            if (m_rankingToggle)
            {
                m_rankingToggle.onValueChanged.AddListener(OnClickSwitchRanking);
            }

            if (m_yochanAreaTrigger)
            {
                m_yochanAreaTrigger.onClick.AddListener(OnClickYochan);
            }

            SetActiveTouchGuard(true);
        }

        private void OnDisable()
        {
            if (m_battleButton)
            {
                m_battleButton.onClick.RemoveListener(OnClickBattleSelectOpen);
            }

            if (m_tutorialButton)
            {
                m_tutorialButton.onClick.RemoveListener(OnClickTutorialPlay);
            }

            if (m_shopButton)
            {
                m_shopButton.onClick.RemoveListener(OnClickShop);
            }

            if (m_sakasamaButton)
            {
                m_sakasamaButton.onClick.RemoveListener(OnClickSakasamaPlay);
            }

            if (m_practiceButton)
            {
                m_practiceButton.onClick.RemoveListener(OnClickPracticePlay);
            }

            if (m_rankingToggle)
            {
                m_rankingToggle.onValueChanged.RemoveListener(OnClickSwitchRanking);
            }

            if (m_yochanAreaTrigger)
            {
                m_yochanAreaTrigger.onClick.RemoveListener(OnClickYochan);
            }
        }

        //たまりがちな未使用ワーニング対策
#pragma warning disable IDE0051
        private void OnClickLocalPlay()
        {
            // Sets a static flag on ModeSelectScene, so the value is shared rather than held per
            // instance.
            ModeSelectScene.isLocalMatch = true;
        }

        private void OnClickZenkokuPlay()
        {
            ModeSelectScene.isLocalMatch = false;
        }
#pragma warning restore IDE0051

        private void OnClickBattleSelectOpen()
        {
            // Clicking the mode that is already selected returns early, so Focus does not replay
            // the cursor sound or toggle the highlight. Each mode handler below uses the same
            // guard.
            if (this.SelectMenu == GameConstants.Mode.Battle)
            {
                return;
            }
            Focus(GameConstants.Mode.Battle);
        }

        private void OnClickTutorialPlay()
        {
            if (this.SelectMenu == GameConstants.Mode.Tutorial)
            {
                return;
            }
            Focus(GameConstants.Mode.Tutorial);
        }

        private void OnClickShop()
        {
            if (this.SelectMenu == GameConstants.Mode.Shop)
            {
                return;
            }
            Focus(GameConstants.Mode.Shop);
        }

        private void OnClickSakasamaPlay()
        {
            if (this.SelectMenu == GameConstants.Mode.Sakasama)
            {
                return;
            }
            Focus(GameConstants.Mode.Sakasama);
        }

        private void OnClickPracticePlay()
        {
            if (this.SelectMenu == GameConstants.Mode.Practice)
            {
                return;
            }
            Focus(GameConstants.Mode.Practice);
        }

        /// <summary>
        /// ランキングの表示切り替えトグルボタン
        /// </summary>
        /// <param name="state"></param>
        private void OnClickSwitchRanking(bool state)
        {
            // Toggle on opens the self rank view and toggle off closes it; nothing happens if no
            // view is assigned.
            if (m_selfRankView)
            {
                if (state)
                {
                    m_selfRankView.Open();
                }
                else
                {
                    m_selfRankView.Close();
                }
            }
        }

        private void OnClickYochan()
        {
            // Stops the previous voice by its stored handle before starting a new one, so repeated
            // taps restart the line instead of stacking it. The handle returned by PlaySfx is kept
            // for the next tap.
            if (m_yochanVoice != null)
            {
                UJKAudio.Stop(m_yochanVoice.Value);
            }
            m_yochanVoice = UJKAudio.PlaySfx("VOX_SYS_W_TOUCH1");
        }
    }
}
