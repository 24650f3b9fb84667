/*
 * Plays the intro animation and waits for a decide input or a touch to dismiss it. IsActive
 * becomes true when the intro starts and false only in IntroFinish, which also hides the object.
 * Callers wait on IsActive, so something must call IntroFinish for that wait to end.
 */
using System.Collections;
using UnityEngine;

namespace ChaseGame.EventTrade.Idol
{
    public class IntroUI : MonoBehaviour
    {
        [SerializeField]
        Animator IntroAnim;
        [SerializeField]
        ButtonTrigger TouchTrigger;

        public bool IsEnable { get; private set; }
        public bool IsActive { get; private set; }

        internal void StartIntro()
        {
            StartCoroutine(CoIntroFlow());
        }
        IEnumerator CoIntroFlow()
        {
            IsActive = true;
            IntroAnim.SetTrigger("in");

            // Passes 8.0 and a predicate to WaitWithCondition. The predicate plays the intro sound
            // effect once the decide input or the touch fires.
            yield return new WaitWithCondition(8.0f, () =>
            {
                if (IsDecideTrigger)
                {
                    CallIntroSE();
                    return true;
                }
                return false;
            });

            IntroAnim.SetTrigger("out");
        }

        public void IntroFinish()
        {
            gameObject.SetActive(false);
            IsActive = false;
        }

        /// <summary>
        /// Either keyboard or pad decide input through UJKIO, or the touch button, counts as a
        /// decision.
        /// </summary>
        private bool IsDecideTrigger => UJKIO.IsDecideTrigger() || TouchTrigger.IsTriggered;

        private void CallIntroSE()
        {
        }
    }
}
