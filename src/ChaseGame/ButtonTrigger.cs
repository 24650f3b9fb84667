/*
 * Turns a UI Button's click into the flag IsTriggered: the click listener sets it and LateUpdate
 * clears it. Readers see a click only if they poll before this component's LateUpdate in the same
 * frame.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame
{
    [DisallowMultipleComponent]
    public class ButtonTrigger : MonoBehaviour
    {
        [SerializeField] private Button m_Button;

        public bool IsTriggered { get; private set; }

        public bool Interactable
        {
            get => m_Button && m_Button.interactable;
            set
            {
                if (m_Button)
                {
                    m_Button.interactable = value;
                }
            }
        }

        void Awake()
        {
            // With no button assigned in the inspector, a Button on the same object is used;
            // without either, Interactable reads false and IsTriggered stays false.
            if (!m_Button)
            {
                m_Button = GetComponent<Button>();
            }
            if (m_Button)
            {
                m_Button.onClick.AddListener(() => IsTriggered = true);
            }
        }

        void LateUpdate()
        {
            IsTriggered = false;
        }
    }
}
