/*
 * Loads and presents the 3D character model on the customize screen, rendered by a dedicated
 * camera. It listens on the shared UiUpdateEvent. A new character id or a saved effect change
 * reloads the model through a single reused CharacterLoader, while a role change only switches
 * between the Hito and Oni halves of the loaded CharacterModels. While the screen is visible,
 * Update rotates the model from trackball, drag or axis input, and LateUpdate keeps the camera at
 * a fixed offset from the shown model. The chosen role is also written to
 * CustomizeSceneData.CharaRole, which each reload reads back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ChaseGame.UserData;

namespace ChaseGame.Customize
{
    public class CustomizeUICharacterModel : CustomizeUIBase
    {
        [SerializeField]
        private Camera UIPlayerModelCamera;

        /// <summary>
        /// Slot passed to every LoadAsync call.
        /// </summary>
        private readonly CharacterSlot CustomizeModelSlot = CharacterSlot.CUSTOMIZE;
        private CharacterLoader m_characterLoader;
        private CharacterModels m_characterModels;
        private CustomizeConstants.DisplayRole m_currentRole;
        /// <summary>
        /// Starts at -1, so the first ChangeCharacter with any other id triggers a load.
        /// </summary>
        private int currentCharaID = -1;
        /// <summary>
        /// One yaw shared by both models; it survives reloads because the load callback applies it
        /// to the new models.
        /// </summary>
        private Vector3 m_currentEulerAngles = Vector3.zero;
        private bool m_isVisible;

        //カスタマイズシーンからでも使うので必要。
        public bool LoadComplete { get; private set; }

        public override void SetEvent(UiUpdateEvent e)
        {
            m_uiUpdateEvent = e;
            m_uiUpdateEvent.Initialize += OnInitialize;
            m_uiUpdateEvent.ChangeCharacter += OnChangeCharacter;
            m_uiUpdateEvent.DataStoredLocal += OnUpdateData;
            m_uiUpdateEvent.MatchingCustomizeVisible += OnVisible;
        }

        protected override void OnDisable()
        {
            m_uiUpdateEvent.Initialize -= OnInitialize;
            m_uiUpdateEvent.ChangeCharacter -= OnChangeCharacter;
            m_uiUpdateEvent.DataStoredLocal -= OnUpdateData;
            m_uiUpdateEvent.MatchingCustomizeVisible -= OnVisible;

            m_uiUpdateEvent = null;
        }


        private void Awake()
        {
            LoadComplete = false;
            m_isVisible = false;
            // Rotation stays off until OnVisible(true) runs with models present.
            m_CanRotate = false;
        }

        #region MonoBehaviour Message
        // Update is called once per frame
        private void Update()
        {
            if (m_CanRotate)
            {
                // Input is negated, so positive horizontal input lowers the stored yaw.
                RotateModel(-GetRightHorizontal());
            }
        }

        private void LateUpdate()
        {
            // モデルのロードが終わるまで動作しない
            if (LoadComplete)
            {
                // モデルのロードが終わっていないまたは、nullの場合は処理を行わない。
                if (m_characterModels == null ||
                    m_characterModels.HitoModel == null ||
                    m_characterModels.OniModel == null)
                {
                    return;
                }

                // 下記の処理は、カメラの位置を調整するための処理です。
                // モデルの役割が去れば変わるのでその処理です。
                var transform = UIPlayerModelCamera.transform;
                Vector3 modelPos;
                switch (m_currentRole)
                {
                    case CustomizeConstants.DisplayRole.Hito:
                        modelPos = m_characterModels.HitoModel.transform.position;
                        break;

                    case CustomizeConstants.DisplayRole.Oni:
                        modelPos = m_characterModels.OniModel.transform.position;
                        break;

                    default:
                        modelPos = new Vector3(0, 0, 0);
                        break;
                }
                // Example: the Oni model at (2, 0, -3) puts the camera at (2, 0.5, 7); only its
                // position is set, not its rotation.
                transform.position = modelPos + new Vector3(0, 0.5f, 10);
            }
        }


        /// <summary>
        /// シーンの破棄時にモデルを破棄
        /// </summary>
        void OnDestroy()
        {
            m_characterModels?.Dispose();
        }
        #endregion


        #region CharacterModel
        /// <summary>
        /// 初期化
        /// </summary>
        private void OnInitialize(
            int playerID,
            int charaID,
            CustomizeConstants.DisplayRole role,
            CharaCustomizeData charaData,
            UserCustomizeData userCustomize,
            UserPossessionData possessionData
        )
        {
            // With SettingMode.ALL, OnUpdateData starts a load of currentCharaID, which
            // OnChangeCharacter has just set.
            OnChangeCharacter(charaID, role, charaData);
            OnUpdateData(charaData, possessionData, CustomizeConstants.SettingMode.ALL);
        }

        private void OnChangeCharacter(int characterID, CustomizeConstants.DisplayRole role, CharaCustomizeData customize)
        {
            // 一緒じゃなければモデルを変更
            if (characterID != currentCharaID)
            {
                currentCharaID = characterID;
                // The same id causes no reload; only the shown role is switched below.
                StartCoroutine(CoLoadModel(characterID));
            }

            // 元があるスプライトと面を前に向くように回転
            UpdateDispRole(role);
        }

        // データストア。キャラの変更中やこちらのOnChangeCharacterの中に関数呼ぶのは厳禁
        private void OnUpdateData(CharaCustomizeData charaData, UserPossessionData possessionData, CustomizeConstants.SettingMode mode)
        {

            // Effect or ALL reloads the current character with model parameters fetched afresh;
            // other modes leave the model as it is.
            if (mode == CustomizeConstants.SettingMode.Effect || mode == CustomizeConstants.SettingMode.ALL)
            {
                StartCoroutine(CoLoadModel(currentCharaID));
            }
        }

        /// <summary>
        /// 表示の切り替え
        /// </summary>
        private void OnVisible(bool isVisible)
        {
            m_isVisible = isVisible;
            // Every visibility change first faces the models forward at yaw 0.
            FrontRotateModel();
           
            if (isVisible)
            {
                //アイドルモーション再生
                if (m_characterModels != null)
                {
                    CharacterModelsSupport.SetMotion(m_characterModels, "Idle");
                    m_CanRotate = true;
                }
            }
            else
            {
                //通常立ちモーションに切り替え
                if (m_characterModels != null)
                {
                    CharacterModelsSupport.SetMotion(m_characterModels, "Select");
                    m_CanRotate = false;
                }
            }
        }
        #endregion

        #region Method
        private IEnumerator CoLoadModel(int characterID)
        {
            // マスターデータの準備完了まで待つ
            if (m_characterLoader == null)
            {
                // The loader is created once and reused. Every load waits for the loader
                // to become ready.
                m_characterLoader = CharacterLoader.CreateInstance(null);
            }
            // Every load waits here, even when the loader is already ready.
            yield return m_characterLoader.CoWaitForReady();

            // モデルそのものの設定
            var modelParameter = XrpcDataManager.Instance.CharaCustomize.GetModelParameter(characterID);

            // Held false during the load, which pauses camera placement in LateUpdate and makes
            // the WaitUntil below wait for the callback.
            LoadComplete = false;

            // モデルのロード
            m_characterLoader.LoadAsync(CustomizeModelSlot, characterID, modelParameter, (model) =>
            {
                // The loader may hand back the instance already held, and disposing it then would
                // destroy the model being kept.
                if (model != m_characterModels)
                {
                    m_characterModels?.Dispose();
                }

                m_characterModels = model;

                CharacterModelsSupport.ChangeLayer(m_characterModels, "UIPlayerModel");

                // Only the Oni model is searched for the ground adjuster.
                var springGround = m_characterModels.OniModel.GetComponentInChildren<CharacterSpringBoneGroundAdjuster>();
                if (springGround != null)
                {
                    springGround.enabled = false;
                }

                // Carries the current yaw onto the new models so a reload keeps the player's
                // rotation.
                model.HitoModel.transform.localEulerAngles = m_currentEulerAngles;
                model.OniModel.transform.localEulerAngles = m_currentEulerAngles;

                // Restores the last chosen role from CustomizeSceneData.CharaRole, which
                // UpdateDispRole keeps current; this also calls OnVisible.
                UpdateDispRole(CustomizeSceneData.CharaRole);

                LoadComplete = true;
            });

            yield return new WaitUntil(() => LoadComplete);

            // 1Flame待った後OnVisible呼出
            yield return null;
            // Reapplies the idle or select motion and the rotation permission to the freshly
            // loaded models.
            OnVisible(m_isVisible);
        }


        /// <summary>
        /// モデルをhitoかOniに切り替える。
        /// </summary>
        /// <param name="role">切り替え後のモデルの役割</param>
        public void UpdateDispRole(CustomizeConstants.DisplayRole role)
        {
            // 実際に、hito/oniを切り替える
            if (m_characterModels != null)
            {
                CharacterModelsSupport.Activate(m_characterModels, role.ConvertGameRole(), false);
            }

            // 保存。
            CustomizeSceneData.CharaRole = role;
            m_currentRole = role;

            // OnVisible resets the yaw to 0 through FrontRotateModel, so each role switch faces
            // the model forward.
            OnVisible(m_isVisible);
        }


        /// <summary>
        /// モデルを回転
        /// </summary>
        private void RotateModel(float inputVal)
        {
            if (m_characterModels == null ||
                m_characterModels.HitoModel == null ||
                m_characterModels.OniModel == null)
            {
                return;
            }

            // 現在の役割側のモデルが回る
            GameObject activeModel = null;
            GameObject subModel = null;
            switch (m_currentRole)
            {
                case CustomizeConstants.DisplayRole.Hito:
                    activeModel = m_characterModels.HitoModel;
                    subModel = m_characterModels.OniModel;
                    break;
                case CustomizeConstants.DisplayRole.Oni:
                    activeModel = m_characterModels.OniModel;
                    subModel = m_characterModels.HitoModel;
                    break;

                default:
                    break;
            }

            if (activeModel != null)
            {
                // 初期位置にしてずれを直す。
                activeModel.transform.localEulerAngles = m_currentEulerAngles;
                subModel.transform.localEulerAngles = m_currentEulerAngles;

                // inputVal分の値を足して回転。 
                m_currentEulerAngles = activeModel.transform.localEulerAngles;
                m_currentEulerAngles.y += inputVal;
            }
        }

        /// <summary>
        /// モデルを前を向く方向に回転
        /// スプライト合わせる用
        /// </summary>
        private void FrontRotateModel()
        {
            // Zeroing first means RotateModel(0) applies 0 at once and leaves the stored yaw at 0,
            // keeping the other axes.
            m_currentEulerAngles.y = 0;
            RotateModel(0);
        }
        #endregion

        #region Rotate関係
        private bool m_CanRotate;
        /// <summary>
        /// Trackball divisor; for example a raw value of 16 gives 2 before negation.
        /// </summary>
        private const float TRACKBALL_RATE = 8f;
        private const float DRAG_RATE = 1f;
        private bool nowDragging = false;
        private float dragStartPosX = 0f;
        public float GetRightHorizontal()
        {
            //ドラッグ中
            if (nowDragging)
            {
                // Delta since the last call, after which the start is moved up; for example mouse
                // x going from 100 to 112 gives 12.
                var diffValue = (Input.mousePosition.x - dragStartPosX) * DRAG_RATE;
                dragStartPosX = Input.mousePosition.x;
                return diffValue;
            }
            //アーケードトラックボールの場合
            else if (IsArcadeButton())
            {
                return (float)UJKIO.GetInt(IntInputType.TRACK_BALL_X) / TRACKBALL_RATE;
            }
            //キーボードの場合
            else
            {
                return Input.GetAxis(KeyConfig.HorizontalRightKeyAxisName) * 2;
            }
        }
        private bool IsArcadeButton()
        {
            return true;
        }
        public void OnBeginDrag()
        {
            // Drag input overrides the other sources until OnEndDrag clears the flag.
            nowDragging = true;
            dragStartPosX = Input.mousePosition.x;
        }
        public void OnEndDrag()
        {
            nowDragging = false;
        }
        #endregion

        #region Extensions

        public void SetLayer(CharacterModels model, int layer)
        {
            // A null model is ignored. Otherwise the layer is set on the Hito model's parent and
            // on every child under it, which requires HitoModel to have a parent.
            if (model != null)
            {
                var parent = model.HitoModel.transform.parent.gameObject;
                parent.layer = layer;
                foreach (Transform child in parent.transform)
                {
                    child.gameObject.SetLayerRecursively(layer);
                }
            }
        }
        #endregion

    }

}
