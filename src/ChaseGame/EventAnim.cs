using System.Collections;
using UnityEngine;

namespace ChaseGame
{
    internal class EventAnim : MonoBehaviour
    {
        [SerializeField] public Animator sceneAnim;
        [SerializeField] public string animTrigger;
        [SerializeField] private ButtonTrigger TouchTrigger;

        /// <summary>
        /// Done once layer 0 reaches the end of its clip, which is a normalized time of 1 or more.
        /// </summary>
        public bool IsComplete => sceneAnim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f;
        public bool IsSkipRequested { get => UJKIO.IsDecideTrigger() || TouchTrigger.IsTriggered || IsSkipRequest; set => IsSkipRequest = value; }

        protected bool IsSkipRequest;

        public virtual IEnumerator Play(float wait = 0f)
        {
            sceneAnim.SetTrigger(animTrigger);
            // Waits one frame so the trigger can take effect before IsComplete checks the new
            // state. Otherwise the finished previous state could end the wait at once.
            yield return null;
            yield return new WaitUntil(() => IsComplete);
        }
    }

}
