/*
 * Drives the visibility and input of the matching-customize screen and ties its child panels
 * together through one shared UiUpdateEvent taken from the CustomizeEventHub object. Start
 * subscribes to that event, hands it to each child panel, then runs a coroutine that waits until
 * both the character image and the 3D model report loaded before raising InitComplete. Role-toggle
 * requests are ignored until then. While the screen is visible, Update turns input into ChangeRole
 * or MatchingCustomizeExit events. The handlers keep the current character id, role and customize
 * data so that a role toggle can announce them again.
 */
using UnityEngine;
using ChaseGame.UserData;

namespace ChaseGame.Customize
{
    public class CustomizeMainUIManager : MonoBehaviour
    {
        private UiUpdateEvent m_event;

        [SerializeField]
        private CustomizeUIDressList uiDressList;
        [SerializeField]
        private CustomizeUICharacterImage customizeUICharacterImage;
        [SerializeField]
        private CustomizeUICharacterModel uICharacterModel;
        [SerializeField]
        private CustomizeSubUIHeader subUIHeader;
        [SerializeField]
        private CustomizeSubUIPanelSelecter subUIField;
        [SerializeField]
        private CustomizeSubUISoundEffect subUISoundEffect;
        [SerializeField]
        private Canvas m_mainCanvas;
        [SerializeField]
        private GameObject m_ModelLight;
        /// <summary>
        /// Kept in a field so OnDisable can unsubscribe the same delegate instance; a fresh lambda
        /// would not match and would stay subscribed.
        /// </summary>
        private global::System.Action<bool> visibleAction;
        /// <summary>
        /// Gates all input in Update; only visibleAction sets it.
        /// </summary>
        private bool m_isVisible;

        private int m_charaID;
        private CustomizeConstants.DisplayRole m_role;
        private CharaCustomizeData m_custom;

        /// <summary>
        /// False until InitComplete fires, and OnChangeRole does nothing before that.
        /// </summary>
        private bool m_isInitComp;

        private MissionWindow m_missionWindow;

        private void Start()
        {
            // イベントは全コンポーネント共通のイベントを使用する
            CustomizeEventHub eventHub = GameObject.Find("CustomizeEventHub")?.GetComponent<CustomizeEventHub>();
            // Without the hub nothing is subscribed and no child panel receives its event, so the
            // screen never reacts.
            if (eventHub == null)
            {
                Debug.LogError("CustomizeEventHub not found");
                return;
            }


            m_missionWindow = FindObjectOfType<MissionWindow>();
            if (m_missionWindow != null)
            {
                m_missionWindow.EnableMissionButton(true);
            }

            m_event = eventHub.UiUpdateEvent;

            // Light and canvas are switched together, and a mission window that is open is closed
            // on both showing and hiding.
            visibleAction = (isVisible) =>
            {
                m_ModelLight.SetActive(isVisible);
                m_mainCanvas.enabled = isVisible;
                m_isVisible = isVisible;
                
                //表示切り替え時にミッション画面が開いていたら閉じる
                if(m_missionWindow != null && m_missionWindow.IsOpen())
                {
                    m_missionWindow.CloseWindow();
                }
            };
            m_event.MatchingCustomizeVisible += visibleAction;
            m_event.ChangeRole += OnChangeRole;
            m_event.Initialize += OnInitialize;
            m_event.InitComplete += OnInitComplete;
            m_event.ChangeCharacter += OnChangeCharacter;

            // The screen starts hidden, with canvas and light off until
            // MatchingCustomizeVisible(true) arrives, but only when both a main camera and a
            // canvas exist.
            if(CustomizeSceneData.MainCamera != null && m_mainCanvas != null)
            {
                m_mainCanvas.worldCamera = CustomizeSceneData.MainCamera;
                m_mainCanvas.enabled = false;
                m_ModelLight.SetActive(false);
            }


            // Only uiDressList may be left unassigned; the other five panels are called directly
            // and must be set in the inspector.
            uiDressList?.SetEvent(eventHub.UiUpdateEvent);
            customizeUICharacterImage.SetEvent(eventHub.UiUpdateEvent);
            uICharacterModel.SetEvent(eventHub.UiUpdateEvent);
            subUIHeader.SetEvent(eventHub.UiUpdateEvent);
            subUIField.SetEvent(eventHub.UiUpdateEvent, eventHub.UserDataUpdateEventHub);
            subUISoundEffect.SetEvent(eventHub.UiUpdateEvent);

            StartCoroutine(CheckCompleteInit());
        }

        private void Update()
        {
            //おにとひとの役割変更処理
            if (m_isVisible && UJKIO.IsTrigger(BooleanInputType.START))
            {
                m_event.ChangeRole?.Invoke();
            }

            //カスタマイズ画面を閉じる
            if (m_isVisible)
            {
                // && binds tighter than ||, so Escape exits whenever the screen is visible, while
                // UP exits only when CheckMissionWindowIsClose is true.
                if (Input.GetKeyDown(KeyCode.Escape) || UJKIO.IsTrigger(BooleanInputType.UP) && CheckMissionWindowIsClose())
                {
                    m_event.MatchingCustomizeExit?.Invoke();
                }
            }
        }

        private void OnDisable()
        {
            m_event.MatchingCustomizeVisible -= visibleAction;
            m_event.ChangeRole -= OnChangeRole;
            m_event.Initialize -= OnInitialize;
            m_event.InitComplete -= OnInitComplete;
            m_event.ChangeCharacter -= OnChangeCharacter;
        }

        private bool CheckMissionWindowIsClose()
        {
            // Returns false when no MissionWindow was found, so in that case UP never closes the
            // screen.
            if (m_missionWindow != null && m_missionWindow.IsClose())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Polls once per frame and does not finish until both LoadComplete flags are true.
        /// </summary>
        public global::System.Collections.IEnumerator CheckCompleteInit()
        {
            while (true)
            {
                //UIだけでなくモデルもロードが完了しているかを確認。
                if (uICharacterModel.LoadComplete && customizeUICharacterImage.LoadComplete)
                {
                    break;
                }

                yield return null;
            }

            m_event.InitComplete?.Invoke();
        }

        private void OnChangeRole()
        {
            if (m_isInitComp)
            {
                //おにとひとを切り替え
                m_role = DisplayRoleUtil.ReverseRole(m_role);

                //切り替えたことをUIや模型に通知
                CallbackUtil.InvokeSafety(
                    m_event.ChangeCharacter,
                    m_charaID,
                    m_role,
                    m_custom);
            }
        }

        private void OnInitialize(
            int playerID,
            int characterID,
            CustomizeConstants.DisplayRole role,
            CharaCustomizeData charaData,
            UserCustomizeData userCustomize,
            UserPossessionData possessionData
        )
        {
            // Captures what OnChangeRole later needs; the other parameters are not used here.
            m_charaID = characterID;
            m_role = role;
            m_custom = charaData;
        }

        private void OnInitComplete()
        {
            m_isInitComp = true;
        }

        private void OnChangeCharacter(int characterID, CustomizeConstants.DisplayRole role, CharaCustomizeData customize)
        {
            // characterID is not stored, so m_charaID keeps the value from OnInitialize.
            m_role = role;
            m_custom = customize;
        }
    }
}
