/*
 * Connects a UI button and image to a DressUpItemData. While enabled, it follows the data's
 * initialize and active callbacks to switch the image's raycast target, and forwards clicks to the
 * data's output action.
 */
using ChaseGame.UserData;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace ChaseGame.Customize
{
    /// <summary>
    /// カスタマイズシーン
    /// ドレスアップアイテムボタン
    /// </summary>
    public class DressUpItemButton : MonoBehaviour
    {
        [SerializeField]
        private DressUpItemData m_data;
        [SerializeField]
        private Image m_image;
        [SerializeField]
        private Button m_button;

        private void Awake() { }

        private void OnEnable()
        {
            m_data.InitializeData += SetupButton;
            m_data.UpdateItemActive += SetActive;
            // The lambda reads OutputAction at click time, so the action set most recently by
            // SetOutputEvent is the one used.
            m_button.onClick.AddListener(() => CallbackUtil.InvokeSafety(m_data.OutputAction));
        }

        private void OnDisable()
        {
            m_button.onClick.RemoveAllListeners();
            m_data.InitializeData -= SetupButton;
            m_data.UpdateItemActive -= SetActive;
        }

        private void SetupButton(DressUpItemData data)
        {
            SetActive(data.IsActive);
        }

        public void SetActive(bool isActive)
        {
            m_image.raycastTarget = isActive;
        }
    }
}
