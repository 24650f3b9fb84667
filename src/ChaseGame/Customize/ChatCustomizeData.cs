/*
 * Holds one chat customization entry's data and per-item state (index, equipped, selected, new,
 * active) on a Unity component and reports changes through public delegates. SetData (or
 * SetDisable with no data) fills all state at once and then raises InitializeData. The Selected
 * and IsActive setters raise their own callbacks only on change. SetOutputEvent binds a handler so
 * that OutputAction passes this component back to it. OnDisable drops three of the delegates, so
 * subscribers must attach again after the component is re-enabled.
 */
using ChaseGame;
using System;
using UnityEngine;

namespace ChaseGame.Customize
{
    public class ChatCustomizeData : MonoBehaviour
    {
        /// <summary>
        /// Returns INVALID_ID (-1) while no param is assigned, as after SetDisable. ItemCategory
        /// and ItemName use the same null check, falling back to ChatCategory.Invalid and
        /// INVALID_TEXT.
        /// </summary>
        public int ItemID {
            get
            {
                ChatDataParam chatDataParam = m_param;
                if (chatDataParam == null)
                {
                    return INVALID_ID;
                }
                return chatDataParam.chatID;
            }
        }

        public GameConstants.ChatCategory ItemCategory {
            get
            {
                ChatDataParam chatDataParam = m_param;
                if (chatDataParam == null)
                {
                    return GameConstants.ChatCategory.Invalid;
                }
                return chatDataParam.category;
            }
        }

        public string ItemName {
            get
            {
                ChatDataParam chatDataParam = m_param;
                if (chatDataParam == null)
                {
                    return INVALID_TEXT;
                }
                return chatDataParam.name;
            }
        }

        /// <summary>
        /// Only Role.Oni maps to DisplayRole.Oni. Role.Hito, every other role and a null param all
        /// map to Hito; for example, a param with role Oni yields Oni, and SetDisable yields Hito.
        /// </summary>
        public CustomizeConstants.DisplayRole ItemRole {
            get
            {
                ChatDataParam chatDataParam = m_param;
                if (chatDataParam == null)
                {
                    return CustomizeConstants.DisplayRole.Hito;
                }
                GameConstants.Role role = chatDataParam.role;
                CustomizeConstants.DisplayRole result;
                
                if (role != GameConstants.Role.Oni)
                {
                    if (role != GameConstants.Role.Hito)
                    {
                        result = CustomizeConstants.DisplayRole.Hito;
                    }
                    else
                    {
                        result = CustomizeConstants.DisplayRole.Hito;
                    }
                }
                else
                {
                    result = CustomizeConstants.DisplayRole.Oni;
                }
                return result;
            }
        }

        public bool IsNew {
            get
            {
                return m_isNew;
            }
        }

        public bool Equipped {
            get
            {
                return m_isEquipped;
            }
        }

        public bool Selected {
            get
            {
                return m_selected;
            }
            set
            {
                // The change check means assigning true twice raises UpdateItemSelect only once.
                // SetData writes m_selected directly without raising this callback.
                if (m_selected != value)
                {
                    m_selected = value;
                    CallbackUtil.InvokeSafety(UpdateItemSelect, m_selected);
                }
            }
        }

        public int Index {
            get
            {
                return m_index;
            }
        }

        public bool IsActive {
            get
            {
                return m_isActive;
            }
            set
            {
                if (m_isActive != value)
                {
                    m_isActive = value;
                    CallbackUtil.InvokeSafety(UpdateItemActive, m_isActive);
                }
            }
        }

        /// <summary>
        /// The wrapper captures this component, so OutputAction takes no arguments yet still hands
        /// the caller's handler the component that fired it.
        /// </summary>
        public void SetOutputEvent(Action<ChatCustomizeData> output)
        {
            OutputAction = delegate()
            {
                output(this);
            };
        }

        /// <summary>
        /// OutputAction, InitializeData and UpdateItemSelect are cleared here; UpdateItemActive
        /// keeps its subscribers.
        /// </summary>
        private void OnDisable()
        {
            OutputAction = null;
            InitializeData = null;
            UpdateItemSelect = null;
        }

        /// <summary>
        /// All fields are assigned before InitializeData runs, so a handler reading the getters
        /// sees the new data.
        /// </summary>
        public void SetData(ChatDataParam data, int index, bool isEquipped, bool selected, bool isNew)
        {
            m_param = data;
            m_index = index;
            m_selected = selected;
            m_isNew = isNew;
            m_isEquipped = isEquipped;
            CallbackUtil.InvokeSafety(InitializeData, this);
        }

        /// <summary>
        /// Keeps the slot's index but clears the data and flags, so the getters return their
        /// invalid fallbacks, and InitializeData still fires.
        /// </summary>
        public void SetDisable(int index)
        {
            SetData(null, index, false, false, false);
        }

        private const int INVALID_ID = -1;

        private const string INVALID_TEXT = "";

        private const int INVALID_INDEX = -1;

        [SerializeField]
        private ChatDataParam m_param;

        /// <summary>
        /// Stays INVALID_INDEX (-1) until SetData or SetDisable assigns a slot.
        /// </summary>
        [SerializeField]
        private int m_index = INVALID_INDEX;

        public Action<ChatCustomizeData> InitializeData;

        public Action<bool> UpdateItemSelect;

        public Action<bool> UpdateItemActive;

        private bool m_isNew;

        private bool m_isEquipped;

        private bool m_selected;

        private bool m_isActive;

        internal Action OutputAction;
    }
}
