/*
 * Shows one character's 3D model in a UI preview, lets the player turn it, and reloads it to
 * preview a traded item. Init creates the CharacterLoader once and loads the model with the
 * character's saved customization. Change3dModel checks the item against master data for this
 * character and role, then either plays an emote or reloads the model with a cloned customization
 * that carries the item. Every load goes through CoLoadModel, which clears LoadComplete, swaps in
 * the new CharacterModels, reapplies the shared rotation and activates the current role. Each
 * frame Update turns the models from input, and LateUpdate makes the camera follow the active
 * model.
 */
using ChaseGame;
using ChaseGame.UserData;
using System.Collections;
using UnityEngine;

/// <summary>
/// 管理できてる情報
/// ・プレイヤートリレーション
/// ・キャラの性別
/// ・キャラの装備数
/// ・装備情報
/// ・キャラクターの役
/// </summary>
public class Preview3DModel : MonoBehaviour
{
    [SerializeField] private Camera UIPlayerModelCamera;
    [SerializeField] private Animator m_NoPreviewAnim;
    public bool LoadComplete { get; private set; } = false;
    
    /// <summary>
    /// Created lazily by Init or CoLoadModel and kept for the component's lifetime; both paths wait
    /// for CoWaitForReady before the loader is used.
    /// </summary>
    private CharacterLoader m_characterLoader;
    /// <summary>
    /// Holds both the Hito and Oni models. It is replaced and disposed only inside the load
    /// callback.
    /// </summary>
    private CharacterModels m_characterModels;
    /// <summary>
    /// Selects which of the two models is rotated, followed by the camera, dressed and used for
    /// emotes. Init, UpdateDispRole and ChangeCharacterRole write it.
    /// </summary>
    private CharaEquipRole m_CharacterRole = CharaEquipRole.Hito;
    readonly CharacterSlot PreviewModelSlot = CharacterSlot.HitoUI;
    // キャラクターID
    private int currentCharaID = -1;

    const float DRAG_RATE = 1; // ドラッグによる回転の1フレームあたりの角度
    const float TRACKBALL_RATE = 8; // 十字キーによる回転の1フレームあたりの角度
    bool nowDragging = false;
    float dragStartPosX; // ドラッグ開始位置(x座標)
    
    // キャラクターのEulerAngles
    private Vector3 m_currentEulerAngles = Vector3.zero;
    /// <summary>
    /// Customization that the next load starts from. UpdateDressup replaces it with its edited
    /// clone, so successive previews stack. OnChangeCharacter reloads it from the saved data.
    /// </summary>
    private CharacterModelCustomize charaCustomize;

    /// <summary>
    /// Callers can yield on this coroutine. It returns once the load has been requested, so
    /// LoadComplete may still be false and must be checked separately.
    /// </summary>
    public IEnumerator Init(int characterId, CharaEquipRole characterRole = CharaEquipRole.Hito)
    {
        m_CharacterRole = characterRole;
        currentCharaID = characterId;
        if (m_characterLoader == null)
        {
            m_characterLoader = CharacterLoader.CreateInstance(null);
            yield return m_characterLoader.CoWaitForReady();
        }

        // Starts from the character's saved customization, so any item previewed earlier is
        // dropped.
        charaCustomize = XrpcDataManager.Instance.CharaCustomize.GetModelParameter(currentCharaID);
        yield return StartCoroutine(CoLoadModel(currentCharaID, charaCustomize));
    }

    /// <summary>
    /// アイテム交換でアイテムが交換された時3D更新
    /// </summary>
    /// <param name="tradeItemData"></param>
    public void Change3dModel(TradeItemData tradeItemData)
    {
        // 装備してる場合の表示はOutのみ
        if (CheckEquip(tradeItemData.GetItemId()))
        {

            // Animator triggers stay set until they are consumed, so the opposite trigger is reset
            // to stop a pending "in" from playing after "out".
            m_NoPreviewAnim.SetTrigger("out");
            m_NoPreviewAnim.ResetTrigger("in");

            // Emotes need no reload. They play on the already loaded model and skip the dress-up
            // path.
            if (BaseID.GetCategory(tradeItemData.GetItemId()) == ItemCategory.Emote)
            {
                PlayEmote(BaseID.GetItemIdNo(tradeItemData.GetItemId()));
                return;
            }

            StartCoroutine(UpdateDressup(tradeItemData.GetItemId()));
        }
        // 装備ではない場合の表示はInのみ
        else
        {

            // An item that cannot be worn only shows the no-preview animation, and the current
            // model stays as it is.
            m_NoPreviewAnim.SetTrigger("in");
            m_NoPreviewAnim.ResetTrigger("out");
        }
    }

