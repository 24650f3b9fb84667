/*
 * Ties one BGM list button to its BGMSettingItemData: clicks run the data's OutputAction, and the
 * data's IsActive value, on initialize or change, decides whether the button image takes raycasts.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame.Customize
{
    /// <summary>
    /// BGM設定ボタンコンポーネント
    /// </summary>
    public class BGMSettingItemButton : MonoBehaviour
    {
        [SerializeField]
        private BGMSettingItemData m_data;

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
            m_button.onClick.AddListener(()=>m_data.OutputAction.InvokeSafety());
        }

        private void OnDisable()
        {
            // RemoveAllListeners clears only listeners added from code, and pairs with the
            // AddListener in OnEnable so re-enabling never stacks click handlers.
            m_button.onClick.RemoveAllListeners();
            m_data.InitializeData -= SetupButton;
            m_data.UpdateItemActive -= SetActive;
        }

        private void SetupButton(BGMSettingItemData data)
        {
            SetActive(data.IsActive);
        }

        public void SetActive(bool isActive)
        {
            m_image.raycastTarget = isActive;
        }
    }
}
