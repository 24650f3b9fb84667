using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame
{
    /// <summary>
    /// Same one-frame polling pattern as ModeSelectTrigger, used for the tutorial confirm and
    /// cancel choice.
    /// </summary>
    [DisallowMultipleComponent]
    public class ModeSelectTutorialTrigger : MonoBehaviour
    {
        [SerializeField] private Button m_confirmButton;
        [SerializeField] private Button m_cancelButton;

        public bool IsTriggerConfirm { get; private set; }

        public bool IsTriggerCancel { get; private set; }

        // ---------------
        private void OnEnable()
        {
            if(m_confirmButton)
            {
                // The pairing of OnEnable and OnDisable keeps exactly one listener per button
                // while the object is enabled.
                m_confirmButton.onClick.AddListener(OnClickConfirmButton);
            }

            if(m_cancelButton)
            {
                m_cancelButton.onClick.AddListener(OnClickCancelButton);
            }
        }

        // ---------------
        private void OnDisable()
        {
            if(m_confirmButton)
            {
                m_confirmButton.onClick.RemoveListener(OnClickConfirmButton);
            }
            
            if(m_cancelButton)
            {
                m_cancelButton.onClick.RemoveListener(OnClickCancelButton);
            }
        }

        // ---------------
        private void LateUpdate()
        {
            // Both flags are reset in LateUpdate, so each click is visible to pollers for one
            // frame only.
            IsTriggerCancel = false;
            IsTriggerConfirm = false;
        }

        // ---------------
        private void OnClickConfirmButton()
        {
            IsTriggerConfirm = true;
        }

        // ---------------
        private void OnClickCancelButton()
        {
            IsTriggerCancel = true;
        }

    }
}
