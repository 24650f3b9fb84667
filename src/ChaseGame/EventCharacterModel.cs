using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame
{
    /// <summary>
    /// A preview of one character for trying on outfits. It holds a runner (HOSYU) model and a
    /// chaser (TSUIKYU) model and shows the one for the active role.
    /// </summary>
    internal class EventCharacterModel : MonoBehaviour
    {
        readonly CharacterSlot PreviewModelSlot = CharacterSlot.EventUI;

        const int DEFAULT_EMOTE_ID = 1;

        CharacterLoader CharacterLoader;
        CharacterModels CharacterModels;
        CharacterModelCustomize DefaultCustomize;
        CharacterModelCustomize ActiveCustomize;
        int ActiveCharaID;
        CharaEquipRole ActiveRole;

        bool LoadComplete;

        [SerializeField] Button RoleChangeButton;

        [SerializeField] Animator PreviewInfo;
        public bool IsEnable { get; private set; }
        public bool IsActive { get; private set; }

        internal IEnumerator Init(int charaID, CharacterModelCustomize customize)
        {
            // Keeps a separate default copy, so ResetCustomizeParts can restore single slots
            // without being affected by later edits.
            DefaultCustomize = customize.Clone();
            ActiveCustomize = customize.Clone();
            ActiveCharaID = charaID;
            // Every preview starts on HOSYU. Because SetRole(HOSYU) below then sees no change, no
            // sound plays at startup.
            ActiveRole = CharaEquipRole.HOSYU;

            CharacterLoader = CharacterLoader.CreateInstance(null);
            yield return CharacterLoader.CoWaitForReady();
            yield return LoadModel(charaID, customize);
            SetRole(ActiveRole);
            IsEnable = true;
        }
        private IEnumerator LoadModel(int charaID, CharacterModelCustomize customize)
        {
            // While a load is in progress, part changes, emotes and role changes are ignored, and
            // the role button is disabled.
            LoadComplete = false;
            RoleChangeButton.interactable = false;
            CharacterLoader.LoadAsync(PreviewModelSlot, charaID, customize, (model) =>
            {
                if (model != null)
                {
                    // The old model is disposed only when the callback returns a different
                    // instance, which avoids disposing the model just received.
                    if (CharacterModels != null && model != CharacterModels)
                    {
                        CharacterModels.Dispose();
                    }
                    CharacterModels = model;
                    // Puts the model on the UI model layer, so the preview camera can render it.
                    CharacterModels.ChangeLayer("UIPlayerModel");
                    // The customize is committed only on success. A failed load (null model) keeps
                    // the previous outfit and the previous model.
                    ActiveCustomize = customize;
                    CharacterModels.Activate(ActiveRole.ConvertGameRole(), false);
                }
                LoadComplete = true;
            });
            yield return new WaitUntil(() => LoadComplete);
            RoleChangeButton.interactable = true;
            // Re-applies the stored rotation, so a newly loaded model faces the same way as the
            // old one.
            SetModelFrontView();
        }

        Vector3 currentEulerAngles = Vector3.zero;
        /// <summary>
        /// Applies the accumulated angle to both models, so switching roles keeps the same facing.
        /// </summary>
        internal void SetModelFrontView()
        {
            if (CharacterModels == null || CharacterModels.HitoModel == null || CharacterModels.OniModel == null) { return; }
            CharacterModels.HitoModel.transform.localEulerAngles = currentEulerAngles;
            CharacterModels.OniModel.transform.localEulerAngles = currentEulerAngles;
        }

        internal void RotateModelView(float inputVal)
        {
            SetModelFrontView();
            // The angle is applied on the next call, which means rotation shows one frame late.
            currentEulerAngles.y += inputVal;
        }

        internal void Ready(CharaEquipRole role)
        {
            SetRole(role);
            IsActive = true;
        }

        private void OnDestroy()
        {
            Finish();
        }

        internal void Finish()
        {
            CharacterModels?.Dispose();
            CharacterModels = null;
            IsActive = false;

        }

        /// <summary>
        /// Called with both role flags, it asks whether the item fits either role. Called with one
        /// flag, it asks about that role only.
        /// </summary>
        bool CanEquip(string item, int chara, CharaEquipRole role = CharaEquipRole.HOSYU | CharaEquipRole.TSUIKYU)
        {
            var instance = MasterDataManager.GetInstance();
            switch (item.GetCategory())
            {
                case ItemCategory.HeadAccessory:
                    {
                        CharaHeadAccParam head = instance.CharaHeadAcc.FindById(item);
                        // Each category looks up the item's series and then that series' equip
                        // rules, which cover character and role.
                        CharaHeadAccEquipParam equip = instance.CharaHeadAccEquip.Find(head.seriesId);
                        if (role == (CharaEquipRole.HOSYU | CharaEquipRole.TSUIKYU))
                        {
                            return equip.isEquipChara(chara) && (equip.isEquipRole(CharaEquipRole.HOSYU) || equip.isEquipRole(CharaEquipRole.TSUIKYU));
                        }
                        else
                        {
                            return equip.isEquipChara(chara) && equip.isEquipRole(role);
                        }
                    }

                case ItemCategory.Body:
                    {
                        CharaBodyParam body = instance.CharaBody.FindById(item);
                        CharaBodyEquipParam equip = instance.CharaBodyEquip.Find(body.seriesId);
                        if (role == (CharaEquipRole.HOSYU | CharaEquipRole.TSUIKYU))
                        {
                            return equip.isEquipChara(chara) && (equip.isEquipRole(CharaEquipRole.HOSYU) || equip.isEquipRole(CharaEquipRole.TSUIKYU));
                        }
                        else
                        {
                            return equip.isEquipChara(chara) && equip.isEquipRole(role);
                        }
                    }

                case ItemCategory.Foot:
                    {
                        CharaFootParam foot = instance.CharaFoot.FindById(item);
                        CharaFootEquipParam equip = instance.CharaFootEquip.Find(foot.seriesId);
                        if (role == (CharaEquipRole.HOSYU | CharaEquipRole.TSUIKYU))
                        {
                            return equip.isEquipChara(chara) && (equip.isEquipRole(CharaEquipRole.HOSYU) || equip.isEquipRole(CharaEquipRole.TSUIKYU));
                        }
                        else
                        {
                            return equip.isEquipChara(chara) && equip.isEquipRole(role);
                        }
                    }
                case ItemCategory.Others:
                    {
                        CharaOthersParam others = instance.CharaOthers.FindById(item);
                        CharaOthersEquipParam equip = instance.CharaOthersEquip.Find(others.seriesId);
                        if (role == (CharaEquipRole.HOSYU | CharaEquipRole.TSUIKYU))
                        {
                            return equip.isEquipChara(chara) && (equip.isEquipRole(CharaEquipRole.HOSYU) || equip.isEquipRole(CharaEquipRole.TSUIKYU));

                        }
                        else
                        {
                            return equip.isEquipChara(chara) && equip.isEquipRole(role);
                        }
                    }
                case ItemCategory.Weapon:
                    {
                        CharaWeaponParam weapon = instance.CharaWeapon.FindById(item);
                        CharaWeaponEquipParam equip = instance.CharaWeaponEquip.Find(weapon.seriesId);
                        if (role == (CharaEquipRole.HOSYU | CharaEquipRole.TSUIKYU))
                        {
                            return equip.isEquipChara(chara) && (equip.isEquipRole(CharaEquipRole.HOSYU) || equip.isEquipRole(CharaEquipRole.TSUIKYU));
                        }
                        else
                        {
                            return equip.isEquipChara(chara) && equip.isEquipRole(role);
                        }
                    }
            }
            // Categories not listed here can never be equipped.
            return false;
        }

        internal void SetCustomizeParts(string id)
        {
            if (!LoadComplete) { return; }

            ResetEmote();

            var category = id.GetCategory();
            var isHitoEnable = CanEquip(id, ActiveCharaID, CharaEquipRole.HOSYU);
            var isOniEnable = CanEquip(id, ActiveCharaID, CharaEquipRole.TSUIKYU);
            // An item that fits neither role for this character is ignored.
            if (!isHitoEnable && !isOniEnable) { return; }

            var newCustomize = ActiveCustomize.Clone();
            switch (category)
            {
                case ItemCategory.HeadAccessory:
                    if (isHitoEnable)
                    {
                        newCustomize.idHitoHeadAcc = id;
                    }
                    if (isOniEnable)
                    {
                        newCustomize.idOniHeadAcc = id;
                    }
                    break;
                case ItemCategory.Body:
                    if (isHitoEnable)
                    {
                        newCustomize.idHitoBody = id;
                    }
                    if (isOniEnable)
                    {
                        newCustomize.idOniBody = id;
                    }
                    break;
                case ItemCategory.Foot:
                    if (isHitoEnable)
                    {
                        newCustomize.idHitoShoes = id;
                    }
                    if (isOniEnable)
                    {
                        newCustomize.idOniShoes = id;
                    }
                    break;
                case ItemCategory.Others:
                    if (isHitoEnable)
                    {
                        newCustomize.idHitoOthers = id;
                    }
                    if (isOniEnable)
                    {
                        newCustomize.idOniOthers = id;
                    }
                    break;
                // Weapons exist only for the TSUIKYU model.
                case ItemCategory.Weapon:
                    if (isOniEnable)
                    {
                        newCustomize.idOniWeapon = id;
                    }
                    break;
                default:
                    return;
            }

            // Reloads the whole model with the new customize. ActiveCustomize updates only when
            // the load succeeds.
            StartCoroutine(LoadModel(ActiveCharaID, newCustomize));
        }

        internal void ResetCustomizeParts(string id)
        {
            if (!LoadComplete) { return; }

            ResetEmote();

            var category = id.GetCategory();
            var newCustomize = ActiveCustomize.Clone();
            switch (category)
            {
                case ItemCategory.HeadAccessory:
                    // Resets both roles' slots in this category to the outfit given to Init.
                    newCustomize.idHitoHeadAcc = DefaultCustomize.idHitoHeadAcc;
                    newCustomize.idOniHeadAcc = DefaultCustomize.idOniHeadAcc;
                    break;
                case ItemCategory.Body:
                    newCustomize.idHitoBody = DefaultCustomize.idHitoBody;
                    newCustomize.idOniBody = DefaultCustomize.idOniBody;
                    break;
                case ItemCategory.Foot:
                    newCustomize.idHitoShoes = DefaultCustomize.idHitoShoes;
                    newCustomize.idOniShoes = DefaultCustomize.idOniShoes;
                    break;
                case ItemCategory.Others:
                    newCustomize.idHitoOthers = DefaultCustomize.idHitoOthers;
                    newCustomize.idOniOthers = DefaultCustomize.idOniOthers;
                    break;
                case ItemCategory.Weapon:
                    newCustomize.idOniWeapon = DefaultCustomize.idOniWeapon;
                    break;
                default:
                    return;
            }
            StartCoroutine(LoadModel(ActiveCharaID, newCustomize));
        }

        internal void SetEmote(int emoteId)
        {
            if (!LoadComplete) { return; }
            // The emote plays on the model for the active role.
            // A first load that gave no model leaves none to play on.
            var model = (ActiveRole == CharaEquipRole.HOSYU) ? CharacterModels?.HitoModel : CharacterModels?.OniModel;
            if (model == null) { return; }

            // The default emote clears pending triggers, stops running and returns to Idle. This
            // cancels whatever emote was playing.
            if (emoteId == DEFAULT_EMOTE_ID)
            {
                var anim = model.GetComponentInChildren<Animator>();
                if (anim == null) { return; }
                foreach (var param in anim.parameters)
                {
                    if (param.type == AnimatorControllerParameterType.Trigger)
                    {
                        anim.ResetTrigger(param.nameHash);
                    }
                }
                anim.SetFloat("Run", 0f);
                anim.Play("Idle");
            }
            else
            {
                var emote = model.GetComponent<PlayerCharaEmote>();
                if (emote == null) { return; }
                emote.PlayEmote(emoteId);
            }
        }

        internal void ResetEmote()
        {
            SetEmote(DEFAULT_EMOTE_ID);
        }

        internal void SetRole(CharaEquipRole role)
        {
            if (ActiveRole != role)
            {
                // Stops the current emote before the models are swapped.
                ResetEmote();

                ActiveRole = role;
                // The sound plays only after Ready, so setup role changes stay silent.
                if (IsActive)
                {
                    CallRoleChangeSE();
                }
                // Before the model is loaded (Ready before Init) there is nothing to switch yet.
                CharacterModels?.Activate(role.ConvertGameRole(), false);
            }
        }

        private void Update()
        {
            if (LoadComplete)
            {
                // Negated so the model turns with the drag direction.
                RotateModelView(-GetRightHorizontal());
            }
        }

        const float DRAG_RATE = 1f;
        const float TRACKBALL_RATE = 8f;

        bool nowDragging;
        float dragStartPosX;
        public float GetRightHorizontal()
        {
            if (nowDragging)
            {
                // Drag speed is in pixels per frame. The start point moves every frame, so each
                // call returns only the latest movement.
                var val = (Input.mousePosition.x - dragStartPosX) * DRAG_RATE;
                dragStartPosX = Input.mousePosition.x;
                return val;
            }
            // Trackball counts are divided by 8 to slow them down. For example, a count of 16
            // gives 2 degrees.
            return IsArcadeButton() ? UJKIO.GetInt(IntInputType.Rot_R_X) / TRACKBALL_RATE : Input.GetAxis(KeyConfig.HorizontalRightKeyAxisName) * 2;
        }

        bool IsArcadeButton()
        {
            return true;
        }

        public void OnPressRoleChangeButton()
        {
            if (LoadComplete)
            {
                var newRole = CharaEquipRole.HOSYU;
                // Toggles between the two roles. Any other current value switches to HOSYU.
                switch (ActiveRole)
                {
                    case CharaEquipRole.HOSYU:
                        newRole = CharaEquipRole.TSUIKYU;
                        break;
                    case CharaEquipRole.TSUIKYU:
                        newRole = CharaEquipRole.HOSYU;
                        break;
                }
                SetRole(newRole);
            }
        }

        public void OnBeginDrag()
        {
            nowDragging = true;
            // Records the start point, so the first drag frame moves the model only by the real
            // movement.
            dragStartPosX = Input.mousePosition.x;
        }

        public void OnEndDrag()
        {
            nowDragging = false;
        }

        public void CallRoleChangeSE()
        {
            UJKAudio.PlaySfx("SFX_SYS_INPUT5");
        }
    }

}
