/*
 * Forwards a click to the MatchingCustomizeExit callback of the UiUpdateEvent given by SetEvent,
 * with Normal and Pressed animator triggers; OnDisable clears the event, so later clicks do
 * nothing until SetEvent runs again.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame.Customize
{
    [RequireComponent(typeof(Button))]
    public class CustomizeSubUIExitButton : MonoBehaviour
    {
        private UiUpdateEvent m_uiUpdateEvent;

        [SerializeField]
        private Animator m_animator;

        public void SetEvent(UiUpdateEvent e)
        {
            m_uiUpdateEvent = e;
            m_animator?.SetTrigger("Normal");
        }

        private void OnDisable()
        {
            m_uiUpdateEvent = null;
        }

        public void OnButtonClick()
        {
            m_animator?.SetTrigger("Pressed");
            m_uiUpdateEvent?.MatchingCustomizeExit?.Invoke();
        }
    }
}