    /// <summary>
    /// 装備しているかをキャラ別でカテゴリーごと違うのでそれぞれカテゴリー別で直打ちしてある
    /// アイテムのマスターデータとの参照の為それぞれのCsvManager使っている
    /// </summary>
    /// <param name="itemId"></param>
    /// <returns>装備できるならtrue</returns>
    private bool CheckEquip(string itemId)
    {
        // Each wearable category follows the same chain: find the item row, find its series' equip
        // row, check that this character can wear it, then check the role. For example, a body
        // whose equip row has hitoOni Both passes for either role, while one marked Oni fails
        // while the Hito model is shown.
        var dataManager = MasterDataManager.LoadMasterData();
        var category = BaseID.GetCategory(itemId);

        if (category == ItemCategory.Body)
        {
            var bodyData = dataManager.CharaBody.FindById(itemId);
            var bodyEquip = dataManager.CharaBodyEquip.Find(bodyData.seriesId);
            if (bodyEquip.isEquipChara(currentCharaID))
            {
                if (bodyEquip.hitoOni == m_CharacterRole || bodyEquip.hitoOni == CharaEquipRole.Both)
                {
                    return true;
                }
            }
            return false;
        }

        if (category == ItemCategory.HeadAcc)
        {
            var headAccData = dataManager.CharaHeadAcc.FindById(itemId);
            var headAccEquip = dataManager.CharaHeadAccEquip.Find(headAccData.seriesId);
            if (headAccEquip.isEquipChara(currentCharaID))
            {
                if (headAccEquip.hitoOni == m_CharacterRole || headAccEquip.hitoOni == CharaEquipRole.Both)
                {
                    return true;
                }
            }
            return false;
        }

        if (category == ItemCategory.Shoes)
        {
            var shoesData = dataManager.CharaFoot.FindById(itemId);
            var shoesEquip = dataManager.CharaFootEquip.Find(shoesData.seriesId);
            if (shoesEquip.isEquipChara(currentCharaID))
            {
                if (shoesEquip.hitoOni == m_CharacterRole || shoesEquip.hitoOni == CharaEquipRole.Both)
                {
                    return true;
                }
            }
            return false;
        }

        if (category == ItemCategory.Others)
        {
            var othersData = dataManager.CharaOthers.FindById(itemId);
            var othersEquip = dataManager.CharaOthersEquip.Find(othersData.seriesId);
            if (othersEquip.isEquipChara(currentCharaID))
            {
                if (othersEquip.hitoOni == m_CharacterRole || othersEquip.hitoOni == CharaEquipRole.Both)
                {
                    return true;
                }
            }
            return false;
        }

        if (category == ItemCategory.Weapon)
        {
            var weaponData = dataManager.CharaWeapon.FindById(itemId);
            var weaponEquip = dataManager.CharaWeaponEquip.Find(weaponData.seriesId);
            if (weaponEquip.isEquipChara(currentCharaID))
            {
                // Weapons ignore hitoOni and pass only while the role is Oni, matching
                // UpdateDressup, which sets only idOniWeapon.
                if (CharaEquipRole.Oni == m_CharacterRole)
                {
                    return true;
                }
            }
            return false;
        }

        // Any other category, such as Emote, counts as equippable, and that is what sends emotes
        // to PlayEmote.
        return true;
    }

    /// <summary>
    /// characterIDのモデルを取得しPreview3DModelSlotに生成
    /// </summary>
    /// <param name="characterID"></param>
    /// <returns></returns>
    IEnumerator CoLoadModel(int characterID, CharacterModelCustomize modelParam)
    {
        // Cleared first so that LateUpdate and PlayEmote skip the models until the callback below
        // finishes.
        LoadComplete = false;

        if (m_characterLoader == null)
        {
            m_characterLoader = CharacterLoader.CreateInstance(null);
            yield return m_characterLoader.CoWaitForReady();
        }
        
        // LoadComplete returns to true only inside this callback.
        m_characterLoader.LoadAsync(PreviewModelSlot, characterID, modelParam, model =>
        {
            //  読み込みなおしたときに古いのを削除
            if (model != m_characterModels)
            {
                if (m_characterModels != null)
                {
                    m_characterModels.Dispose();
                    m_characterModels = null;
                }
            }
            

            //  取り出すのと生成したものを差し替え
            m_characterModels = model;
            CharacterModelsSupport.ChangeLayer(m_characterModels, "UIPlayerModel");

            // Both models get the stored angles, so a reload or a role switch keeps the facing the
            // player chose.
            model.HitoModel.transform.localEulerAngles = m_currentEulerAngles;
            model.OniModel.transform.localEulerAngles = m_currentEulerAngles;
            // 役で変わる部分
            UpdateDispRole(m_CharacterRole);

            LoadComplete = true;
        });
    }
    
