/*
 * Drives a character-picker screen: it builds a wrapping list of selectable characters plus one
 * trailing placeholder entry, lets the player scroll it by buttons, stick, icon taps or drag with
 * inertia, and shows the chosen character's texts, profile, image, achievements and 3D model in
 * one of two display roles. CoIn loads master data, restores the saved selection, loads the image
 * dataset and model, and subscribes animation-event callbacks before the base entry runs. CoMain
 * then loops once per frame, turning request fields raised by the On* handlers and UpdateIO into
 * at most one action per frame. m_selectCharacter is the scrolled-to index, kept wrapped by
 * Repeat, while NextInfo is the entry whose details are on screen. A new selection is committed
 * only after the list rests for m_loadWaitTime, and input stays locked until the change animation
 * calls back through UnlockChangeInfo.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using USnd;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using UJKNET;
using UJKNET.UjkXrpcModuleTypes;
using ChaseGame;
using ChaseGame.System;
using ChaseGame.ApplicationCommon.Game;

using TMPro;
using ChaseGame.UserData;
/// <summary>
/// キャラクター選択用スクリプト
/// </summary>
namespace ChaseGame.Customize
{
    /// <summary>
    /// Scene part whose input handlers only raise request fields; CoMain reads and clears them, so
    /// all scrolling, loading and scene exits happen inside that coroutine.
    /// </summary>
    public class CharacterSelect : CustomizeSceneParts
    {        
        /// <summary>
        /// Stick deflection on the x axis must reach 0.8 in either direction to count as a left or
        /// right step; smaller tilts are ignored by UpdateIO.
        /// </summary>
        private const float c_inputThreshold = 0.8f;

        /// <summary>　リストの移動方向　</summary>
        private enum Direction
        {
            LEFT,
            RIGHT,
            /// <summary>
            /// NON means no pending stick step; CheckAction refuses new input while direction holds
            /// LEFT or RIGHT, until CoMain turns it into a one-step move request.
            /// </summary>
            NON,
        }

        /// <summary>すぐに遷移するモード</summary>
        public enum SelectCustomizeMode
        {
            DressUp,
            /// <summary>
            /// Customize is an alias of DressUp, so both have value 0 and compare equal; Non is set
            /// apart at -1.
            /// </summary>
            Customize = DressUp,
            SkillSettings,
            ChatCustomize,
            LevelUpBonus,
            Decide,
            Non = -1,
        }

        /// <summary>
        /// Horizontal distance between the centre icon and the next icon, measured in CoIn once the
        /// layout exists; DragScroll, CoAutoScroll and the drag branch of CoMain divide by it and
        /// take remainders of it to turn pixel offsets into whole icon steps.
        /// </summary>
        private float iconDist;
        
        [SerializeField] private GameObject m_iconListObject;

        /// <summary>
        /// アイコンリスト
        /// </summary>
        [SerializeField] private CharacterSelectScrollSelector iconList = null;

        /// <summary>
        /// 周年バナー
        /// </summary>
        [SerializeField] private CharacterSelectAnniversaryComment anniversaryComment;

        /// <summary>
        /// 左　小
        /// </summary>
        [SerializeField] private RectTransform m_CenterPreviewIcon = null;

        /// <summary>
        /// 中央　大
        /// </summary>
        [SerializeField] private RectTransform m_CenterIcon = null;

        /// <summary>
        /// 右　小
        /// </summary>
        [SerializeField] private RectTransform m_CenterNextIcon = null;

        /// <summary>
        /// キャラクター名　テキスト
        /// </summary>
        [SerializeField] private TextMeshProUGUI m_characterName = null;

        /// <summary>
        /// ふりがな　テキスト
        /// </summary>
        [SerializeField] private TextMeshProUGUI m_characterFurigana = null;

        /// <summary>
        /// 声優名　テキスト
        /// </summary>
        [SerializeField] private TextMeshProUGUI m_characterVoice = null;

        /// <summary>
        /// キャラクターの画像
        /// </summary>
        [SerializeField] private CharacterImage m_characterImageManager = null;

        /// <summary>
        /// 小アイコン
        /// </summary>
        [SerializeField] private CharacterSelectMiniIcon miniIcon = null;

        /// <summary>
        /// プロフィール
        /// </summary>
        [SerializeField] private CharaSelectProfile m_profile = null;

        /// <summary>
        /// アニメーションする奴ら
        /// </summary>
        [SerializeField] private Animator[] m_changeAnimator = null;

        /// <summary>
        /// アニメーションする奴ら
        /// CharacterImageと同期させたくないアニメーション
        /// </summary>
        [SerializeField] private Animator[] m_changeAnimatorOnlyStateChange = null;

        /// <summary>
        /// キャラクターの情報アニメーションイベント
        /// </summary>
        [SerializeField] private AnimationEventManager m_charaInfoAnimeEvent = null;

        /// <summary>
        /// キャラクターの画像アニメーションイベント
        /// </summary>
        [SerializeField] private AnimationEventManager m_charaImageAnimeEvent = null;

        /// <summary>
        /// Seconds CoMain waits, counted only on frames with no other pending request, once the
        /// scrolled-to character differs from the committed one, before it loads the new image
        /// dataset, saves the selection and plays the change animation.
        /// </summary>
        [SerializeField, Range(0f, 1f)] private float m_loadWaitTime = 0.5f;

        /// <summary>
        /// コピーライト表示
        /// </summary>
        [SerializeField] private CharacterSelectCopyright copyright = null;

        /// <summary>
        /// ロールチェンジ時の入力待ち時間
        /// </summary>
        private const float WAIT_ROLECHANGE = 0.5f;

        /// <summary>
        /// ロールチェンジ時に入力を受け付けない時間をはからせるためのタイマー
        /// </summary>
        private float m_roleChangeWaitTimer = 0f;

        /// <summary>
        /// 現在選択中のキャラクターのインデックス
        /// </summary>
        int m_selectCharacter = 0;

        /// <summary>
        /// 選択中のキャラクターデータ
        /// </summary>
        CharaDataParam m_selectCharacterData;

        /// <summary>
        /// モデル　モデルローダークラス
        /// </summary>
        private CharacterModels m_characterModels;

        /// <summary>
        /// マスターデータ
        /// </summary>
        private MasterDataManager m_scriptableData = null;

        /// <summary>
        /// Found by type in CoIn; CheckAction lets input through only while this window exists and
        /// reports closed, and leaving the loop either closes it or disables its button.
        /// </summary>
        private MissionWindow m_missionWindow;
        /// <summary>
        /// 選択オブジェクトの方向入力
        /// </summary>
        private Direction direction = Direction.NON;

        /// <summary>　現在の表示タイプ　</summary>
        private CharaDispState m_dispMode;

        /// <summary>　キャラクターのデータ　</summary>
        public class CharaDataModel
        {
            /// <summary>
            /// Filled in CoIn in visiblePriority order with a placeholder appended last; every
            /// selection index is wrapped into this list by Repeat.
            /// </summary>
            public List<CharaDataParam> param = new List<CharaDataParam>();
        }

        /// <summary>　キャラクターの情報データ　</summary>
        CharaDataModel m_charaData;

        /// <summary>
        /// Handle of the voice clip currently playing, or INSTANCE_ID_ERROR when none; each stop is
        /// issued only for a handle other than that value and then resets it.
        /// </summary>
        private int m_voiceInstanceID;


        /// <summary>　新規バッジの表示管理リスト　</summary>
        bool[] customizeNewMarkList;

        /// <summary>　新規バッジの表示管理　</summary>
        [SerializeField]
        private Image customizeNewMark;

        /// <summary>　実績オブジェクト　</summary>
        [SerializeField, Space()] private CharacterAchievementView m_achievementView;

        /// <summary>　塔情報表示　</summary>
        [SerializeField] TowerInfo m_towerInfoView;

        /// <summary>　ダミーキャラクターのID　</summary>
        const int DUMMY_CHARA_ID = 0;

        /// <summary>　スプライトマネージャークラス　</summary>
        private CharaSpriteDataManager m_spriteManager = null;

        /// <summary>
        /// Scale of the icon sitting in the centre slot at rest; the neighbouring slots rest at
        /// normalScale, and scroll animations ease between the two.
        /// </summary>
        private Vector3 expandScale = new Vector3(1.1f, 1.1f, 1.1f);
        private Vector3 normalScale = new Vector3(1f, 1f, 1f);
        /// <summary>
        /// Frames used for one full step of the icon list; CoSlideScroll divides it among repeated
        /// steps and CoAutoScroll scales it by the offset still to cover.
        /// </summary>
        [SerializeField]
        private int m_listMoveFrame = 15;

        /// <summary>
        /// Releases the loaded image dataset and disposes the current character model before the
        /// base teardown, nulling each field after freeing it.
        /// </summary>
        void OnDestroy()
        {
			if(m_CharaImageAsset != null)
			{
                m_CharaImageAsset.Release();
                m_CharaImageAsset = null;
            }

            if (m_characterModels != null)
            {
                m_characterModels.Dispose();
                m_characterModels = null;
            }

            base.OnDestroy();
        }


        protected override IEnumerator CoIn()
        {
            // Parts Initialize
            {
                // The saved role picks the starting display state: Oni shows SYOKO, any other role
                // shows UTAU.
                m_dispMode = CustomizeSceneData.CharaRole == CustomizeConstants.DisplayRole.Oni
                ? CharaDispState.SYOKO
                : CharaDispState.UTAU;
                m_scriptableData = MasterDataManager.LoadMasterData();
                m_missionWindow = FindObjectOfType<MissionWindow>();
                // The mission button is enabled at once; CoMain enables it again when its loop
                // starts and disables it when leaving with the window closed.
                m_missionWindow.EnableMissionButton(true);
            }

            m_spriteManager = CharaSpriteDataManager.Instance;
            // Sprite lookups used by this screen read from CharaSpriteDataManager, so setup pauses
            // until it reports its load complete.
            yield return new WaitUntil(() => m_spriteManager.IsLoadComplete);


            // region settings
            {
                // read master data and create models
                m_charaData = new CharaDataModel();


                // Only entries that are non-null, enabled and pass IsSelectableCharacter enter the
                // list, in ascending visiblePriority; OrderBy keeps the master order among equal
                // priorities.
                foreach (var param in MasterDataManager.GetInstance().CharaData.param.OrderBy(x => x.visiblePriority))
                {
                    if (param == null) continue;
                    if (param.isEnable == false) continue;
                    if (!IsSelectableCharacter(param.charaID)) continue;
                    m_charaData.param.Add(param);
                }

                // A default-constructed entry goes after the real characters; the rest of the
                // class treats an entry whose charaID equals DUMMY_CHARA_ID as the placeholder,
                // locking selection on it and skipping its info display.
                m_charaData.param.Add(new CharaDataParam());

                // Index 0 is kept if no entry matches the saved SelectCharacterID; when several
                // match, the loop leaves the last matching index.
                m_selectCharacter = 0;

                // One flag per list entry, indexed the same way as m_charaData.param, telling
                // whether the new-item mark shows for that character.
                customizeNewMarkList = new bool[m_charaData.param.Count];
                for (int i = 0; i < m_charaData.param.Count; i++)
                {
                    CharaDataParam param = m_charaData.param[i];
                    customizeNewMarkList[i] = CheckNewItem(param.charaID, XrpcDataManager.Instance.PossessionData, XrpcDataManager.Instance.CharaCustomize);
                    if (param.charaID == XrpcDataManager.Instance.UserCustomize.SelectCharacterID)
                    {
                        m_selectCharacter = i;
                    }
                }
                // The index is already in range here, so Repeat returns it unchanged; the same
                // call guards every read from the list in this class.
                customizeNewMark.enabled = customizeNewMarkList[Repeat(m_selectCharacter, m_charaData.param.Count)];

                m_selectCharacterData = m_charaData.param[Repeat(m_selectCharacter, m_charaData.param.Count)];
                // NextInfo starts equal to the selected entry; CoMain moves it forward only when
                // it commits a new selection after the rest wait.
                NextInfo = m_charaData.param[Repeat(m_selectCharacter, m_charaData.param.Count)];

                // No voice is playing yet, so the handle starts at the error value that every stop
                // check compares against.
                m_voiceInstanceID = USnd.AudioDefine.INSTANCE_ID_ERROR;
                // The image dataset has to be loaded before UpdateSelectCharacterImage below hands
                // m_currentDataSet to the image manager.
                yield return LoadCharaDataSet();
                m_profile.SetCharacterInfo(m_selectCharacterData.charaID, m_dispMode, false);

            }


            {
                // The icon list, large image and texts are drawn from the restored selection;
                // passing null to UpdateCharaDataInfoWithModel makes it use m_selectCharacterData.
                UpdateScrollIcon();
                UpdateSelectCharacterImage();
                UpdateCharaDataInfoWithModel(null);

                // copyright
                if (m_dispMode == CharaDispState.UTAU)
                {
                    copyright.SetCopyright(NextInfo.hitoCopyright);
                    GimmickManager.Instance.PlayGimmick(GimmickPattern.CustomizeSelectToUtau);
                }
                else
                {
                    copyright.SetCopyright(NextInfo.oniCopyright);
                    GimmickManager.Instance.PlayGimmick(GimmickPattern.CustomizeSelectToSyoko);
                }


                // achievement
                var play = XrpcDataManager.Instance;
                // Accessory counts are queried per role: UTAU maps to Player2 and SYOKO to
                // Player1, the same mapping used for the mini icon.
                var num = play.PossessionData.GetAccessaryPossesionCountSliceChara(m_selectCharacterData.charaID, m_dispMode == CharaDispState.UTAU ? GameConstants.Role.Player2 : GameConstants.Role.Player1);
                var achie = play.StatsData.GetAchievementByCharacter(m_selectCharacterData.charaID);

                // プレイヤーのタワーモードが選択されていた場合
                if (play.UserCustomize.SelectMode == GameConstants.Mode.TowerMode)
                {
                    // 実績と塔の表示切り替え
                    m_achievementView.gameObject.SetActive(false);

                    // 塔の時の表示
                    int floorID = play.UserCustomize.SelectFloorID;
                    // In tower mode the selected floor's entry supplies the tower ID, and the
                    // frame type comes from the entry fetched with that tower ID and 1; the
                    // achievement view is hidden instead of filled.
                    var param = MasterDataManager.GetInstance().SakasamaTowerData.GetSakasamaTowerData(floorID);
                    m_towerInfoView.Init(param.towerID,
                        MasterDataManager.GetInstance().SakasamaTowerData.GetSakasamaTowerData(param.towerID,1).towerWakuType);
                }
                else if (m_achievementView)
                {
                    // タワーの時に表示がおかしくならないように
                    m_towerInfoView.gameObject.SetActive(false);

                    // 実績表示
                    m_achievementView.Apply(achie, num, false, false, false, false);
                }
                

                // load model
                CharacterModelCustomize modelParameter = XrpcDataManager.Instance.CharaCustomize.GetModelParameter(m_selectCharacterData.charaID);
                // The loader must report ready before LoadAsync is called; the callback stores the
                // model, moves it to the UIPlayerModel layer and shows it in the current role
                // before raising LoadComplete.
                CharacterLoader loader = CharacterLoader.CreateInstance();
                yield return loader.CoWaitForReady();

                bool LoadComplete = false;
                loader.LoadAsync(CharacterSlot.Player2, m_selectCharacterData.charaID, modelParameter, (CharacterModels instance) =>
                {
                    m_characterModels = instance;

                    CharacterModelsSupport.ChangeLayer(m_characterModels, "UIPlayerModel");

                    CharacterModelsSupport.Activate(m_characterModels, m_dispMode);
                    LoadComplete = true;
                });
                yield return new WaitUntil(() => LoadComplete);
                // After the callback fires, one more frame passes before the Select motion is
                // applied, and only if a model was delivered.
                yield return null;
                if (m_characterModels != null)
                {
                    CharacterModelsSupport.SetMotion(m_characterModels, "Select");
                }

                // イベントの登録
                m_charaImageAnimeEvent.Subscribe(AnimationEventManager.AnimationSignal.Signal0, UpdateSelectCharacterImage);
                // Signal0 of the info animation refreshes texts, voice and model through
                // UpdateCharaDataInfo, and Signal1 clears lockControl through UnlockChangeInfo;
                // since CoMain sets lockControl while committing a selection, input returns only
                // once the info animation reaches Signal1.
                m_charaInfoAnimeEvent.Subscribe(AnimationEventManager.AnimationSignal.Signal0, UpdateCharaDataInfoOnAnimation);
                m_charaInfoAnimeEvent.Subscribe(AnimationEventManager.AnimationSignal.Signal1, UnlockChangeInfo);

                // アイコンの移動距離を取得
                iconDist = m_CenterNextIcon.localPosition.x - m_CenterIcon.localPosition.x;

                // Runs after the list is built, because it checks the unlock state of every listed
                // character.
                DisplayFirstAnniversaryEvent();

                // Base entry handling runs last, once models, event subscriptions and icon spacing
                // are all in place.
                yield return base.CoIn();

            }
        }

        /// <summary>
        /// ボタンのインタラクトが可能かどうか
        /// </summary>
        private bool CheckAction()
        {
            // Input is accepted only when nothing is pending: no queued step, no stick step, no
            // drag or glide, no role-change cooldown, no commit lock, no unprocessed button
            // request, and the mission window exists and is closed. UpdateIO and every On* handler
            // except OnEndDrag pass through this gate, so a new request cannot be raised while
            // another is still being handled.
            return
                requestMoveCount == 0 &&
                m_roleChangeWaitTimer <= 0 &&
                lockControl == false &&
                direction == Direction.NON &&
                requestDragScroll == false &&
                requestSelectEnter == false &&
                requestSelectChange == false &&
                requestSelectCustomize == false &&
                CheckMissionWindowIsClose();
        }

        private bool CheckMissionWindowIsClose()
        {
            // A missing window counts as not closed, so without one CheckAction blocks all input.
            return m_missionWindow != null && m_missionWindow.IsClose();
        }

        /// <summary>　選択　</summary>
        public void OnSelect(int index)
        {
            // Icon index 7 maps to the current selection: the target is m_selectCharacter - 7 +
            // index wrapped into the list, and the request is that signed offset. For example
            // index 9 asks for two steps right and index 5 for two steps left; a tap on the
            // placeholder is ignored.
            if (CheckAction() == false) return;

            // オススメキャラが表示されていたら処理しない
            if (m_charaData.param[Repeat(m_selectCharacter - 7 + index, m_charaData.param.Count)].charaID == CharacterSelect.DUMMY_CHARA_ID) return;

            requestMoveCount = index - 7;
        }

        /// <summary>　右ボタンを押した時または右スワイプ時　</summary>
        public void OnPressRight()
        {
            if (CheckAction() == false) return;

            requestMoveCount = 1;
        }

        /// <summary> 左ボタンを押した時または左スワイプ </summary>
        public void OnPressLeft()
        {
            if (CheckAction() == false) return;

            requestMoveCount = -1;
        }

        /// <summary> ドラッグを始める時 </summary>
        public void OnBeginDrag()
        {
            if (CheckAction() == false) return;

            // nowDragging follows the pointer, while requestDragScroll stays set through the glide
            // and the final snap until CoMain clears it.
            nowDragging = true;
            requestDragScroll = true;

            // Drag offsets are measured from this pointer x and this starting index; lastDragCount
            // starts at 0 so the cursor sound plays on the first whole-icon crossing.
            dragStartPosX = Input.mousePosition.x;
            dragStartSelectCharacter = m_selectCharacter;
            lastDragPosX = 0;
            lastDragMoveX = 0;
            lastDragCount = 0;
        }

        /// <summary> ドラッグを終了する時 </summary>
        public void OnEndDrag()
        {
            // Not gated by CheckAction, which already fails during a drag; releasing hands the
            // motion to the glide in CoMain's drag branch.
            nowDragging = false;
        }

        /// <summary> "きせかえ"ボタンを押した時 </summary>
        public void OnPressCustomizeButton()
        {
            if (CheckAction() == false) return;

            // CoMain turns this into the Customize step and leaves the loop.
            requestSelectCustomize = true;
        }

        /// <summary> "けってい"ボタンを押した時 </summary>
        public void OnPressEnterButton()
        {
            if (CheckAction() == false) return;

            // CoMain stops the current voice, plays the decide voice, sets the NextScene step and
            // leaves the loop.
            requestSelectEnter = true;
        }

        /// <summary> "Chenge"ボタンを押した時 </summary>
        public void OnPressChangeButton()
        {
            if (CheckAction() == false) return;

            // CoMain swaps between UTAU and SYOKO and starts the role-change cooldown.
            requestSelectChange = true;
        }

        /// <summary> Input処理 </summary>
        private void UpdateIO()
        {
            Vector2 stickVector;
            // Only one input is taken per call, in order: stick or bracket keys for a step, then
            // the C key or mosaic button for a role change, then decide. The stick sets direction
            // rather than a move, and CoMain converts it on a later frame; the bracket keys work
            // only in debug builds.
            stickVector = UJKIO.GetVector2(Vector2InputType.ARENA_STICK);
            // 矢印キー
            if (stickVector.x <= -c_inputThreshold || (Input.GetKeyDown(KeyCode.LeftBracket) == true && Debug.isDebugBuild == true))
            {
                direction = Direction.LEFT;
                return;
            }
            else if (c_inputThreshold <= stickVector.x || (Input.GetKeyDown(KeyCode.RightBracket) == true && Debug.isDebugBuild == true))
            {
                direction = Direction.RIGHT;
                return;
            }

            // 色ボタン
            if (Input.GetKeyDown(KeyCode.C) == true || (UJKIO.IsTrigger(BooleanInputType.ARENA_MOSAIC) == true))
            {
                OnPressChangeButton();
                return;
            }

            if (UJKIO.IsDecideTrigger() == true)
            {
                OnPressEnterButton();
            }
        }

        private bool isFinishTimer()
        {
            // Without a timer system the selection never times out.
            if (CustomizeSceneData.TimerSystem != null)
            {
                if (CustomizeSceneData.TimerSystem.IsFinish == true)
                {
                    return true;
                }
            }

            return false;
        }

        private bool CanFinishScene()
        {
            // Finishing is refused while the current entry is the placeholder.
            return !m_lockCharaSelected;
        }

        protected override IEnumerator CoMain()
        {
            // beforeChara is the committed character; the loop compares it with the scrolled-to
            // one to know when a new selection must be loaded.
            int beforeChara = m_selectCharacterData.charaID;
            if(m_missionWindow != null)
            {
                m_missionWindow.EnableMissionButton(true);
            }

            bool requestFinishScene = false;

            // Seconds the list has rested on an uncommitted character; the idle branch resets it.
            float currentWaitTime = 0f;

            // The select voice plays only when FirstCall is still false, and setting it here makes
            // later entries skip it.
            if (CustomizeSceneData.FirstCall == false)
            {
                CustomizeSceneData.FirstCall = true;
                if (m_dispMode == CharaDispState.UTAU)
                {
                    m_voiceInstanceID = OBLAZAAudio.PlayCharaVox(OBLAZAAudio.SLOT.VOICE_VS, m_selectCharacterData.charaID, OBLAZAAudio.CharaType.UTAU, "SELECT1");
                }
                else if (m_dispMode == CharaDispState.SYOKO)
                {
                    m_voiceInstanceID = OBLAZAAudio.PlayCharaVox(OBLAZAAudio.SLOT.VOICE_VS, m_selectCharacterData.charaID, OBLAZAAudio.CharaType.SYOKO, "SELECT1");
                }
            }

            // Each pass runs UpdateIO when CheckAction allows, handles one branch of the chain
            // below, then waits a frame; the branch order is the priority: finishing, timeout,
            // decide, customize, role change, queued steps, stick steps, drag, committing a
            // changed selection, then idle cooldown.
            while (true)
            {
                if (CheckAction())
                {
                    UpdateIO();
                }
                
                // Leaving closes an open mission window, or otherwise disables its button; either
                // way the loop ends and the coroutine returns.
                if (requestFinishScene && CanFinishScene())
                {
                    if (m_missionWindow != null)
                    {
                        if (m_missionWindow.IsOpen())
                        {
                            m_missionWindow.CloseWindow();
                            break;
                        }
                        else
                        {
                            m_missionWindow.EnableMissionButton(false);
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                else if (requestFinishScene)
                {
                    // With finishing requested while the placeholder is selected, pending button
                    // requests are cleared instead of leaving.
                    requestSelectChange = false;
                    requestSelectCustomize = false;
                    requestSelectEnter = false;
                }

                // 選択時間時間切れ
                else if (isFinishTimer() == true)
                {
                    // 音声停止
                    if (m_voiceInstanceID != AudioDefine.INSTANCE_ID_ERROR)
                    {
                        OBLAZAAudio.Stop(m_voiceInstanceID);
                        m_voiceInstanceID = AudioDefine.INSTANCE_ID_ERROR;
                    }

                    // 音声再生
                    int characterID = XrpcDataManager.Instance.UserCustomize.SelectCharacterID;
                    // The voice is picked from the saved SelectCharacterID, which this loop writes
                    // when it commits a selection.
                    if (m_dispMode == CharaDispState.UTAU)
                    {
                        m_voiceInstanceID = OBLAZAAudio.PlayCharaVox(OBLAZAAudio.SLOT.VOICE_VS, characterID, OBLAZAAudio.CharaType.UTAU, "DECIDE1");
                    }
                    else if (m_dispMode == CharaDispState.SYOKO)
                    {
                        m_voiceInstanceID = OBLAZAAudio.PlayCharaVox(OBLAZAAudio.SLOT.VOICE_VS, characterID, OBLAZAAudio.CharaType.SYOKO, "DECIDE1");
                    }

                    // Timeout leaves Step as it was, unlike decide and customize, which set it
                    // before finishing; the loop exits on a later pass through the first branch.
                    requestFinishScene = true;
                }

                /* 　しばらく呼ばれない入力はBooleanInputで受け取る */
                // けっていボタンを押した時
                else if (requestSelectEnter)
                {
                    OBLAZAAudio.PlaySfx("SFX_SYS_INPUT1");

                    // 音声停止
                    if (m_voiceInstanceID != AudioDefine.INSTANCE_ID_ERROR)
                    {
                        OBLAZAAudio.Stop(m_voiceInstanceID);
                        m_voiceInstanceID = AudioDefine.INSTANCE_ID_ERROR;
                    }

                    // 音声再生
                    int characterID = XrpcDataManager.Instance.UserCustomize.SelectCharacterID;
                    if (m_dispMode == CharaDispState.UTAU)
                    {
                        m_voiceInstanceID = OBLAZAAudio.PlayCharaVox(OBLAZAAudio.SLOT.VOICE_VS, characterID, OBLAZAAudio.CharaType.UTAU, "DECIDE1");

                    }
                    else if (m_dispMode == CharaDispState.SYOKO)
                    {
                        m_voiceInstanceID = OBLAZAAudio.PlayCharaVox(OBLAZAAudio.SLOT.VOICE_VS, characterID, OBLAZAAudio.CharaType.SYOKO, "DECIDE1");
                    }
                    // Before finishing, the extra output is switched off and the step moves to
                    // NextScene.
                    UJKIO.SetBoolean(BooleanOutputType.ARENA_EXTRA, false);
                    CustomizeSceneData.Step = CustomizeSelectRoot.CustomizeStep.NextScene;

                    requestFinishScene = true;
                    requestSelectEnter = false;
                }

                // きせかえボタンを押した時
                else if (requestSelectCustomize)
                {
                    OBLAZAAudio.PlaySfx("SFX_SYS_INPUT1");

                    // 音声停止
                    if (m_voiceInstanceID != AudioDefine.INSTANCE_ID_ERROR)
                    {
                        OBLAZAAudio.Stop(m_voiceInstanceID);
                        m_voiceInstanceID = AudioDefine.INSTANCE_ID_ERROR;
                    }

                    OBLAZAAudio.PlaySysVox(OBLAZAAudio.SystemType.MALE, "CUSTOM1");
                    CustomizeSceneData.Step = CustomizeSelectRoot.CustomizeStep.Customize;
                    requestFinishScene = true;
                    requestSelectCustomize = false;

                }

                // チェンジボタンを押した時
                else if (requestSelectChange)
                {
                    // The cooldown set next keeps CheckAction false for WAIT_ROLECHANGE seconds;
                    // it counts down only in the idle branch, so it pauses while any other branch
                    // runs.
                    OBLAZAAudio.PlaySfx("SFX_SYS_INPUT5");

                    // 入力を受け付けない時間（待機時間）を設定
                    m_roleChangeWaitTimer = WAIT_ROLECHANGE;

                    // 音声停止
                    if (m_voiceInstanceID != AudioDefine.INSTANCE_ID_ERROR)
                    {
                        OBLAZAAudio.Stop(m_voiceInstanceID);
                        m_voiceInstanceID = AudioDefine.INSTANCE_ID_ERROR;
                    }

                    // チェンジボタンを押した際の処理
                    if (m_dispMode == CharaDispState.UTAU)
                    {
                        m_dispMode = CharaDispState.SYOKO;
                    }
                    else
                    {
                        m_dispMode = CharaDispState.UTAU;
                    }

                    // The shared scene role follows the new state: SYOKO maps to Oni, UTAU and
                    // anything else to Hito.
                    CustomizeSceneData.CharaRole = m_dispMode switch
                    {
                        CharaDispState.UTAU => CustomizeConstants.DisplayRole.Hito,
                        CharaDispState.SYOKO => CustomizeConstants.DisplayRole.Oni,
                        _ => CustomizeConstants.DisplayRole.Hito,
                    };

                    yield return LoadCharaDataSet();

                    {

                        if (m_dispMode == CharaDispState.UTAU)
                        {
                            copyright.SetCopyright(NextInfo.hitoCopyright);
                            GimmickManager.Instance.PlayGimmick(GimmickPattern.CustomizeSelectToUtau);
                        }
                        else
                        {
                            copyright.SetCopyright(NextInfo.oniCopyright);
                            GimmickManager.Instance.PlayGimmick(GimmickPattern.CustomizeSelectToSyoko);
                        }

                    }


                    // Only the state-change animators fire here, and the info and model refresh
                    // starts directly with onAnimation false rather than from an animation event.
                    PlayChangeStateAnimation();
                    StartCoroutine(UpdateCharaDataInfo(false));
                    UpdateScrollIcon();
                    requestSelectChange = false;

                }

                // 矢印ボタンを押した時
                else if (requestMoveCount != 0)
                {
                    // 音声停止
                    if (m_voiceInstanceID != AudioDefine.INSTANCE_ID_ERROR)
                    {
                        OBLAZAAudio.Stop(m_voiceInstanceID);
                        m_voiceInstanceID = AudioDefine.INSTANCE_ID_ERROR;
                    }

                    // Negative counts slide left by their magnitude, positive ones right; the
                    // whole slide finishes before requestMoveCount is cleared, so CheckAction
                    // stays false throughout.
                    if (requestMoveCount < 0)
                    {
                        yield return CoSlideScroll(Direction.LEFT, m_listMoveFrame, -requestMoveCount);
                    }
                    else
                    {
                        yield return CoSlideScroll(Direction.RIGHT, m_listMoveFrame, requestMoveCount);
                    }

                    requestMoveCount = 0;
                }

                // 左に一つ進みます処理
                else if (direction == Direction.LEFT)
                {
                    // 音声停止
                    if (m_voiceInstanceID != AudioDefine.INSTANCE_ID_ERROR)
                    {
                        OBLAZAAudio.Stop(m_voiceInstanceID);
                        m_voiceInstanceID = AudioDefine.INSTANCE_ID_ERROR;
                    }

                    // 入力を左に一つ移動する
                    requestMoveCount = -1;
                    // The stick step becomes a one-step request handled on the next pass, through
                    // the queued-step branch above.
                    direction = Direction.NON;
                }

                // 右に一つ進みます処理
                else if (direction == Direction.RIGHT)
                {
                    // 音声停止
                    if (m_voiceInstanceID != AudioDefine.INSTANCE_ID_ERROR)
                    {
                        OBLAZAAudio.Stop(m_voiceInstanceID);
                        m_voiceInstanceID = AudioDefine.INSTANCE_ID_ERROR;
                    }

                    requestMoveCount = 1;
                    direction = Direction.NON;
                }

                // DragScroll
                else if (requestDragScroll == true)
                {
                    // ドラッグ中　or　慣性スクロール中
                    if (nowDragging)
                    {
                        float currentPosX = Input.mousePosition.x;
                        float moveX = (currentPosX - dragStartPosX) - lastDragPosX;

                        // Speed is smoothed as the average of the previous speed and this frame's
                        // movement, so 10 followed by a 30-pixel move gives 20; lastDragPosX holds
                        // the total offset from the drag start.
                        lastDragMoveX = (lastDragMoveX + moveX) / 2.0f;
                        lastDragPosX = (currentPosX - dragStartPosX);
                    }
                    else
                    {
                        // After release the speed decays by 1% per frame toward zero, so 200
                        // becomes 198, and keeps adding to the offset as a glide.
                        lastDragMoveX = Mathf.Lerp(lastDragMoveX, 0, 0.01f);
                        lastDragPosX = lastDragPosX + lastDragMoveX;
                    }

                    float absLastDragMoveX = Mathf.Abs(lastDragMoveX);

                    // While the pointer is down or the glide is faster than LowAutoScrollSpeed, 80
                    // per frame, the list follows the offset; below that it settles once and the
                    // drag request ends.
                    if (nowDragging || absLastDragMoveX > CharacterSelect.LowAutoScrollSpeed)
                    {
                        // 音声停止
                        if (m_voiceInstanceID != AudioDefine.INSTANCE_ID_ERROR)
                        {
                            OBLAZAAudio.Stop(m_voiceInstanceID);
                            m_voiceInstanceID = AudioDefine.INSTANCE_ID_ERROR;
                        }

                        DragScroll(lastDragPosX);
                    }
                    else
                    {
                        // Resting on the placeholder forces one more step opposite to the glide's
                        // sign: a negative speed steps right, a positive one left.
                        if (m_lockCharaSelected)
                        {
                            if (lastDragMoveX < 0)
                            {
                                yield return CoSlideScroll(Direction.RIGHT, m_listMoveFrame, 1);
                            }
                            else
                            {
                                yield return CoSlideScroll(Direction.LEFT, m_listMoveFrame, 1);
                            }
                        }
                        else if (Mathf.Abs(lastDragPosX % iconDist) > iconDist / 2f)
                        {
                            // Past half an icon the list completes the step toward the drag: with
                            // iconDist 200 and an offset of -330 the remainder is -130, 130
                            // exceeds 100, and it slides right; otherwise CoAutoScroll returns the
                            // list to rest on the same entry.
                            if (lastDragPosX < 0)
                            {
                                yield return CoSlideScroll(Direction.RIGHT, m_listMoveFrame, 1);
                            }
                            else
                            {
                                yield return CoSlideScroll(Direction.LEFT, m_listMoveFrame, 1);
                            }
                        }
                        else
                        {
                            yield return CoAutoScroll();
                        }

                        // Cleared only after the settling animation finishes, which reopens
                        // CheckAction for new input.
                        requestDragScroll = false;
                    }
                }



                //　スクロール終了後
                else if (beforeChara != m_selectCharacterData.charaID)
                {
                    // Setting lockControl keeps CheckAction false from the start of the rest wait
                    // until the info animation's Signal1 calls UnlockChangeInfo.
                    lockControl = true;

                    currentWaitTime += Time.deltaTime;

                    if (currentWaitTime >= m_loadWaitTime)
                    {
                        NextInfo = m_charaData.param[Repeat(m_selectCharacter , m_charaData.param.Count)];
                        yield return LoadCharaDataSet();

                        // 現在のキャラクターのデータを更新
                        XrpcDataManager.Instance.UserCustomize.SetSelectCharacterID(m_selectCharacterData.charaID);

                        // コピーライト表示
                        if (m_dispMode == CharaDispState.UTAU)
                        {
                            copyright.SetCopyright(NextInfo.hitoCopyright);
                        }
                        else
                        {
                            copyright.SetCopyright(NextInfo.oniCopyright);
                        }

                        PlayChangeAnimation();
                        beforeChara = m_selectCharacterData.charaID;
                        currentWaitTime = 0;
                    }

                }

                else
                {
                    // Idle pass: nothing is pending and the committed character matches the
                    // scrolled-to one, so the rest timer resets and the role-change cooldown ticks
                    // down.
                    currentWaitTime = 0;

                    if (m_roleChangeWaitTimer > 0)
                    {
                        // キャラクター変更ボタンが押されてからの待ち時間を管理
                        m_roleChangeWaitTimer -= Time.deltaTime;
                    }
                }
                // Yielding once per pass keeps the loop to one branch per frame and lets
                // Time.deltaTime advance between passes.
                yield return null;
            }
        }

        /* Scroll */

        /// <summary> フィッッチするように止まる </summary>
        const float LowAutoScrollSpeed = 80;

        /// <summary> ドラッグ中フラグ </summary>
        bool nowDragging = false;
        /// <summary>
        /// Pointer x and selection index at drag start; DragScroll derives the current selection
        /// from the start index plus the whole-icon count instead of accumulating steps.
        /// </summary>
        float dragStartPosX;
        int dragStartSelectCharacter;

        /// <summary>
        /// lastDragCount is the whole-icon count at the previous DragScroll call, used to play the
        /// cursor sound once per crossing; lastDragPosX is the offset from the start and
        /// lastDragMoveX the smoothed per-frame speed.
        /// </summary>
        int lastDragCount;
        float lastDragPosX;
        float lastDragMoveX;

        /// <summary>
        /// Request fields set by the On* handlers and consumed by CoMain; any of them set, or
        /// requestMoveCount non-zero, makes CheckAction fail.
        /// </summary>
        bool requestDragScroll = false;
        bool requestSelectChange = false;
        bool requestSelectEnter = false;
        bool requestSelectCustomize = false;
        int requestMoveCount = 0;
        /// <summary> 操作不可になるフラグ </summary>
        bool lockControl = false;
        /// <summary> キャラ選択入力の操作不可になるフラグ </summary>
        bool m_lockCharaSelected;

        CharaDataParam NextInfo;

        private void DragScroll(float deltaXScroll)
        {
            // A zero offset changes nothing and is skipped.
            if (deltaXScroll == 0) return;

            // The offset splits into a remainder that positions the list and a whole-icon count
            // truncated toward zero: with iconDist 200, an offset of -450 gives localX -50 and
            // count -2, so the selection becomes the start index plus 2.
            float localX = deltaXScroll % iconDist;
            int count = (int)(deltaXScroll / iconDist);

            // 進んだ数が変更されたら効果音
            if (lastDragCount != count)
            {
                OBLAZAAudio.PlaySfx("SFX_SYS_CURSOR1");
                lastDragCount = count;
            }

            m_iconListObject.transform.localPosition = new Vector3(localX, 0, 0);
            m_selectCharacter = dragStartSelectCharacter - count;

            // 拡大縮小も変更させる
            float centerLocalScale = Mathf.Lerp(expandScale.x, normalScale.x, localX / iconDist);
            // With localX 100 of 200, t is 0.5, so the centre icon shrinks to 1.05 and the
            // neighbour on the moving side grows to 1.05; Mathf.Lerp clamps t to 0..1.
            float nextLocalScale = Mathf.Lerp(normalScale.x, expandScale.x, localX / iconDist);

            m_CenterIcon.localScale = new Vector3(centerLocalScale, centerLocalScale, centerLocalScale);
            if (deltaXScroll < 0)
            {
                m_CenterPreviewIcon.localScale = new Vector3(nextLocalScale, nextLocalScale, nextLocalScale);
            }
            else
            {
                m_CenterNextIcon.localScale = new Vector3(nextLocalScale, nextLocalScale, nextLocalScale);
            }

            // The raw index can be out of range after subtracting count, so it is wrapped before
            // the mark, data and icons are read.
            m_selectCharacter = Repeat(m_selectCharacter, m_charaData.param.Count);
            customizeNewMark.enabled = customizeNewMarkList[Repeat(m_selectCharacter, m_charaData.param.Count)];
            m_selectCharacterData = m_charaData.param[Repeat(m_selectCharacter, m_charaData.param.Count)];
            UpdateScrollIcon();

        }


        /// <summary> ドラッグ後にリストを元の位置へ戻すコルーチン </summary>
        IEnumerator CoAutoScroll()
        {
            OBLAZAAudio.PlaySfx("SFX_SYS_CURSOR1");
            // Frames for the return scale with the distance still to cover: 15 frames per icon and
            // an offset of 50 out of 200 gives 3 frames, the fraction truncated.
            int easingCount = (int)(m_listMoveFrame * (Mathf.Abs(m_iconListObject.transform.localPosition.x) / iconDist));
            if (m_iconListObject.transform.localPosition.x < 0)
            {
                StartCoroutine(TransformEasing.EasingPerFrame(m_CenterPreviewIcon.transform, expandScale, easingCount, TransformEasing.ParamMode.Scale));
            }
            else
            {
                StartCoroutine(TransformEasing.EasingPerFrame(m_CenterNextIcon.transform, expandScale, easingCount, TransformEasing.ParamMode.Scale));
            }
            StartCoroutine(TransformEasing.EasingPerFrame(m_CenterIcon.transform, normalScale, easingCount, TransformEasing.ParamMode.Scale));

            yield return TransformEasing.EasingPerFrame(m_iconListObject.transform, new Vector3(0, 0, 0), easingCount, TransformEasing.ParamMode.Position);

        }

        /// <summary>　現在の情報を次の情報に進める処理　</summary>
        private IEnumerator CoSlideScroll(Direction direction, int moveFrame, int count)
        {
            OBLAZAAudio.PlaySfx("SFX_SYS_CURSOR1");
            // Each step's frame count is moveFrame divided by the remaining count in integer
            // arithmetic, so a three-step request with 15 frames runs steps of 5, 7 and 15 frames
            // as the count shrinks on each recursion.
            float pos = 0;
            if (direction == Direction.LEFT)
            {
                StartCoroutine(TransformEasing.EasingPerFrame(m_CenterPreviewIcon.transform, expandScale, moveFrame / count, TransformEasing.ParamMode.Scale));
                pos = iconDist;
            }
            else if (direction == Direction.RIGHT)
            {
                StartCoroutine(TransformEasing.EasingPerFrame(m_CenterNextIcon.transform, expandScale, moveFrame / count, TransformEasing.ParamMode.Scale));
                pos = -iconDist;
            }
            StartCoroutine(TransformEasing.EasingPerFrame(m_CenterIcon.transform, normalScale, moveFrame / count, TransformEasing.ParamMode.Scale));

            // Only the list movement is awaited while the scale easings run beside it; the list
            // then snaps back to zero as the index advances, so the icons redraw one entry over at
            // the rest position.
            yield return TransformEasing.EasingPerFrame(m_iconListObject.transform, new Vector3(pos, 0, 0), moveFrame / count, TransformEasing.ParamMode.Position);

            // キャラ選択中のデータ
            if (direction == Direction.LEFT)
            {
                m_selectCharacter--;
            }
            else if (direction == Direction.RIGHT)
            {
                m_selectCharacter++;
            }
            m_selectCharacter = Repeat(m_selectCharacter, m_charaData.param.Count);

            m_iconListObject.transform.localPosition = new Vector3(0, 0, 0);
            m_CenterIcon.localScale = expandScale;
            m_CenterNextIcon.localScale = normalScale;
            m_CenterPreviewIcon.localScale = normalScale;
            customizeNewMark.enabled = customizeNewMarkList[Repeat(m_selectCharacter, m_charaData.param.Count)];
            m_selectCharacterData = m_charaData.param[Repeat(m_selectCharacter, m_charaData.param.Count)];
            UpdateScrollIcon();

            if (count > 1)
                yield return CoSlideScroll(direction, moveFrame, count - 1);

            // The lock flag is read after any remaining steps finish, so an extra step in the same
            // direction is taken only when the final landing is on the placeholder, moving the
            // selection past it.
            if (m_lockCharaSelected)
                yield return CoSlideScroll(direction, moveFrame, 1);
        }



        /// <summary>
        /// リストにあるアイコン画像を更新する処理
        /// </summary>
        private void UpdateScrollIcon()
        {
            // The lock is cleared first and set again below only if the current entry is the
            // placeholder, so the flag matches the index at the last redraw.
            m_lockCharaSelected = false;

            // 解禁済みのキャラリストを整形
            var unlocked = new List<int>();
            foreach (var param in m_charaData.param)
            {
                // The list handed to the icon view holds every listed ID that
                // IsLimitedEnableCharacter does not report as limited.
                if(!IsLimitedEnableCharacter(param.charaID))
                {
                    unlocked.Add(param.charaID);
                }
            }

            // 表示を更新する
            iconList.UpdateIconImage(m_selectCharacter, m_dispMode, unlocked, m_charaData.param);

            // カレントのキャラがダミーなら選択をロックする
            if (m_charaData.param[Repeat(m_selectCharacter, m_charaData.param.Count)].charaID == CharacterSelect.DUMMY_CHARA_ID)
            {
                m_lockCharaSelected = true;
            }
        }

        /// <summary>　プロフィール画面を開いた際のキャラクター画像　</summary>
        public void UpdateSelectCharacterImage()
        {
            {
                var Instance = CharaSpriteDataManager.Instance;
                var data = Instance.GetCharacterSprite(
                    NextInfo.charaID,
                    m_dispMode
                    );
            }
            // Shows the dataset last loaded by LoadCharaDataSet in Full mode; CoIn calls this
            // directly, and later Signal0 of the image animation calls it.
            m_characterImageManager.SetDataset(m_currentDataSet, CharacterImage.Mode.Full);
        }

        /// <summary>　情報UIアニメーションイベントから通知される</summary>
        public void UpdateCharaDataInfoOnAnimation()
        {
            // Starts the refresh as a coroutine and passes onAnimation true on to the profile.
            StartCoroutine(UpdateCharaDataInfo(true));
        }

        /// <summary>　LockInformationからコレ呼んで返す</summary>
        public void UpdateCharaDataInfoWithModel(CharaDataParam model)
        {
            // A null argument falls back to the scrolled-to entry and the placeholder shows
            // nothing; texts and mini icon come from NextInfo while the profile uses the
            // argument's ID.
            if (model == null)
                model = m_selectCharacterData;
            if (model.charaID == DUMMY_CHARA_ID) return;

            if (m_dispMode == CharaDispState.UTAU)
            {

                miniIcon.SetMiniIcon(NextInfo.charaID, GameConstants.Role.Player2);
                m_characterName.text = NextInfo.name;
                m_characterFurigana.text = NextInfo.nameFurigana;
                m_characterVoice.text = "ＣＶ:" + NextInfo.hitoCv;
            }
            else
            {
                miniIcon.SetMiniIcon(NextInfo.charaID, GameConstants.Role.Player1);
                m_characterName.text = NextInfo.oniName;
                m_characterFurigana.text = NextInfo.oniNameFurigana;
                m_characterVoice.text = "ＣＶ:" + NextInfo.oniCv;

            }

            m_profile.SetCharacterInfo(model.charaID, m_dispMode, false);
        }

        /// <summary>　キャラクター画像と情報の更新　</summary>
        public IEnumerator UpdateCharaDataInfo(bool onAnimation)
        { 

            // Texts, profile and select voice apply only to a real character; the achievement and
            // model steps below run for any NextInfo.
            if (NextInfo.charaID != DUMMY_CHARA_ID)
            {

                if (m_dispMode == CharaDispState.UTAU)
                {

                    miniIcon.SetMiniIcon(NextInfo.charaID, GameConstants.Role.Player2);
                    m_characterName.text = NextInfo.name;
                    m_characterFurigana.text = NextInfo.nameFurigana;
                    m_characterVoice.text = "ＣＶ:" + NextInfo.hitoCv;
                }
                else
                {
                    miniIcon.SetMiniIcon(NextInfo.charaID, GameConstants.Role.Player1);
                    m_characterName.text = NextInfo.oniName;
                    m_characterFurigana.text = NextInfo.oniNameFurigana;
                    m_characterVoice.text = "ＣＶ:" + NextInfo.oniCv;

                }

                m_profile.SetCharacterInfo(NextInfo.charaID, m_dispMode, onAnimation);

                if (m_dispMode == CharaDispState.UTAU)
                {
                    m_voiceInstanceID = OBLAZAAudio.PlayCharaVox(OBLAZAAudio.SLOT.VOICE_VS, NextInfo.charaID, OBLAZAAudio.CharaType.UTAU, "SELECT1");
                }
                else if (m_dispMode == CharaDispState.SYOKO)
                {
                    m_voiceInstanceID = OBLAZAAudio.PlayCharaVox(OBLAZAAudio.SLOT.VOICE_VS, NextInfo.charaID, OBLAZAAudio.CharaType.SYOKO, "SELECT1");
                }

            }

            // ----実績

            var play = XrpcDataManager.Instance;
            // The achievement view is refreshed only outside tower mode, matching CoIn, where
            // tower mode hides it.
            var num = play.PossessionData.GetAccessaryPossesionCountSliceChara(NextInfo.charaID, m_dispMode == CharaDispState.UTAU ? GameConstants.Role.Player2 : GameConstants.Role.Player1);
            var achie = play.StatsData.GetAchievementByCharacter(NextInfo.charaID);

            // タワーモード以外が選択されていた場合のみ実績を表示する
            if (play.UserCustomize.SelectMode != GameConstants.Mode.TowerMode && m_achievementView)
            {
                // 実績表示
                m_achievementView.Apply(achie, num, false, false, false, false);
            }

            // キャラクターカスタマイズパーツ
            CharacterModelCustomize modelParameter = XrpcDataManager.Instance.CharaCustomize.GetModelParameter(NextInfo.charaID);

            // ローダーインスタンス
            CharacterLoader loader = CharacterLoader.CreateInstance();

            bool LoadComplete = false;
            loader.LoadAsync(CharacterSlot.Player2, NextInfo.charaID, modelParameter, (CharacterModels instance) =>
            {
                // The previous model is disposed only when the loader returns a different
                // instance, so a reused instance stays alive; the new one then moves to the UI
                // layer and is shown in the current role.
                if (m_characterModels != instance)
                {
                    if (m_characterModels != null)
                    {
                        m_characterModels.Dispose();
                    }
                }

                m_characterModels = instance;

                CharacterModelsSupport.ChangeLayer(m_characterModels, "UIPlayerModel");

                CharacterModelsSupport.Activate(m_characterModels, m_dispMode);
                LoadComplete = true;
            });
            // As in CoIn, the coroutine waits for the callback and one more frame before applying
            // the Select motion.
            yield return new WaitUntil(() => LoadComplete);
            yield return null;
            if (m_characterModels != null)
            {
                CharacterModelsSupport.SetMotion(m_characterModels, "Select");
            }
        }

        /// <summary>　ChangeInformationのロックを解除する処理　</summary>
        public void UnlockChangeInfo()
        {
            // Signal1 of the info animation ends the lock CoMain set while committing a selection.
            lockControl = false;
        }

        /// <summary>　負のカウントにも対応させたmax数で割った余りを探す処理　</summary>
        private int Repeat(int num, int max)
        {
            // Wraps any index into 0..max-1, negatives included: Repeat(-1, 5) takes 1 % 5 = 1 and
            // returns 4, Repeat(-5, 5) returns 0 and Repeat(7, 5) returns 2. max must be positive;
            // CoIn appends the placeholder, so the list count passed by callers is at least 1.
            int calcNum = 0;

            // 負の場合
            if (num < 0)
            {
                calcNum = global::System.Math.Abs(num) % max;
                if (calcNum != 0)
                {
                    calcNum = max - calcNum;
                }
            }
            // num(正)がmax以下の場合
            else
            {
                calcNum = num % max;
            }

            return calcNum;
        }

        // 変身アニメーション開始
        private void PlayChangeStateAnimation()
        {
            // Fires the change trigger on the animators kept apart from the character image;
            // CoMain uses this set for role switches.
            for (int i = 0; i < m_changeAnimatorOnlyStateChange.Length; i++)
            {
                m_changeAnimatorOnlyStateChange[i].SetTrigger("change");
            }

        }

        // 変身アニメーション開始
        private void PlayChangeAnimation()
        {
            // Fires the change trigger on the main animator set; CoMain calls this when it commits
            // a new character.
            for (int i = 0; i < m_changeAnimator.Length; i++)
            {
                m_changeAnimator[i].SetTrigger("change");
            }
        }

        /// <summary>
        /// Operator for the image dataset currently held; LoadCharaDataSet releases it before
        /// loading another, and OnDestroy releases it at teardown.
        /// </summary>
        private ContentsAssetLoadOperator<CharacterImageDataset> m_CharaImageAsset;
        CharacterImageDataset m_currentDataSet;

        private IEnumerator LoadCharaDataSet()
        {
			if(m_CharaImageAsset != null)
			{
                m_CharaImageAsset.Release();
            }
            
            // The variation follows the role, Normal01 for UTAU and Normal02 otherwise, and the ID
            // comes from m_selectCharacterData, so callers set the selection before loading.
            if (m_dispMode == CharaDispState.UTAU)
            {
                m_CharaImageAsset = ContentsAssetLoader.LoadCharaImageDataset(m_selectCharacterData.charaID, ContentsAssetLoader.CharaSpriteVariation.Normal01);
            }
            else
            {
                m_CharaImageAsset = ContentsAssetLoader.LoadCharaImageDataset(m_selectCharacterData.charaID, ContentsAssetLoader.CharaSpriteVariation.Normal02);
            }

            // Yielding the operator waits for the load; its resource becomes the dataset
            // UpdateSelectCharacterImage shows.
            yield return m_CharaImageAsset;
            m_currentDataSet = m_CharaImageAsset.resource;
        }

        private bool CheckNewItem(int charaID, UserPossessionData data, CharaCustomizeData chara)
        {
            // The placeholder never shows the mark. The checks below return true at the first
            // category with anything new: head accessories, body, feet, weapons, others, skills,
            // abilities, chat, level bonus, then Shogo.
            if (charaID == CharacterSelect.DUMMY_CHARA_ID)
                return false;

            {
                MasterDataManager scriptable_data = MasterDataManager.GetInstance();
                CharaHeadAccModel model = scriptable_data.CharaHeadAcc;
                CharaHeadAccEquipModel model_equip = scriptable_data.CharaHeadAccEquip;
                var newItems = model.WhereNewPossession(model_equip, data, charaID);
                if (newItems.Count() > 0)
                {
                    return true;
                }
            }

            {
                MasterDataManager scriptable_data = MasterDataManager.GetInstance();
                CharaBodyModel model = scriptable_data.CharaBody;
                CharaBodyEquipModel model_equip = scriptable_data.CharaBodyEquip;
                var newItems = model.WhereNewPossession(model_equip, data, charaID);
                if (newItems.Count() > 0)
                {
                    return true;
                }
            }

            {
                MasterDataManager scriptable_data = MasterDataManager.GetInstance();
                CharaFootModel model = scriptable_data.CharaFoot;
                CharaFootEquipModel model_equip = scriptable_data.CharaFootEquip;
                var newItems = model.WhereNewPossession(model_equip, data, charaID);
                if (newItems.Count() > 0)
                {
                    return true;
                }
            }

            {
                MasterDataManager scriptable_data = MasterDataManager.GetInstance();
                CharaWeaponModel model = scriptable_data.CharaWeapon;
                CharaWeaponEquipModel model_equip = scriptable_data.CharaWeaponEquip;
                var newItems = model.WhereNewPossession(model_equip, data, charaID);
                if (newItems.Count() > 0)
                {
                    return true;
                }
            }

            {
                MasterDataManager scriptable_data = MasterDataManager.GetInstance();
                CharaOthersModel model = scriptable_data.CharaOthers;
                CharaOthersEquipModel model_equip = scriptable_data.CharaOthersEquip;
                var newItems = model.WhereNewPossession(model_equip, data, charaID);
                if (newItems.Count() > 0)
                {
                    return true;
                }
            }

            {
                MasterDataManager scriptable_data = MasterDataManager.GetInstance();
                // Skills here, like Shogo below, are queried without the character ID, so their
                // result is the same for every real character.
                SkillDataModel model = scriptable_data.SkillData;
                var newItems = model.WhereNewPossession(data);
                if (newItems.Count() > 0)
                {
                    return true;
                }
            }

            {
                MasterDataManager scriptable_data = MasterDataManager.GetInstance();
                AbilityModel model = scriptable_data.AbilityData;
                CharaDataParam chara_param = scriptable_data.CharaData.GetCharaData(charaID);
                var newItems = model.WhereNewPossession(data, chara_param);
                if (newItems.Count() > 0)
                {
                    return true;
                }
            }

            {
                MasterDataManager scriptable_data = MasterDataManager.GetInstance();
                ChatDataModel model = scriptable_data.ChatData;
                var newItems = model.WhereNewPossession(data, charaID);
                if (newItems.Count() > 0)
                {
                    return true;
                }
            }

            {
                // レベルアップボーナス
                if (chara.GetLevelBonus(charaID) > 0)
                {
                    // A positive level bonus for this character also lights the mark.
                    return true;
                }
            }

            {
                MasterDataManager scriptable_data = MasterDataManager.GetInstance();
                ShogoModel model = scriptable_data.Shogo;
                var newItems = model.WhereNewPossession(data);
                if (newItems.Count() > 0)
                {
                    return true;
                }
            }

            return false;
        }

        private bool IsSelectableCharacter(int charaId) {
            UJKNET.UjkXrpcModuleTypes.SystemEnableCharacter enableCharacter = SystemDataManager.Instance.EnableCharacter;
            CharaCustomizeData charaCustomizeData = XrpcDataManager.Instance.CharaCustomize;

            // Without system enable data only the player's own unlock counts; with it, a character
            // is selectable when unlocked or system-enabled, and a system disable overrides both,
            // so unlocked but disabled gives false.
            if (enableCharacter == null) {
                return charaCustomizeData.GetUnlock(charaId);
            } else {

                return (charaCustomizeData.GetUnlock(charaId) || enableCharacter.IsEnable(charaId)) &&
                    !enableCharacter.IsDisable(charaId);
            }            
        }

        private bool IsLimitedEnableCharacter(int charaId) {
            UJKNET.UjkXrpcModuleTypes.SystemEnableCharacter enableCharacter = SystemDataManager.Instance.EnableCharacter;
            CharaCustomizeData charaCustomizeData = XrpcDataManager.Instance.CharaCustomize;

            // Limited means the system enables a character the player has not unlocked and does
            // not disable it; with no system data nothing is limited.
            if (enableCharacter == null) {
                return false;
            } else {
                return !charaCustomizeData.GetUnlock(charaId) && enableCharacter.IsEnable(charaId) 
                    && !enableCharacter.IsDisable(charaId);
            }
        }

        void DisplayFirstAnniversaryEvent()
        {
            var systemData = SystemDataManager.Instance;
            // The system event data is looked up by its key string, and the user's progress comes
            // from the matching user event record.
            var syst = systemData.GetEventData<UJKNET.UjkXrpcModuleTypes.SystemEventDataFirstAnniversary>(
                "2312FirstAnniversary");
            var user = XrpcDataManager.Instance.EventData.Event2312FirstAnniversary;

            /* 全員アンロックされてるかチェック */
            bool allUnlocked = true;
            // Placeholder entries are skipped, and the scan stops at the first locked character.
            foreach (var param in m_charaData.param)
            {
                if (param.charaID == DUMMY_CHARA_ID) continue;
                if (XrpcDataManager.Instance.CharaCustomize.GetUnlock(param.charaID) == false)
                {
                    allUnlocked = false;
                    break;
                }
            }

            // Without event data the comment is left as it is; otherwise it shows ONLY_YOCCHAN
            // once the user's count has reached the event maximum, the card is not entered, or
            // every listed character is unlocked, and ALL in any other case.
            if (syst == null) return;
            if (user.getCharaCount >= syst.maxUnlockCharaRemaine || !OBLAZAPlaySession.Instance.isCardEntry || allUnlocked)
            {
                anniversaryComment.Display(CharacterSelectAnniversaryComment.DisplayMode.ONLY_YOCCHAN);
            }
            else
            {
                anniversaryComment.Display(CharacterSelectAnniversaryComment.DisplayMode.ALL);
            }
        }
    }
}
