/*
 * Header of the level-up screen. It fits the character name to the name box's width captured in
 * Awake and writes the bonus count as text.
 */
using TMPro;
using UnityEngine;

using ChaseGame.UserData;

namespace ChaseGame.Customize
{
    /// <summary>
    /// レベル上昇スキル選択画面右上カウンター
    /// </summary>
    public class LvupSettingTitle : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI m_nameText = default;
        [SerializeField] private TextMeshProUGUI m_bonusText = default;

        private float NameTextSize;

        //****************プロセス**************

        //---Unity---

        /// <summary>
        /// 初期設定
        /// </summary>
        private void Awake()
        {
            // Original width, read once and used as the fit width for every name.
            NameTextSize = m_nameText.rectTransform.sizeDelta.x;
        }

        //***入力****
        /// <summary>
        /// 表示更新
        /// </summary>
        internal void SetTitleData(int charaID, string charaName, int lv, int bonus)
        {
            m_nameText.SetTextAdjust(charaName, NameTextSize);
            m_bonusText.text = bonus.ToString().ConvertFullWidthChar().ConvertFullWidthChar();
        }
    }
}
