/*
 * A button that requests a role change through the shared UI event and then locks itself for one
 * second. SetEvent stores the event, resets the animator and adds the click listener, and
 * OnDisable removes all listeners, so SetEvent has to run again after each re-enable for clicks to
 * work.
 */
using System.Collections;
using ChaseGame.UserData;
using UnityEngine.UI;
using UnityEngine;

namespace ChaseGame.Customize
{

    [RequireComponent(typeof(Button))]
    public class CustomizeSubUIChangeRoleButton : MonoBehaviour
    {
        private UiUpdateEvent m_uiUpdateEvent;
        private Button m_button;

        [SerializeField] Animator m_animator;

        public void SetEvent(UiUpdateEvent e)
        {
            m_uiUpdateEvent = e;

            m_animator?.SetTrigger("Normal");

            m_button = GetComponent<Button>();
            // Each call adds one more listener, so calling SetEvent twice without a disable in
            // between runs OnButtonClick twice per click.
            m_button.onClick.AddListener(OnButtonClick);
        }

        private void OnDisable()
        {
            m_uiUpdateEvent = null;
            GetComponent<Button>().onClick.RemoveAllListeners();
        }

        public void OnButtonClick()
        {
            m_uiUpdateEvent?.ChangeRole?.Invoke();
            m_animator?.SetTrigger("Pressed");

            // The button stays non-interactable for one second, which blocks repeated role
            // changes; it uses m_button, which SetEvent sets.
            StartCoroutine(coButtonWait(m_button));
        }

        private IEnumerator coButtonWait(Button button)
        {
            button.interactable = false;
            yield return new WaitForSeconds(1f);
            button.interactable = true;
        }
    }
}
