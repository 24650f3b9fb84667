/*
 * Shows the currently chosen level-up item: its name, the user level string and a max mark. These
 * are redrawn whenever the LvupSettingItemData raises InitializeData while this component is
 * enabled. Changes to Status or IsActive alone do not redraw it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame.Customize
{
    /// <summary>
    /// レベル上昇スキル選択の選択済み情報表示
    /// </summary>
    public class LvupSettingTopDisplay : MonoBehaviour
    {
        [SerializeField] private LvupSettingItemData m_data = default;
        [SerializeField] private TextMeshProUGUI m_nameText = default;
        [SerializeField] private TextMeshProUGUI m_valueText = default;
        [SerializeField] private Image m_maxMark = default;
        private float NameTextSize;

        //****************プロセス**************

        //---Unity---
        private void Awake()
        {
            // Original width, read once and used as the fit width for every name.
            NameTextSize = m_nameText.rectTransform.sizeDelta.x;
        }

        private void OnEnable()
        {
            m_data.InitializeData += SetupDisplay;
        }

        private void OnDisable()
        {
            m_data.InitializeData -= SetupDisplay;
        }

        // 初期設定
        private void SetupDisplay(LvupSettingItemData data)
        {
            m_nameText.SetTextAdjust(m_data.ItemName, NameTextSize);
            m_valueText.text = data.UserLevelString;
            // For an ABILITY-category ability with maxLv 5 and user level 5, IsUserMax is true and
            // the mark shows.
            m_maxMark.enabled = data.IsUserMax;
        }
    }
}
