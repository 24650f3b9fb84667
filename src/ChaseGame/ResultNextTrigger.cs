/*
 * Turns a next-button click into a one-frame flag plus an event. The click sets IsTriggerNext and
 * raises OnTriggerNext, and LateUpdate clears the flag, so polling code sees it only during the
 * frame of the click. The listener is attached only while the component is enabled.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame
{
    [DisallowMultipleComponent]
    public class ResultNextTrigger : MonoBehaviour
    {
        [SerializeField]
        private Button m_nextButton;

        void OnEnable()
        {
            if (m_nextButton)
            {
                m_nextButton.onClick.AddListener(OnClickNextButton);
            }
        }

        void OnDisable()
        {
            if (m_nextButton)
            {
                m_nextButton.onClick.RemoveListener(OnClickNextButton);
            }
        }

        void OnClickNextButton()
        {
            this.IsTriggerNext = true;
            this.OnTriggerNext?.Invoke();
        }

        void LateUpdate()
        {
            this.IsTriggerNext = false;
        }

        public bool IsTriggerNext { get; private set; }

        public event Action OnTriggerNext;
    }
}