    private void UpdateDispRole(CharaEquipRole role)
    {
        // Local copy so the null check and the Activate call use the same reference. When no model
        // is loaded yet, only the role field changes.
        var characterModels = m_characterModels;
        if (characterModels != null)
        {
            CharacterModelsSupport.Activate(characterModels,
                CharaEquipRoleUtil.ConvertGameRole(role), false);
        }

        // Written after activation. The load callback calls this method with the field's own value
        // to reapply it to new models.
        m_CharacterRole = role;
    }

    /// <summary>
    /// キャラクター着せ替え
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    IEnumerator UpdateDressup(string id)
    {
        // Works on a clone so charaCustomize is replaced only after the load has been requested
        // with the edited values.
        CharacterModelCustomize tmp = charaCustomize.Clone();

        switch (BaseID.GetCategory(id))
        {
            // The item replaces the slot of the role currently shown. For example, a head
            // accessory previewed while the role is Oni sets idOniHeadAcc, and the Hito one is
            // left as it was.
            case ItemCategory.HeadAcc: // 頭装備
                if (m_CharacterRole == CharaEquipRole.Hito)
                {
                    tmp.idHitoHeadAcc = id;
                }
                else
                {
                    tmp.idOniHeadAcc = id;
                }
                break;
            case ItemCategory.Body: // ボディ
                if (m_CharacterRole == CharaEquipRole.Hito)
                {
                    tmp.idHitoBody = id;
                }
                else
                {
                    tmp.idOniBody = id;
                }
                break;
            case ItemCategory.Shoes: // 靴
                if (m_CharacterRole == CharaEquipRole.Hito)
                {
                    tmp.idHitoShoes = id;
                }
                else
                {
                    tmp.idOniShoes = id;
                }
                break;
            case ItemCategory.Weapon: // 武器
                // While the role is Hito a weapon changes nothing, and the model is reloaded with
                // unchanged parameters.
                if (m_CharacterRole == CharaEquipRole.Oni)
                {
                    tmp.idOniWeapon = id;
                }
                break;
            case ItemCategory.Others: // その他
                switch (m_CharacterRole)
                {
                    case CharaEquipRole.Hito:
                        tmp.idHitoOthers = id;
                        break;
                    case CharaEquipRole.Oni:
                        tmp.idOniOthers = id;
                        break;
                    case CharaEquipRole.Both:
                        if (m_CharacterRole == CharaEquipRole.Hito)
                        {
                            tmp.idHitoOthers = id;
                        }
                        else if (m_CharacterRole == CharaEquipRole.Oni)
                        {
                            tmp.idOniOthers = id;
                        }
                        break;
                    default:
                        // A role outside Hito, Oni and Both ends the coroutine with no reload and
                        // no change to charaCustomize.
                        yield break;
                }
                break;
        }

        // Categories not handled in the switch fall through here too, and the model reloads with
        // the parameters unchanged.
        yield return StartCoroutine(CoLoadModel(currentCharaID, tmp));
        charaCustomize = tmp;
    }



    /// <summary>
    /// The input is negated before rotating. For example, a drag delta of +12 lowers the stored y
    /// angle by 12.
    /// </summary>
    private void Update()
    {
        //  ドラッグが使用できないカスタマイズ状態の時は
        RotateModel(-GetRightHorizontal());
    }

    /// <summary>
    /// The new angle is stored and is applied to the models at the start of the next call. The
    /// read-back below is there because Unity returns localEulerAngles normalized to 0–360, so the
    /// stored y stays in that range. For example, a y of -5 is read back as 355.
    /// </summary>
    private void RotateModel(float inputVal)
    {
        GameObject modelGameObj = null;
        GameObject notModelGameObj = null;

        //  モデルの状態がおかしい時は処理を行わない
        if (m_characterModels == null ||
            m_characterModels.HitoModel == null || m_characterModels.OniModel == null)
            return;

        //  役を判定
        switch (m_CharacterRole)
        {
            //  二人読み込み
            case CharaEquipRole.Hito:
                // Both roles set the pair, and other roles leave modelGameObj null, so the null
                // check below also skips roles that are neither Hito nor Oni.
                modelGameObj = m_characterModels.HitoModel;
                notModelGameObj = m_characterModels.OniModel;
                break;
            case CharaEquipRole.Oni:
                modelGameObj = m_characterModels.OniModel;
                notModelGameObj = m_characterModels.HitoModel;
                break;
        }
        
        if (modelGameObj != null)
        {
            // Both models get the same angles so the hidden one matches when the role is switched.
            modelGameObj.transform.localEulerAngles = m_currentEulerAngles;
            notModelGameObj.transform.localEulerAngles = m_currentEulerAngles;
            
            m_currentEulerAngles = modelGameObj.transform.localEulerAngles;
            m_currentEulerAngles.y += inputVal;
        }
    }

