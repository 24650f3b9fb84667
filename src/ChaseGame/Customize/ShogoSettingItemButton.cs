/*
 * Ties an item's button to its ShogoSettingItemData. While enabled, InitializeData and
 * UpdateItemActive toggle whether the image takes raycasts, and a click runs the data's
 * OutputAction. OnDisable removes the subscriptions and every click listener.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame.Customize
{
    public class ShogoSettingItemButton : MonoBehaviour
    {
        [SerializeField]
        ShogoSettingItemData m_data = default;
        [SerializeField]
        Image m_image = default;
        [SerializeField]
        Button m_button = default;

        void Awake()
        {

        }

        private void OnEnable()
        {
            m_data.InitializeData += SetupButton;
            m_data.UpdateItemActive += SetActive;

            // OutputAction is read at click time, so a later SetOutputEvent call takes effect
            // without adding the listener again.
            m_button.onClick.AddListener(() => m_data.OutputAction.InvokeSafety());
        }

        private void OnDisable()
        {
            m_button.onClick.RemoveAllListeners();
            m_data.InitializeData -= SetupButton;
            m_data.UpdateItemActive -= SetActive;
        }

        void SetupButton(ShogoSettingItemData data)
        {
            this.SetActive(data.IsActive);
        }

        public void SetActive(bool isActive)
        {
            m_image.raycastTarget = isActive;
        }
    }
}
