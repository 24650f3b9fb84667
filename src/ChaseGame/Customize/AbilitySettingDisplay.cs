/*
 * Renders one ability list entry from AbilitySettingData: name and description text, new and
 * equipped marks, and animator states. It subscribes to the data's initialize, select and enable
 * callbacks only while enabled. A full refresh comes through InitializeData, while select and
 * enable changes arrive separately and only drive the animator and marks.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame.Customize
{
    /// <summary>
    /// アビリティ設定アイテム表示コンポーネント
    /// </summary>
    public class AbilitySettingDisplay : MonoBehaviour
    {
        [SerializeField]
        private AbilitySettingData m_data;

        [SerializeField]
        private TextMeshProUGUI m_nameText;

        [SerializeField]
        private TextMeshProUGUI m_explainText;

        [SerializeField]
        private Animator m_animator;

        [SerializeField]
        private Image m_newMark;

        [SerializeField]
        private Image m_useMark;

        private float NameTextSize = 0.0f;

        private float ExplainTextSize = 0.0f;

        private void Awake()
        {
            // Widths are captured from the layout before any text is set, and are later passed to
            // SetTextAdjust as the fixed width for each label.
            NameTextSize = m_nameText.rectTransform.sizeDelta.x;
            ExplainTextSize = m_explainText.rectTransform.sizeDelta.x;
        }

        private void OnEnable()
        {
            m_data.InitializeData += UpdateItemData;
            m_data.UpdateItemSelect += UpdateItemSelect;
            m_data.UpdateItemEnable += UpdateItemEnable;
        }

        private void OnDisable()
        {
            m_data.InitializeData -= UpdateItemData;
            m_data.UpdateItemSelect -= UpdateItemSelect;
            m_data.UpdateItemEnable -= UpdateItemEnable;
        }

        private void UpdateItemData(AbilitySettingData data)
        {
            UpdateItemEnable(data.IsEnable);
            if(data.IsEnable)
            {
                m_nameText.SetTextAdjust(data.ItemName, NameTextSize);
                // Line breaks in the description become spaces, so multi-line info is fitted as a
                // single line.
                m_explainText.SetTextAdjust(data.ItemInfo.Replace("\n", " "), ExplainTextSize);
            }
            // Runs after UpdateItemEnable, so the marks follow the data even for a disabled item;
            // the new mark is hidden whenever the item is equipped.
            m_newMark.enabled = !data.Equipped && data.IsNew;
            m_useMark.enabled = data.Equipped;
        }

        private void UpdateItemSelect(bool isSelect)
        {
            if(isSelect)
            {
                m_animator.SetTrigger("pressed");
            }
        }

        private void UpdateItemEnable(bool isEnable)
        {
            if(isEnable)
            {
                // Clearing the other triggers first keeps a queued trigger from firing after this
                // state change; the disabled branch does the same for loop and pressed.
                m_animator.ResetTrigger("no");
                m_animator.ResetTrigger("pressed");
                m_animator.SetTrigger("loop");
            }
            else
            {
                m_animator.ResetTrigger("loop");
                m_animator.ResetTrigger("pressed");
                m_animator.SetTrigger("no");
                m_newMark.enabled = false;
                m_useMark.enabled = false;
            }
        }
    }
}
