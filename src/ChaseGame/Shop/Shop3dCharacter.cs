/*
 * Shows a rotatable 3D preview of the selected character in the shop. Start reads the selected
 * character id and its saved customize parameters, makes sure a CharacterLoader is ready, and
 * CoLoadModel loads a pair of models (HitoModel and OniModel) into the preview slot. The load
 * callback disposes the old pair, applies the shared rotation, and shows the model for
 * m_characterRole. Each frame, Update turns drag or trackball input into a Y rotation applied to
 * both models, and LateUpdate moves the camera onto the shown model. UpdateDressup tries items on
 * a copy of the parameters, and LoadComplete gates the camera and emotes while a load is pending.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;

namespace ChaseGame.Shop
{
    public class Shop3dCharacter : MonoBehaviour
    {
        [SerializeField] private Camera UIPlayerModelCamera;
        
        public bool LoadComplete { get; private set; }

        private CharacterLoader m_characterLoader = null;
        private CharacterModels m_characterModels = null;
        
        /// <summary>
        /// Degrees per pixel of mouse drag: a 12-pixel drag in one frame turns the model 12
        /// degrees.
        /// </summary>
        const float DRAG_RATE = 1f;
        /// <summary>
        /// Trackball counts are divided by this: 16 counts give 2 degrees.
        /// </summary>
        const float TRACKBALL_RATE = 8f;
        
        private bool nowDragging = false;
        private float dragStartPosX;
        
        /// <summary>
        /// Every load in this class goes into this one slot.
        /// </summary>
        private readonly CharacterSlot PreviewModelSlot = CharacterSlot.PreviewModelAsset;

        /// <summary>
        /// Which of the two loaded models is shown, rotated and followed by the camera.
        /// </summary>
        public CharaEquipRole m_characterRole { get; private set; } = CharaEquipRole.HITO;
        public int currentCharaID { get; private set; } = -1;

        /// <summary>
        /// Shared rotation kept across reloads, so a newly loaded model appears at the angle the
        /// old one had.
        /// </summary>
        private Vector3 m_currentEulerAngles = Vector3.zero;
        private CharacterModelCustomize charaCustomize;
        IEnumerator Start()
        {
            currentCharaID = UserData.XrpcDataManager.Instance.UserCustomize.SelectCharacterID;

            // The loader may be created here or in CoLoadModel, whichever runs first; it must be
            // ready before LoadAsync is called.
            if (m_characterLoader == null)
            {
                m_characterLoader = CharacterLoader.CreateInstance(null);
                yield return m_characterLoader.CoWaitForReady();
            }
            charaCustomize = UserData.XrpcDataManager.Instance.CharaCustomize.GetModelParameter(currentCharaID);
            yield return StartCoroutine(CoLoadModel(currentCharaID, charaCustomize));
        }

        IEnumerator CoLoadModel(int characterID, CharacterModelCustomize modelParam)
        {
            // Cleared so LateUpdate and PlayEmote skip the old model until the load callback sets
            // it true. The coroutine does not wait on that callback, so callers that need the
            // model must check LoadComplete rather than the coroutine finishing.
            LoadComplete = false;
            
            if (m_characterLoader == null)
            {
                m_characterLoader = CharacterLoader.CreateInstance(null);
                yield return m_characterLoader.CoWaitForReady();
            }

            m_characterLoader.LoadAsync(PreviewModelSlot, characterID, modelParam, model =>
            {
                // The loader can hand back the same models object; it is disposed only when
                // replaced, so the live models are never disposed.
                if (model != m_characterModels)
                {
                    m_characterModels?.Dispose();
                }
                m_characterModels = model;

                model.HitoModel.transform.localEulerAngles = m_currentEulerAngles;
                model.OniModel.transform.localEulerAngles  = m_currentEulerAngles;

                // The new pair has to be told again which model to show; the current role is
                // reapplied.
                UpdateDispRole(m_characterRole);
                
                LoadComplete = true;
            });
        }

        /// <summary>
        /// Reloads the character and parameters saved in user data, dropping any tried-on items
        /// left from UpdateDressup.
        /// </summary>
        public IEnumerator Reset3dChara()
        {
            currentCharaID = UserData.XrpcDataManager.Instance.UserCustomize.SelectCharacterID;

            charaCustomize = UserData.XrpcDataManager.Instance.CharaCustomize.GetModelParameter(currentCharaID);
            
            yield return StartCoroutine(CoLoadModel(currentCharaID, charaCustomize));
        }

        public IEnumerator UpdateDressup(string id, ShopConstants.TargetDressParts target, CharaEquipRole role)
        {

            // Works on a clone so the saved parameters are untouched; charaCustomize is replaced
            // only after the load is started, and later try-ons then stack on it, e.g. a head item
            // and then a body item both stay on.
            var tmp = charaCustomize.Clone();
            switch (target)
            {
                case ShopConstants.TargetDressParts.HEAD:

                    if (role == CharaEquipRole.HITO)
                    {
                        tmp.idHitoHeadAcc = id;

                    }
                    else
                    {
                        tmp.idOniHeadAcc = id;
                    }

                    break;
                case ShopConstants.TargetDressParts.BODY:
                    if (role == CharaEquipRole.HITO)
                    {
                        tmp.idHitoBody = id;
                    }
                    else
                    {
                        tmp.idOniBody = id;
                    }

                    break;
                case ShopConstants.TargetDressParts.FOOT:

                    if (role == CharaEquipRole.HITO)
                    {
                        tmp.idHitoShoes = id;
                    }
                    else
                    {
                        tmp.idOniShoes = id;
                    }

                    break;
                case ShopConstants.TargetDressParts.WEAPON:

                    // Only the KJ role has a weapon slot; a WEAPON item with any other role leaves
                    // the parameters as they are.
                    if (role == CharaEquipRole.KJ)
                    {
                        tmp.idOniWeapon = id;
                    }

                    break;
                case ShopConstants.TargetDressParts.OTHERS:
                    switch (role)
                    {
                        case CharaEquipRole.HITO:
                            tmp.idHitoOthers = id;
                            break;
                        case CharaEquipRole.KJ:
                            tmp.idOniOthers = id;
                            break;
                        // A UNIV item goes onto whichever model is shown; with any other shown
                        // role nothing is changed.
                        case CharaEquipRole.UNIV:
                            if (m_characterRole == CharaEquipRole.HITO)
                            {
                                tmp.idHitoOthers = id;
                            }else if (m_characterRole == CharaEquipRole.KJ)
                            {
                                tmp.idOniOthers = id;
                            }
                            break;
                    }
                    break;
            }

            yield return StartCoroutine(CoLoadModel(currentCharaID, tmp));
            charaCustomize = tmp;
        }

        private void UpdateDispRole(CharaEquipRole role)
        {
            if (m_characterModels != null)
            {
                CharacterModelsSupport.Activate(m_characterModels, CharaEquipRoleUtil.ConvertGameRole(role));
            }
            m_characterRole = role;
        }

        private void Update()
        {
            // The sign is flipped: input of +10 gives -10 degrees.
            RotateModel(-GetRightHorizontal());
        }
        private void RotateModel(float inputVal)
        {
            GameObject selectedCharacter = null;
            GameObject otherCharacter = null;
            if (m_characterModels == null || m_characterModels.HitoModel == null || m_characterModels.OniModel == null)
            {
                return;
            }

            // Roles other than HITO and KJ leave selectedCharacter null, and the rotation step is
            // skipped.
            switch (m_characterRole)
            {
                case CharaEquipRole.HITO:
                    selectedCharacter = m_characterModels.HitoModel;
                    otherCharacter = m_characterModels.OniModel;
                    break;
                case CharaEquipRole.KJ:
                    selectedCharacter = m_characterModels.OniModel;
                    otherCharacter = m_characterModels.HitoModel;
                    break;
            }

            if (selectedCharacter != null)
            {
                // Both models get the same angle so switching role keeps the orientation; the
                // stored angle is then read back and the input is added, which takes effect on the
                // next frame's call.
                selectedCharacter.transform.localEulerAngles = m_currentEulerAngles;
                otherCharacter.transform.localEulerAngles = m_currentEulerAngles;
                m_currentEulerAngles = selectedCharacter.transform.localEulerAngles;
                m_currentEulerAngles.y += inputVal;
            }
        }
        private void LateUpdate()
        {
            // カメラに操作中のキャラが映るように調整
            if (LoadComplete)
            {
                if (m_characterModels == null || m_characterModels.HitoModel == null || m_characterModels.OniModel == null)
                {
                    return;
                }
                var cameraTransform = UIPlayerModelCamera.transform;

                Vector3 characterPos;
                switch (m_characterRole)
                {
                    case CharaEquipRole.HITO:
                        characterPos = m_characterModels.HitoModel.transform.position;
                        break;
                    case CharaEquipRole.KJ:
                        characterPos = m_characterModels.OniModel.transform.position;
                        break;
                    default:
                        characterPos = new Vector3(0f, 0f, 0f);
                        break;
                }
                // The camera sits 0.5 units above and 10 units along +Z from the shown model; for
                // other roles it is placed relative to the origin.
                cameraTransform.position = characterPos + new Vector3(0f, 0.5f, 10f);
            }
        }
        private void OnDestroy()
        {
            m_characterModels?.Dispose();
        }
        public float GetRightHorizontal()
        {
            if (nowDragging)
            {
                // Returns only the movement since the last frame by moving the start point each
                // call: the mouse going from 100 to 112 returns 12, then 0 if it stays.
                float ret = (Input.mousePosition.x - dragStartPosX) * DRAG_RATE;
                dragStartPosX = Input.mousePosition.x;
                return ret;
            }
            if (IsArcadeButton())
            {
                // Trackball input is used whenever no drag is in progress.
                return UJKIO.GetInt(IntInputType.Trackball1_X) / TRACKBALL_RATE;
            }
            return Input.GetAxis(KeyConfig.HorizontalRightKeyAxisName) * 2f;
        }
        private bool IsArcadeButton()
        {
            return true;
        }

        /// <summary>
        /// Begins a drag at the current mouse x; until OnEndDrag, GetRightHorizontal reads the
        /// mouse instead of the trackball.
        /// </summary>
        public void OnBeginDrag()
        {
            nowDragging = true;
            dragStartPosX = Input.mousePosition.x;
        }

        public void OnEndDrag()
        {
            nowDragging = false;
        }


        /// <summary>開発用 キャラ人鬼切り替え</summary>
        public void ChangeCharacterRole()
        {
            // 操作キャラを人=>鬼、鬼=>人に変える
            switch (m_characterRole)
            {
                // Same character, so OnChangeCharacter reloads its saved parameters from user data
                // and shows the other role.
                case CharaEquipRole.HITO:
                    // 現在人=>キャラは鬼
                    OnChangeCharacter(currentCharaID, CharaEquipRole.KJ);
                    break;

                case CharaEquipRole.KJ:
                    // 現在鬼=>キャラは人
                    OnChangeCharacter(currentCharaID, CharaEquipRole.HITO);
                    break;
            }
        }

        /// <summary>
        /// 強制的に3Dを変える
        /// </summary>
        /// <param name="charaId"></param>
        public void ForceChangeChara(int charaId)
        {
            // The id is set first, so OnChangeCharacter sees no change and takes the reload path,
            // fetching this character's saved parameters and showing the HITO role.
            currentCharaID = charaId;
            OnChangeCharacter(charaId, CharaEquipRole.HITO);
        }
        
        void OnChangeCharacter(int characterID, CharaEquipRole role)
        {
            // A different id is loaded with the current charaCustomize as it stands; only the
            // same-id path fetches parameters from user data.
            if (characterID != currentCharaID)
            {
                currentCharaID = characterID;
                StartCoroutine(CoLoadModel(characterID, charaCustomize));
            }
            else
            {
                charaCustomize = UserData.XrpcDataManager.Instance.CharaCustomize.GetModelParameter(currentCharaID);
                
                StartCoroutine(CoLoadModel(currentCharaID, charaCustomize));
            }
            // The role is set at once, before the load callback, which applies it again to the new
            // models.
            UpdateDispRole(role);
        }
        
        /// <summary>
        /// Returns the model for the given role, or null for roles other than HITO and KJ.
        /// </summary>
        GameObject SetCurrentGameObj(CharaEquipRole role)
        {
            switch (role)
            {
                case CharaEquipRole.HITO:
                    return m_characterModels.HitoModel;
                case CharaEquipRole.KJ:
                    return m_characterModels.OniModel;
            }

            return null;
        }

        public void PlayEmote(int emoteId)
        {
            if (LoadComplete)
            {
                GameObject target = SetCurrentGameObj(m_characterRole);
                // The emote component is looked up on the shown model each call, so it follows
                // role switches and reloads.
                PlayerCharaEmote emoteManager = target?.GetComponent<PlayerCharaEmote>();
                if (target != null)
                {
                    emoteManager.PlayEmote(emoteId);
                }
            }
        }
    }
}
