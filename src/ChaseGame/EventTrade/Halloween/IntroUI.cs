/*
 * Plays the event intro and waits for a decide input or a touch before playing its out animation.
 */
using System.Collections;
using UnityEngine;
using ChaseGame.UI;

namespace ChaseGame.EventTrade.Halloween
{
    public class IntroUI : MonoBehaviour
    {
        [SerializeField]
        private Animator IntroAnim;
        public bool IsEnable { get; private set; }
        public bool IsActive { get; private set; }

        [SerializeField]
        private ButtonTrigger TouchTrigger;  // マウスやタッチのクリック用の箇所

        internal void StartIntro()
        {
            StartCoroutine(CoIntroFlow());
        }

        /// <summary>
        /// IsActive stays true after the out trigger. Only IntroFinish clears it, and that also
        /// deactivates the object.
        /// </summary>
        private IEnumerator CoIntroFlow()
        {
            IsActive = true;

            IntroAnim.SetTrigger("in");

            // 決定か画面クリックで再生
            yield return new WaitWithCondition(10f, () =>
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
            this.gameObject.SetActive(false); //UIオブジェクトはDestroyorでは殺さない
            IsActive = false;
        }

        private bool IsDecideTrigger => UJKIO.IsDecideTrigger() || TouchTrigger.IsTriggered;

        private void CallIntroSE()
        {
        }
    }
}
