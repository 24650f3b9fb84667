/*
 * Abstract base for one customize field view: it subscribes to the shared UI event object, keeps
 * the player, character, role and data sent through it, and drives paging for the subclass.
 * SetEvent stores the event objects and registers. OnEnable and OnDisable re-register and
 * unregister, and UnsetEvent also drops the references. An Initialize event sets the state, resets
 * to page 1, calls the subclass Initialize and then OnPageUpdate. OnPageUpdate asks the subclass
 * to redraw, recomputes the tab's new mark and updates the page arrows. Page turns, character
 * changes and matching data stores also end in OnPageUpdate.
 */
using ChaseGame.UserData;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static ChaseGame.Customize.CustomizeConstants;

namespace ChaseGame.Customize
{
    public abstract class CustomizeUIFieldBase : MonoBehaviour
    {
        private int m_playerID;
        private int m_charaID;
        /// <summary>
        /// ロールタイプ変更された状態 (TYPE_SELF or TYPE_OPPONENT)
        /// </summary>
        private DisplayRole m_role;
        /// <summary>
        /// 現在装着しているカスタマイズセットデータ
        /// </summary>
        private CharaCustomizeData m_CharaData;
        /// <summary>
        /// 所持カスタマイズデータ
        /// </summary>
        private UserCustomizeData m_UserCustomize;
        /// <summary>
        /// プレイヤー個人の所持装備データ
        /// </summary>
        private UserPossessionData m_PossessionData;
        private SettingMode m_ActiveMode;

        protected int PlayerID { get => m_playerID; }
        protected int CharaID { get => m_charaID; }
        protected DisplayRole Role { get => m_role; }
        protected CharaCustomizeData CharaData { get => m_CharaData; }
        protected UserCustomizeData UserCustomize { get => m_UserCustomize; }
        protected UserPossessionData PossessionData { get => m_PossessionData; }

        private const string DEFAULT_MATCHING_BGM = "BGM_SELECT1";

        [SerializeField] Image tabNewMark;
        [SerializeField] Animator m_fieldAnimator;

        /// <summary>
        /// Guards StartEvent and StopEvent so the handlers are attached at most once and detached
        /// only when attached.
        /// </summary>
        private bool isEventRegistered = false;

        private UiUpdateEvent m_uiUpdateEvent;
        private UserDataUpdateEvent m_dataUpdateEvent;

        [SerializeField] protected CustomizeSubUIPageSelector m_pageSelector;

        /// <summary>
        /// Background music name, replaced whenever the EnableBGM event fires.
        /// </summary>
        protected string DefaultBGM { get; set; } = DEFAULT_MATCHING_BGM;

        /// <summary>
        /// NEWマーク表示for タブ
        /// </summary>
        protected bool NewMark { set => tabNewMark.enabled = value; }

        /// <summary>
        /// ビューの初期化済みかどうか（遅延初期化）
        /// </summary>
        protected bool IsActivated { get; private set; } = false;
        /// <summary>
        /// ビューが表示されているかどうか
        /// </summary>
        protected bool IsActive { get; private set; } = false;

        /// <summary>
        /// The setting mode this view answers to; CheckMode compares incoming modes against it.
        /// </summary>
        [SerializeField] SettingMode m_mode = SettingMode.NON;

        private int m_currentPage = 1; // 現在のページ
        private int m_totalItem;
        private int m_pageItem;

        protected abstract void Initialize(CharaCustomizeData customizeData, UserPossessionData possessionData);

        protected abstract void OnDataUpdate();

        /// <summary>
        /// 新アイテム検知
        /// </summary>
        /// <returns></returns>
        protected abstract bool CheckNewTab();

        protected abstract void RegisterModuleEvent(UiUpdateEvent uiEvent, UserDataUpdateEvent dataEvent);

