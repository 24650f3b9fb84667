/*
 * Makes a level-up choice clickable. While enabled, clicks are forwarded to the data's
 * OutputAction, and InitializeData and UpdateItemActive set from IsActive whether the image
 * accepts pointer input.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame.Customize
{
    /// <summary>
    /// レベル上昇スキル選択ボタン
    /// </summary>
    public class LvupSettingItemButton : MonoBehaviour
    {
        //****************データ**************
        [SerializeField] private LvupSettingItemData m_data = default;
        [SerializeField] private Image m_image = default;
        [SerializeField] private Button m_button = default;

        //****************プロセス************

        // ---Unity---
        private void Awake() { }

        // 有効化
        private void OnEnable()
        {
            m_data.InitializeData += SetupButton;
            m_data.UpdateItemActive += SetActive;
            // The action is read at click time, so it follows whatever SetOutputEvent last stored.
            m_button.onClick.AddListener(() => { CallbackUtil.InvokeSafety(m_data.OutputAction); });
        }

        // 無効化
        private void OnDisable()
        {
            m_button.onClick.RemoveAllListeners();
            m_data.InitializeData -= SetupButton;
            m_data.UpdateItemActive -= SetActive;
        }

        // 更新
        private void SetupButton(LvupSettingItemData data)
        {
            SetActive(data.IsActive);
        }

        // ボタン入力
        public void SetActive(bool isActive)
        {
            // Only pointer hits on the image are toggled, and the Button component is left
            // unchanged.
            m_image.raycastTarget = isActive;
        }
    }
}
