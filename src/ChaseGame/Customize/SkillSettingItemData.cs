/*
 * Holds one skill list item's state: the skill parameter, the player's level for it, and the new,
 * selected, enabled and active flags. Views subscribe to its delegate fields. SetData writes all
 * of these at once and raises only InitializeData. Selected and IsActive raise their own events
 * only on a real change. IsEnable follows whether a parameter was given and changes only through
 * SetData. SetOutputEvent wraps the click handler so it receives this item, and then adds one to
 * the skill-set mission count.
 */
using System;
using UnityEngine;
using GameConstants = ChaseGame.GameConstants;
using PConsts = ChaseGame.UserData.XrpcDataManager;

namespace ChaseGame.Customize
{
    public class SkillSettingItemData : MonoBehaviour
    {
        public const int INVALID_ID = -1;
        public const string INVALID_TEXT = "";

        SkillDataParam m_param = null;

        public Action<SkillSettingItemData> InitializeData;
        public Action<bool> UpdateItemSelect;
        public Action<bool> UpdateItemEnable;
        public Action<bool> UpdateItemActive;

        bool m_isNew = false;
        int m_userLevel = 0;

        bool m_selected = false;
        bool m_isEnable = false;
        bool m_isActive = false;

        internal Action OutputAction;

        public int ItemID => (m_param == null) ? INVALID_ID : m_param.skillID;
        /// <summary>
        /// The shown name includes the level held in m_userLevel, which SetData sets; with no
        /// parameter the name is empty.
        /// </summary>
        public string ItemName => (m_param == null) ? INVALID_TEXT : m_param.GetSkillNameWithLevel(m_userLevel);
        public string ItemInfo => (m_param == null) ? INVALID_TEXT : m_param.infoText;

        public bool IsNew => m_isNew;
        public int UserLevel => m_userLevel;

        public bool Selected
        {
            set
            {
                if(m_selected != value)
                {
                    m_selected = value;
                    UpdateItemSelect.InvokeSafety(m_selected);
                }
            }
            get { return m_selected; }
        }

        public bool IsEnable
        {
            set
            {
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

        public void SetOutputEvent(Action<SkillSettingItemData> output)
        {
            OutputAction = new Action(() =>
            {
                output(this);
                // The count is added after the handler returns, on every invocation, whatever the
                // handler did with the click.
                PConsts.Instance.MissionData.AddMissionTypeCount(MissionParam.MISSION_TYPE.SKILL_SET_NUM, 1);
            });
        }

        private void OnDisable()
        {
			OutputAction = null;
            InitializeData = null;
            UpdateItemSelect = null;
            UpdateItemEnable = null;
        }

        public void SetData(SkillDataParam data, int level, bool selected, bool isNew)
        {
            m_param = data;
            m_selected = selected;
            m_isNew = isNew;
            // The level is stored before InitializeData fires, so ItemName already reflects it
            // inside the handlers.
            m_userLevel = level;

            m_isEnable = m_param == null ? false : true;
            InitializeData.InvokeSafety(this);
        }

        public void SetDisable ()
        {
            // Level 0 and a null parameter make ItemID INVALID_ID, the name and info empty, and
            // IsEnable false.
            this.SetData(null, 0, false, false);
        }
    }
}