    /// <summary>
    /// Runs after Update, so the camera follows the position for this frame.
    /// </summary>
    private void LateUpdate()
    {
        
        //  HACK: ロードが完了するまではスキップ（途中でページを移動するとnullやColliderが消失しているため）
        if (LoadComplete)
        {
            //  モデルの状態がおかしい時は処理を行わない
            if (m_characterModels == null ||
                m_characterModels.HitoModel == null || m_characterModels.OniModel == null)
                return;
        
            //  カメラを調整
            var cameraTransform = UIPlayerModelCamera.transform;
        
            //  調整用変数
            Vector3 pos;
        
            
            //  役を判定
            switch (m_CharacterRole)
            {
                //  二人読み込み
                case CharaEquipRole.Hito:
                    pos = m_characterModels.HitoModel.transform.position;
                    break;
                case CharaEquipRole.Oni:
                    pos = m_characterModels.OniModel.transform.position;
                    break;
                
                default:
                    pos = new Vector3(0f, 0f, 0f);
                    break;
            }
        
            // The camera keeps a fixed offset from the model's position. For example, a model at
            // (2, 0, 0) puts the camera at (2, 0.5, 10). Any other role places it relative to the
            // origin.
            cameraTransform.position = pos + new Vector3(0f, 0.5f, 10f);
        }
    }

    private void OnDestroy()
    {
        m_characterModels?.Dispose();
    }

    public float GetRightHorizontal()
    {
        float input = 0;

        if (nowDragging)
        {
            // dragStartPosX moves to the current mouse x on every frame, so the value is the
            // per-frame delta rather than the distance since the drag began. For example, the
            // mouse moving from 100 to 112 gives 12.
            input = (Input.mousePosition.x - dragStartPosX) * DRAG_RATE;
            dragStartPosX = Input.mousePosition.x;
        }
        else if(IsArcadeButton())
        {
            // TRACKBALL_RATE is a float, so the integer input is divided as a float. For example,
            // 20 gives 2.5.
            input = UJKIO.GetInt(IntInputType.HorizontalRight) / TRACKBALL_RATE;
        }
        else
        {
            input = Input.GetAxis(KeyConfig.HorizontalRightKeyAxisName) * 2;
        }

        return input;
    }
    private bool IsArcadeButton()
    {
        return true;
    }

    public void OnBeginDrag()
    {
        nowDragging = true;
        // Starting from the current x makes the delta zero on the first frame of the drag.
        dragStartPosX = Input.mousePosition.x;
    }

    public void OnEndDrag()
    {
        nowDragging = false;
    }

    /// <summary>
    /// 登場キャラクターを変更します。
    /// </summary>
    public void ChangeCharacterRole()
    {
        // Toggles between Hito and Oni. Any other role leaves the preview unchanged.
        switch (m_CharacterRole)
        {
            case CharaEquipRole.Hito:
                OnChangeCharacter(currentCharaID, CharaEquipRole.Oni);
                break;
            case CharaEquipRole.Oni:
                OnChangeCharacter(currentCharaID, CharaEquipRole.Hito);
                break;
        }
    }

    private void OnChangeCharacter(int characterID, CharaEquipRole role)
    {
        //  キャラクターが同じでない場合
        if (characterID != currentCharaID)
        {
            currentCharaID = characterID;
            //  モデルを読み込み
            StartCoroutine(CoLoadModel(characterID, charaCustomize));
        }
        else
        {
            // Re-reads the saved customization for the character, so any dressed-up preview is
            // replaced by what the player owns.
            charaCustomize = XrpcDataManager.Instance.CharaCustomize.GetModelParameter(currentCharaID);
            //  モデルを読み込み
            StartCoroutine(CoLoadModel(currentCharaID, charaCustomize));
        }

        // Runs after the load has started. Whether the load callback runs before or after this
        // line, the new role ends up on the models that are shown.
        UpdateDispRole(role);
    }
    /// <summary>
    /// Requires m_characterModels to be set. PlayEmote calls it only after LoadComplete. Both and
    /// other roles return null.
    /// </summary>
    private GameObject SetCurrentGameObj(CharaEquipRole role)
    {
        switch (role)
        {
            case CharaEquipRole.Hito:
                return m_characterModels.HitoModel;
            case CharaEquipRole.Oni:
                return m_characterModels.OniModel;
            default:
                return null;
        }
    }
    private void PlayEmote(int emoteId)
    {
        // Emotes requested before the load callback has run are dropped and are not queued.
        if (LoadComplete)
        {
            var show = SetCurrentGameObj(m_CharacterRole);
            var emote = show?.GetComponent<PlayerCharaEmote>();
            if (show != null)
            {
                emote.PlayEmote(emoteId, null);
            }
        }
    }
}
