/*
 * Reports a skip when the decide input fires, the touch button is triggered, or a skip was set
 * through IsSkipRequested; setting it false clears only the stored flag, not live input.
 */
using UnityEngine;

namespace ChaseGame.EventTrade
{
    internal class YocchandoEventScene : MonoBehaviour, IEventPressSkip
    {
        [SerializeField]
        private ButtonTrigger TouchTrigger;
        private bool IsSkipRequest;
        public bool IsSkipRequested
        {
            get
            {
                return UJKIO.IsDecideTrigger() || TouchTrigger.IsTriggered || IsSkipRequest;
            }
            set
            {
                IsSkipRequest = value;
            }
        }
    }
}
