/*
 * Holds one ability's display state for a UI item and reports it to the attached view through
 * callbacks. SetData stores an ability record, level and flags without firing any per-flag
 * callback, then raises InitializeData once with this component. After that, the Selected,
 * IsEnable and IsActive setters raise their matching callback only when the value changes.
 * SetOutputEvent binds a handler that receives this item, and OnDisable drops most registered
 * callbacks.
 */
using System;
using UnityEngine;
using ChaseGame.System;

namespace ChaseGame.Customize
{
    public class AbilitySettingData : MonoBehaviour
    {
        // -- 定数
        public const int INVALID_ID = -1;
        public const string INVALID_TEXT = "";
        
        
        // -- フィールド

        // 上位側も関数でアビリティのデータ内容を取得するため
        // 本来不要であるが、それぞれの値をコンポーネント化して持たせる事も不便（データ更新で非同期になる。）
        // なので、アビリティだけこのようになっているとても分かりにくい実装になっているので
        // アビリティをUIで表示する時はこの仕組みを元に同様（性質が同じもの=処理のシステムを統一できる場合、数値のコンポーネントを内包しない）に実装する。
        private AbilityParam m_param;
        
        private int m_index = INVALID_ID;
        
        // 要求項目
        public Action<AbilitySettingData> InitializeData;
        /// <summary>
        /// Each of these receives the new value from its property setter, and only on a real
        /// change.
        /// </summary>
        public Action<bool> UpdateItemSelect;
        public Action<bool> UpdateItemEnable;
        public Action<bool> UpdateItemActive;
        
        
        // -- プロパティ

        // アビリティ番号
        public int Index => m_index;
        // アビリティ番号
        public int ItemID => m_param == null ? INVALID_ID : m_param.abilityID;
        // アビリティ名
        public string ItemName => m_param == null ? INVALID_TEXT : m_param.GetAbilityNameWithLevel(m_userLevel);
        // アビリティ概要
        public string ItemInfo => m_param == null ? INVALID_TEXT : m_param.infoText;
        // アビリティがNEWかどうか
        public bool IsNew => m_isNew;
        // プレイヤーのアビリティレベル = アビリティレベル
        public int UserLevel => m_userLevel;
        // アビリティが装備されているかどうか
        public bool Equipped => m_isEquipped;
        // アビリティが選択されているかどうか
        public bool Selected
        {
            get
            {
                return m_selected;
            }
            set
            {
                // Assigning the current value does nothing: setting Selected to true while it is
                // already true raises no callback.
                if (m_selected !=  value)
                {
                    m_selected = value;
                    UpdateItemSelect.InvokeSafety(m_selected);
                }
            }
        }
        // アビリティが有効などうか
        public bool IsEnable
        {
            get
            {
                return m_isEnable;
            }
            set
            {
                if (m_isEnable != value)
                {
                    m_isEnable = value;
                    UpdateItemEnable.InvokeSafety(m_isEnable);
                }
            }
        }
        // アビリティが使用されているか
        public bool IsActive
        {
            get
            {
                return m_isActive;
            }
            set
            {
                if (m_isActive != value)
                {
                    m_isActive = value;
                    UpdateItemActive.InvokeSafety(m_isActive);
                }
            }
        }
        
        
        // -- フィールド

        // 出力イベント
        public Action OutputAction;
        // newマーク表示
        private bool m_isNew;
        // ユーザレベル
        private int m_userLevel;
        // 装備状態
        private bool m_isEquipped;
        // 選択対象
        private bool m_selected;
        // 有効なデータ
        private bool m_isEnable;
        // 使用状態
        private bool m_isActive;
        
        
        // -- メソッド
        public void SetOutputEvent(Action<AbilitySettingData> output)
        {
            // The lambda captures this, so OutputAction can be invoked with no argument and still
            // hands the handler this item.
            OutputAction = () =>
            {
                output(this);
            };
        }

        /// <summary>
        /// After a re-enable, a view must register these callbacks again before SetData or setter
        /// changes reach it.
        /// </summary>
        private void OnDisable()
        {
            OutputAction = null;
            InitializeData = null;
            UpdateItemSelect = null;
            UpdateItemEnable = null;
        }

        public void SetData(AbilityParam data, int level, bool isEquipped, bool selected, bool isNew)
        {
            m_param = data;
            // These fields are written directly, not through the properties, so the change
            // callbacks do not fire; InitializeData is the single notification for the whole
            // refresh.
            m_selected = selected;
            m_isNew = isNew;
            m_isEquipped = isEquipped; 
            m_userLevel = level;

            // SetData(null, ...) gives IsEnable false, and ItemID then returns INVALID_ID.
            m_isEnable = m_param != null;

            InitializeData.InvokeSafety(this);
        }

        public void SetDisable()
        {
            // This empties the item and marks it disabled, but still raises InitializeData so the
            // view redraws.
            SetData(null, 0, false, false, false);
        }
    }
}