        #region Base
        private void InitializeBase(int playerID, int charaID, DisplayRole role,
                CharaCustomizeData customizeData, UserCustomizeData userCustomize, UserPossessionData possessionData)
        {
            m_playerID = playerID;
            m_charaID = charaID;
            m_role = role;
            m_CharaData = customizeData;
            m_UserCustomize = userCustomize;
            m_PossessionData = possessionData;
            m_currentPage = 1;
            // The subclass Initialize runs before OnPageUpdate so it can set PageItemCount and
            // TotalItemCount, which paging and the arrows read.
            Initialize(m_CharaData, m_PossessionData);
            OnPageUpdate();
        }

        private void ExitBase()
        {
            OnExit();
        }

        protected virtual void OnExit() { }

        private void VisibleBase(bool isVisible)
        {
            OnVisible(isVisible);
        }

        protected virtual void OnVisible(bool isVisible) { }

        private void EnableBGM(string bgm)
        {
            DefaultBGM = bgm;
        }

        /// <summary>
        /// キャラ画像・ポジション情報の画像が変更になったのでデータ更新
        /// </summary>
        /// <param name="charaID"></param>
        /// <param name="role"></param>
        private void ChangeCharacter(int charaID, DisplayRole role, CharaCustomizeData customize)
        {
            // Whichever of character ID and role differ are taken over; every branch leaves both
            // equal to the arguments.
            if (m_charaID != charaID && m_role != role)
            {
                m_charaID = charaID;
                m_role = role;
            }
            else if (m_charaID != charaID)
            {
                m_charaID = charaID;
            }
            else if (m_role != role)
            {
                m_role = role;
            }
            // A character or role change always restarts at page 1 and redraws.
            m_currentPage = 1;
            OnPageUpdate();
        }

        private void UpdateData(CharaCustomizeData charaData, UserPossessionData possessionData, SettingMode mode)
        {
            // Data is stored even when the mode does not match, so a later refresh of this view
            // uses the newest data.
            m_CharaData = charaData;
            m_PossessionData = possessionData;
            m_ActiveMode = mode;

            if (CheckMode(m_ActiveMode))
                OnPageUpdate();
        }

        /// <summary>
        /// オブジェクトの有効化
        /// </summary>
        protected virtual void OnEnable()
        {
            StartEvent();
        }

        /// <summary>
        /// オブジェクトの無効化
        /// </summary>
        protected virtual void OnDisable()
        {
            StopEvent();
        }
        #endregion

        #region Behviour
        /// <summary>
        /// ビューの表示状態切り替え
        /// <para>ビューの初期化は遅延初期化で行う</para>
        /// </summary>
        /// <param name="isActive"></param>
        public virtual void SetActive(bool isActive)
        {
            IsActive = isActive;
            // Latches true on the first show and stays true, which lets subclasses tell whether
            // the view was ever displayed.
            IsActivated |= isActive;
            if (isActive)
            {
                // The opposite trigger is reset first so that a pending one from a quick toggle
                // doesn't fire after this one.
                m_fieldAnimator.ResetTrigger("out");
                m_fieldAnimator.SetTrigger("in");
            }
            else
            {
                m_fieldAnimator.ResetTrigger("in");
                m_fieldAnimator.SetTrigger("out");
            }
            m_pageSelector?.SetActive(isActive);
        }

        /// <summary>
        /// 想定しているモード確認
        /// </summary>
        /// <param name="mode"></param>
        /// <returns>指定したモードか ALLは常にT</returns>
        protected bool CheckMode(SettingMode mode) => (mode == SettingMode.ALL || mode == m_mode);

        public virtual void SetEvent(UiUpdateEvent eUI, UserDataUpdateEvent eData)
        {
            m_uiUpdateEvent = eUI;
            m_dataUpdateEvent = eData;
            StartEvent();
        }

