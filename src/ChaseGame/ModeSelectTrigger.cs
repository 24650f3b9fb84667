using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame
{
    /// <summary>
    /// Turns button clicks into one-frame flags that other scripts poll in Update. A flag set by a
    /// click stays true until this component's LateUpdate clears it.
    /// </summary>
    [DisallowMultipleComponent]
    public class ModeSelectTrigger : MonoBehaviour
    {
        /// <summary>
        /// 決定するボタン
        /// </summary>
        [SerializeField] private Button m_decideButton;

        /// <summary>
        /// 遊び方を見るボタン
        /// </summary>
        [SerializeField] private Button m_informationButton;

        // ================================================

        /// <summary>
        /// 決定するボタンが押された
        /// </summary>
        public bool IsTriggerDecide { get; private set;}

        /// <summary>
        /// 遊び方を見るが押された
        /// </summary>
        public bool IsTriggerShowInformation { get; private set;}

        /// <summary>
        /// Informationのインタラクタブル
        /// </summary>
        public bool IsInteractableInformation
        {
            get
            {
                // A missing button reads as not interactable, and setting the value on it does
                // nothing.
                if(!m_informationButton) { return false; }
                return m_informationButton.interactable;
            }
            set
            {
                if(!m_informationButton) { return; }
                m_informationButton.interactable = value;
            }
        }
        // ================================================

        // ---------------
        private void OnEnable()
        {
            if(m_decideButton)
            {
                // Listeners are added in OnEnable and removed in OnDisable, so re-enabling the
                // object never registers the same handler twice.
                m_decideButton.onClick.AddListener(OnClickDecideButton);
            }

            if(m_informationButton)
            {
                m_informationButton.onClick.AddListener(OnClickInformationButton);
            }
        }

        // ---------------
        private void OnDisable()
        {
            if(m_decideButton)
            {
                m_decideButton.onClick.RemoveListener(OnClickDecideButton);
            }
            
            if(m_informationButton)
            {
                m_informationButton.onClick.RemoveListener(OnClickInformationButton);
            }
        }

        // ---------------
        private void LateUpdate()
        {
            // Clears the flags after every other Update has had a chance to read them. Without
            // this, a single click would count as a trigger on every later frame.
            IsTriggerDecide = false;
            IsTriggerShowInformation = false;
        }

        // ---------------
        private void OnClickDecideButton()
        {
            IsTriggerDecide = true;
        }

        // ---------------
        private void OnClickInformationButton()
        {
            IsTriggerShowInformation = true;
        }

    }
}
