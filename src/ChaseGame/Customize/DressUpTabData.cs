/*
 * Holds the state of one dress-up part tab and notifies its views. Selected, IsEnable and IsActive
 * raise their own event only when the value actually changes. SetData and SetDisable write the
 * fields directly and raise InitializeData once, so views redraw everything at the same time.
 * SetOutputEvent wraps a handler so a click reports which tab was pressed, and OnDisable clears
 * the output action and event fields.
 */
using UnityEngine;

namespace ChaseGame.Customize
{
    /// <summary>
    /// 着せ替え部位ボタンデータ
    /// </summary>
    public class DressUpTabData : MonoBehaviour
    {
        /// <summary>
        /// Starts as BODY, and SetDisable resets it to BODY.
        /// </summary>
        private CustomizeConstants.TargetDressParts m_partsType = CustomizeConstants.TargetDressParts.BODY;

        // アクション
        public global::System.Action<DressUpTabData> InitializeData;
        public global::System.Action<bool> UpdateItemSelect;
        public global::System.Action<bool> UpdateItemEnable;
        public global::System.Action<bool> UpdateItemActive;

        /// <summary>
        /// 選択済みか
        /// </summary>
        private bool m_selected;
        public bool Selected
        {
            get => m_selected;
            set
            {
                // Assigning the current value raises nothing. For example, setting Selected to
                // true twice notifies only once.
                if (m_selected != value)
                {
                    m_selected = value;
                    CallbackUtil.InvokeSafety(UpdateItemSelect, m_selected);
                }
            }
        }

        /// <summary>
        /// ボタン有効化
        /// </summary>
        private bool m_isEnable;
        /// <summary>
        /// Whether the tab can be chosen; a change is passed on through UpdateItemEnable.
        /// </summary>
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

        /// <summary>
        /// ボタン入力有効化
        /// </summary>
        private bool m_isActive;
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

        /// <summary>
        /// ボタン入力が押された時に通知するメソッド
        /// </summary>
        internal global::System.Action OutputAction = default;

        /// <summary>
        /// ドレスの部位タイプ
        /// </summary>
        public CustomizeConstants.TargetDressParts PartsType { get => m_partsType; }

        // 出力アクションの設定
        public void SetOutputEvent(global::System.Action<DressUpTabData> output)
        {
            OutputAction = () =>
            {
                // The lambda captures this, so the handler always receives the tab that was
                // clicked.
                output.Invoke(this);
            };
        }

        // 無効化
        private void OnDisable()
        {
            // Views subscribe in their own OnEnable, so after this clears their handlers they
            // register again only when they are re-enabled.
            OutputAction = null;
            InitializeData = null;
            UpdateItemSelect = null;
            UpdateItemEnable = null;
        }

        /// <summary>
        /// データのセット
        /// </summary>
        public void SetData(CustomizeConstants.TargetDressParts parts, bool isSelected, bool isEnable)
        {
            // Setting the fields directly avoids one event per property, and the single
            // InitializeData lets handlers read all the values at once. IsActive is reset to true
            // on every call.
            m_partsType = parts;
            m_selected = isSelected;
            m_isEnable = isEnable; // UpdateItemSelectで通知しない
            m_isActive = true;
            CallbackUtil.InvokeSafety(InitializeData, this);
        }

        /// <summary>
        /// 無効表示にする
        /// </summary>
        public void SetDisable()
        {
            // Returns the tab to a blank state: BODY, not selected and not enabled, but still
            // accepting input.
            m_partsType = CustomizeConstants.TargetDressParts.BODY;
            m_selected = false;
            m_isEnable = false;
            m_isActive = true;
            CallbackUtil.InvokeSafety(InitializeData, this);
        }
    }
}