        /// <summary>
        /// イベント登録
        /// </summary>
        public virtual void StartEvent()
        {
            // Skips when already registered, or when SetEvent has not yet supplied the event
            // object, as when OnEnable runs before SetEvent.
            if (isEventRegistered || m_uiUpdateEvent == null)
                return;

            m_uiUpdateEvent.Initialize += InitializeBase;
            m_uiUpdateEvent.TurnSettingPage += OnTurnPage;
            m_uiUpdateEvent.DataStoredLocal += UpdateData;
            m_uiUpdateEvent.ChangeCharacter += ChangeCharacter;
            m_uiUpdateEvent.MatchingCustomizeExit += ExitBase;
            m_uiUpdateEvent.MatchingCustomizeVisible += VisibleBase;
            m_uiUpdateEvent.EnableBGM += EnableBGM;
            if (m_pageSelector != null)
                m_pageSelector.SetEvent(m_uiUpdateEvent);
            // Runs on each registration, so subclasses get this call again after every StopEvent
            // and StartEvent cycle; StopEvent does not undo it.
            RegisterModuleEvent(m_uiUpdateEvent, m_dataUpdateEvent);
            isEventRegistered = true;
        }

        /// <summary>
        /// イベント解除&イベント保存UIイベント解放
        /// <para>他域でイベントを持つ場合はOverrideで処理を行うこと</para>
        /// </summary>
        public virtual void UnsetEvent()
        {
            StopEvent();
            // Unlike StopEvent, this also clears the references, so a later OnEnable registers
            // nothing until SetEvent is called again.
            m_uiUpdateEvent = null;
            m_dataUpdateEvent = null;
        }

        /// <summary>
        /// イベント解除
        /// </summary>
        public virtual void StopEvent()
        {
            // Returns early when nothing is registered, so repeated disables do nothing.
            if (!isEventRegistered || m_uiUpdateEvent == null)
                return;

            m_uiUpdateEvent.Initialize -= InitializeBase;
            m_uiUpdateEvent.TurnSettingPage -= OnTurnPage;
            m_uiUpdateEvent.DataStoredLocal -= UpdateData;
            m_uiUpdateEvent.ChangeCharacter -= ChangeCharacter;
            m_uiUpdateEvent.MatchingCustomizeExit -= ExitBase;
            m_uiUpdateEvent.MatchingCustomizeVisible -= VisibleBase;
            m_uiUpdateEvent.EnableBGM -= EnableBGM;
            isEventRegistered = false;
        }
        #endregion

        #region Page
        /// <summary>
        /// Subclasses set these in Initialize, and they are passed unchanged to the page selector's
        /// arrows.
        /// </summary>
        protected int TotalItemCount { set => m_totalItem = value; }
        protected int PageItemCount { get => m_pageItem; set => m_pageItem = value; }
        protected int Page { set => m_currentPage = value; }

        public IEnumerable<TSource> InPage<TSource>(IEnumerable<TSource> source)
        {
            // Keeps the items whose index falls in the current page: with PageItemCount 6 and page
            // 2, that is indices 6 to 11.
            return source.Where((x, i) => (m_currentPage - 1) * PageItemCount <= i && i < m_currentPage * PageItemCount);
        }

        private void OnTurnPage(PageTurning direction, SettingMode mode)
        {
            if (CheckMode(mode))
            {
                switch (direction)
                {
                    case PageTurning.Preview:
                        // Preview never goes below page 1.
                        if (m_currentPage >= 2)
                            m_currentPage--;
                        break;
                    case PageTurning.Next:
                        m_currentPage++;
                        break;
                }
                OnPageUpdate();
            }
        }

        protected virtual void OnPageUpdate()
        {
            // OnDataUpdate runs before CheckNewTab, so a subclass that records the items it
            // displayed, as the skill view does, has them counted when the new mark is computed.
            OnDataUpdate();
            NewMark = CheckNewTab();
            if (m_pageSelector != null)
                m_pageSelector.SetPageArrow(m_totalItem, m_currentPage, m_pageItem);
        }
        #endregion
    }
}
