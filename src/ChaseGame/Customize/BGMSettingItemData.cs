/*
 * Holds the state of one BGM list slot and broadcasts it to the slot's button and display
 * components through public delegates. SetData replaces the whole state and fires InitializeData
 * once, while the Selected, IsEnable and IsActive setters fire their own callbacks only when the
 * value changes. A slot set with null parameters is disabled and reports fallback ID and info
 * values. Clicks reach the owner through OutputAction, built by SetOutputEvent.
 */
using System;
using UnityEngine;

namespace ChaseGame.Customize
{
    public class BGMSettingItemData : MonoBehaviour
    {
        private const int INVALID_ID = 101; // BGMマスタに存在しないID
        private const string INVALID_TEXT = "";

        private BGMItemParam m_param;  // アイテムパラメータ

        public global::System.Action<BGMSettingItemData> InitializeData;  // データセット時コールバック
        public global::System.Action<bool> UpdateItemSelect;  // 選択状態更新時コールバック
        public global::System.Action<bool> UpdateItemEnable;  // 状態更新時コールバック
        public global::System.Action<bool> UpdateItemActive;  // 活性状態更新時コールバック
        /// <summary>
        /// These getters fall back to the invalid constants when no parameter is set, as after
        /// SetDisable.
        /// </summary>
        public int ItemID => m_param == null ? INVALID_ID : m_param.id;
        public BGMItemParam ItemParam => m_param;
        public string ItemInfo => m_param == null ? INVALID_TEXT : m_param.info;
        public bool IsNew => m_isNew;
        public bool Selected
        {
            get => m_selected;
            set
            {
                // Setting the same value twice raises no callback, so listeners see only real
                // transitions.
                if(m_selected != value)
                {
                    m_selected = value;
                    UpdateItemSelect.InvokeSafety(m_selected);
                }
            }
        }

        public bool IsEnable
        {
            get => m_isEnable;
            set
            {
                if(m_isEnable != value)
                {
                    m_isEnable = value;
                    UpdateItemEnable.InvokeSafety(m_isEnable);
                }
            }
        }

        public bool IsActive
        {
            get => m_isActive;
            set
            {
                if(m_isActive != value)
                {
                    m_isActive = value;
                    UpdateItemActive.InvokeSafety(m_isActive);
                }
            }
        }

        private bool m_isNew;
        private bool m_selected;
        private bool m_isEnable;
        private bool m_isActive;

        public Action OutputAction;

        /// <summary>
        /// 出力メソッドのセット
        /// </summary>
        /// <param name="output"></param>
        public void SetOutputEvent(Action<BGMSettingItemData> output)
        {
            // The closure captures this slot, so one shared handler can tell which item was
            // clicked.
            OutputAction = () => output(this);
        }

        private void OnDisable()
        {
            // Dropping these delegates means display components must subscribe again, in their own
            // OnEnable, to receive updates.
            OutputAction = null;
            InitializeData = null;
            UpdateItemSelect = null;
            UpdateItemEnable = null;
        }

        /// <summary>
        /// データセット
        /// </summary>
        /// <param name="data"></param>
        /// <param name="selected"></param>
        public void SetData(BGMItemParam data, bool selected, bool isNew)
        {
            m_param = data;
            // Fields are written directly rather than through the setters, so no per-property
            // callback fires and InitializeData alone tells listeners to redraw; IsActive is not
            // changed here.
            m_selected = selected;
            m_isNew = isNew;
            m_isEnable = m_param != null ? true : false;
            InitializeData.InvokeSafety(this);
        }

        /// <summary>
        /// 無効データでセット
        /// </summary>
        public void SetDisable()
        {
            SetData(null, false, false);
        }
    }
}
