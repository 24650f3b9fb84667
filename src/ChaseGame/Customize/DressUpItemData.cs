/*
 * Holds the display state for one dress-up item slot and notifies listeners when it changes. A
 * slot carries one part parameter at a time: SetData stores the param for its type, sets the flags
 * and fires InitializeData, and ItemID and ResourcePath read whichever param matches the current
 * parts type. The Selected, IsEnable and IsActive setters fire their own callback only on an
 * actual change, while SetData and SetDisable write fields directly and announce everything
 * through InitializeData. Clicks reach the owner through the action built by SetOutputEvent.
 */
using ChaseGame.UserData;
using System;
using UnityEngine;
using UnityEngine.UI;
using static ChaseGame.Customize.CustomizeConstants;

namespace ChaseGame.Customize
{
    /// <summary>
    /// ボタン表示情報一覧
    /// </summary>
    public class DressUpItemData : MonoBehaviour
    {
        /// <summary>
        /// 無効なID
        /// </summary>
        public const string INVALID_ID = "";
        /// <summary>
        /// 無効なパラメータ
        /// </summary>
        public const string INVALID_TEXT = "";

        /// <summary>
        /// InitializeData fires on each SetData or SetDisable call; the others fire from their
        /// matching property setters.
        /// </summary>
        public Action<DressUpItemData> InitializeData = null;
        public Action<bool> UpdateItemSelect = null;
        public Action<bool> UpdateItemEnable = null;
        public Action<bool> UpdateItemActive = null;

        /// <summary>
        /// Chooses which of the five params ItemID and ResourcePath read.
        /// </summary>
        TargetDressParts m_partsType = TargetDressParts.BODY;

        bool m_isNew = false;
        bool m_selected = false;
        bool m_isEnable = false;
        bool m_isActive = false;
        DisplayRole m_role = DisplayRole.TYPE_SELF;
        internal Action OutputAction = null;

        /// <summary>
        /// Only the param matching PartsType is current; the others keep whatever earlier SetData
        /// calls stored.
        /// </summary>
        public CharaHeadAccParam HeadParam { get; private set; }
        public CharaBodyParam BodyParam { get; private set; }
        public CharaFootParam FootParam { get; private set; }
        public CharaWeaponParam WeaponParam { get; private set; }
        public CharaOthersParam OtherParam { get; private set; }
        public string ItemID
        {
            get
            {
                // Read this while IsEnable is true, since SetData sets IsEnable false exactly when
                // the param for this type is null. Other parts types give INVALID_ID.
                switch (m_partsType)
                {
                    case TargetDressParts.HEAD: return HeadParam.id;
                    case TargetDressParts.BODY: return BodyParam.id;
                    case TargetDressParts.FOOT: return FootParam.id;
                    case TargetDressParts.WEAPON: return WeaponParam.id;
                    case TargetDressParts.OTHER: return OtherParam.id;
                    default: return INVALID_ID;
                }
            }
        }

        public string ResourcePath
        {
            get
            {
                switch (m_partsType)
                {
                    case TargetDressParts.HEAD: return HeadParam.prefabHint;
                    case TargetDressParts.BODY: return BodyParam.prefabHint;
                    case TargetDressParts.FOOT: return FootParam.prefabHint;
                    case TargetDressParts.WEAPON: return WeaponParam.prefabHint;
                    case TargetDressParts.OTHER: return OtherParam.prefabHint;
                    default: return INVALID_TEXT;
                }
            }
        }

        /// <summary>
        /// 新規に取得したアイテムかどうか
        /// </summary>
        public bool IsNew { get => m_isNew; }

        /// <summary>
        /// 選択されているかどうか
        /// </summary>
        public bool Selected
        {
            get => m_selected;
            set
            {
                // Equal assignments are ignored, so the callback fires only on a real change.
                if (m_selected != value)
                {
                    m_selected = value;
                    CallbackUtil.InvokeSafety(UpdateItemSelect, m_selected);
                }
            }
        }

        public bool IsEnable
        {
            get => m_isEnable;
            set
            {
                if (m_isEnable != value)
                {
                    m_isEnable = value;
                    CallbackUtil.InvokeSafety(UpdateItemEnable, m_isEnable);
                }
            }     
        }

        public bool IsActive
        {
            get => m_isActive;
            set 
            {
                if (m_isActive != value)
                {
                    m_isActive = value;
                    CallbackUtil.InvokeSafety(UpdateItemActive, m_isActive);
                }
            }
        }

        public DisplayRole Role { get => m_role; }
        public TargetDressParts PartsType { get => m_partsType; }

        public void SetOutputEvent(global::System.Action<DressUpItemData> output)
        {
            // Wraps the output so the caller gets this slot back, which lets one handler serve
            // every slot.
            OutputAction = () => output(this);
        }

        private void OnDisable()
        {
            // The output action and the initialize, select and enable callbacks are dropped on
            // disable, so owners must register them again after the object is re-enabled.
            OutputAction = null;
            InitializeData = null;
            UpdateItemSelect = null;
            UpdateItemEnable = null;
        }

        public void SetData(CharaHeadAccParam param, TargetDressParts parts, bool isSelected, bool isActive, bool isNew)
        {
            HeadParam = param;
            m_partsType = parts;
            // Backing fields are written directly, so the per-flag callbacks stay quiet; listeners
            // refresh from the single InitializeData call.
            m_selected = isSelected;
            m_isNew = isNew;
            // A null param marks the slot as having no item; for example, an empty head slot gets
            // IsEnable false.
            m_isEnable = HeadParam != null;
            m_isActive = isActive;
            CallbackUtil.InvokeSafety(InitializeData, this);
        }

        public void SetData(CharaBodyParam param, TargetDressParts parts, bool isSelected, bool isActive, bool isNew)
        {
            BodyParam = param;
            m_partsType = parts;
            m_selected = isSelected;
            m_isNew = isNew;
            m_isEnable = BodyParam != null;
            m_isActive = isActive;
            CallbackUtil.InvokeSafety(InitializeData, this);
        }

        public void SetData(CharaFootParam param, TargetDressParts parts, bool isSelected, bool isActive, bool isNew)
        {
            FootParam = param;
            m_partsType = parts;
            m_selected = isSelected;
            m_isNew = isNew;
            m_isEnable = FootParam != null;
            m_isActive = isActive;
            CallbackUtil.InvokeSafety(InitializeData, this);
        }

        public void SetData(CharaWeaponParam param, TargetDressParts parts, bool isSelected, bool isActive, bool isNew)
        {
            WeaponParam = param;
            m_partsType = parts;
            m_selected = isSelected;
            m_isNew = isNew;
            m_isEnable = WeaponParam != null;
            m_isActive = isActive;
            CallbackUtil.InvokeSafety(InitializeData, this);
        }

        public void SetData(CharaOthersParam param, TargetDressParts parts, bool isSelected, bool isActive, bool isNew)
        {
            OtherParam = param;
            m_partsType = parts;
            m_selected = isSelected;
            m_isNew = isNew;
            m_isEnable = OtherParam != null;
            m_isActive = isActive;
            CallbackUtil.InvokeSafety(InitializeData, this);
        }

        public void SetDisable()
        {
            // Resets the slot to an empty BODY state with every flag false; the stored params are
            // left as they were.
            m_partsType = TargetDressParts.BODY;
            m_selected = false;
            m_isNew = false;
            m_isEnable = false;
            // IsActive follows IsEnable, so a disabled slot is never active.
            m_isActive = m_isEnable;
            CallbackUtil.InvokeSafety(InitializeData, this);
        }
    }
}
