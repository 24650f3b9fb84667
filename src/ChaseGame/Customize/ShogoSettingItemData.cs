/*
 * Holds one selectable list item's state and reports changes to attached views through delegate
 * fields. SetData stores the parameter and the flags without raising the per-property events. It
 * sets IsEnable from whether a parameter was given and then raises InitializeData once, so views
 * rebuild from the whole state. The Selected, IsEnable and IsActive setters raise their own event
 * only when the value really changes. SetOutputEvent wraps a handler so that the button's
 * OutputAction passes this item back to it.
 */
using System;
using UnityEngine;
using GameConstants = ChaseGame.GameConstants;
using PConsts = ChaseGame.UserData.XrpcDataManager;

namespace ChaseGame.Customize
{
    public class ShogoSettingItemData : MonoBehaviour
    {
        /// <summary>
        /// ItemID returns this while no parameter is set; ItemInfo likewise returns INVALID_TEXT.
        /// </summary>
        public const int INVALID_ID = -1;
        public const string INVALID_TEXT = "";

        ShogoParam m_param = null;

        public Action<ShogoSettingItemData> InitializeData;
        public Action<bool> UpdateItemSelect;
        public Action<bool> UpdateItemEnable;
        public Action<bool> UpdateItemActive;

        bool m_isNew = false;
        bool m_selected = false;
        bool m_isEnable = false;
        bool m_isActive = false;
        public Action OutputAction;

        public int ItemID => m_param == null ? INVALID_ID : m_param.id;
        public ShogoParam ItemParam => m_param;
        public string ItemInfo => m_param == null ? INVALID_TEXT : m_param.infoText;
        public bool IsNew => m_isNew;

        public bool Selected
        {
            get { return m_selected; }
            set
            {
                if(m_selected != value)
                {
                    m_selected = value;
                    UpdateItemSelect.InvokeSafety(m_selected);
                }
            }
        }

        public bool IsEnable
        {
            set
            {
                if(m_isEnable != value)
                {
                    m_isEnable = value;
                    UpdateItemEnable.InvokeSafety(m_isEnable);
                }
            }
            get { return m_isEnable; }
        }

        public bool IsActive
        {
            set
            {
                if(m_isActive != value)
                {
                    m_isActive = value;
                    UpdateItemActive.InvokeSafety(m_isActive);
                }
            }
            get { return m_isActive; }
        }

        public void SetOutputEvent(Action<ShogoSettingItemData> output)
        {
            // Captures this instance, so the handler learns which item was clicked without the
            // button knowing anything about it.
            OutputAction = new Action(() => output(this));
        }

        private void OnDisable()
        {
            // Clears the click handler and the subscriber lists, so they must be set again after
            // the object is re-enabled.
            OutputAction = null;
            InitializeData = null;
            UpdateItemSelect = null;
            UpdateItemEnable = null;
        }

        public void SetData(ShogoParam data, bool selected, bool isNew)
        {
            m_param = data;
            // The backing fields are written directly, so UpdateItemSelect does not fire here;
            // views read Selected inside their InitializeData handler instead.
            m_selected = selected;
            m_isNew = isNew;

            m_isEnable = m_param == null ? false : true;
            InitializeData.InvokeSafety(this);
        }

        public void SetDisable ()
        {
            // A null parameter makes IsEnable false, ItemID INVALID_ID and ItemInfo empty, and
            // both flags are false.
            this.SetData(null, false, false);
        }
    }
}
