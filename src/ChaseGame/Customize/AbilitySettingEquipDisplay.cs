/*
 * Shows the equipped ability's name and, when a select animator is assigned, plays its select or
 * deselect trigger from the AbilitySettingData callbacks while enabled.
 */
using TMPro;
using UnityEngine;

namespace ChaseGame.Customize
{
    /// <summary>
    /// アビリティ設定アイテム装備中表示コンポーネント
    /// </summary>
    public class AbilitySettingEquipDisplay : MonoBehaviour
    {
        [SerializeField]
        private AbilitySettingData m_data;

        [SerializeField]
        private TextMeshProUGUI m_nameText;

        [SerializeField]
        private Animator m_selectAnimator;

        private float NameTextSize = 0.0f;

        private void Awake()
        {
            // The initial label width is kept as the fitting width for every later name.
            NameTextSize = m_nameText.rectTransform.sizeDelta.x;
        }

        private void OnEnable()
        {
            m_data.InitializeData += UpdateItemData;
            m_data.UpdateItemSelect += UpdateItemSelect;
        }

        private void OnDisable()
        {
            m_data.InitializeData -= UpdateItemData;
            m_data.UpdateItemSelect -= UpdateItemSelect;
        }

        private void UpdateItemData(AbilitySettingData data)
        {
            // Selection is applied before the name, so the animator matches the data's Selected
            // flag on every full refresh.
            UpdateItemSelect(data.Selected);
            m_nameText.SetTextAdjust(data.ItemName, NameTextSize);
        }

        private void UpdateItemSelect(bool isSelect)
        {
            // The animator is optional; without it, selection changes have no visible effect here.
            if(m_selectAnimator == null) return;
            if(isSelect)
            {
                m_selectAnimator?.ResetTrigger("no");
                m_selectAnimator?.SetTrigger("sel");
            }
            else
            {
                m_selectAnimator?.ResetTrigger("sel");
                m_selectAnimator?.SetTrigger("no");
            }
        }
    }
}
