/*
 * Wires one ability button to its AbilitySettingData: while enabled, clicks run the data's
 * OutputAction, and the data's initialize and active-state callbacks decide whether the button
 * image receives raycasts.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame.Customize
{
    /// <summary>
    /// アビリティ設定ボタンコンポーネント
    /// </summary>
    public class AbilitySettingButton : MonoBehaviour
    {
        [SerializeField]
        private AbilitySettingData m_data;

        [SerializeField]
        private Image m_image;

        [SerializeField]
        private Button m_button;

        private void Awake()
        {
        }

        private void OnEnable()
        {
            m_data.InitializeData += SetupButton;
            m_data.UpdateItemActive += SetActive;
            // The lambda reads OutputAction at click time, so an action assigned after enabling is
            // still the one invoked.
            m_button.onClick.AddListener(() => m_data.OutputAction.InvokeSafety());
        }

        private void OnDisable()
        {
            m_button.onClick.RemoveAllListeners();
            m_data.InitializeData -= SetupButton;
            m_data.UpdateItemActive -= SetActive;
        }

        private void SetupButton(AbilitySettingData data)
        {
            SetActive(data.IsActive);
        }

        public void SetActive(bool isActive)
        {
            m_image.raycastTarget = isActive;
        }
    }
}
