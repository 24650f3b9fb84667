/*
 * Invisible trigger that, when an object tagged Player enters it, announces its configured phase
 * and progress through the common event's OnReachDistination. It then deactivates its own
 * GameObject, so it fires once until something reactivates it.
 */
using UnityEngine;
using System;

namespace ChaseGame.Tutorial
{
    /// <summary>
    /// チュートリアルコマンド再生トリガー
    /// </summary>
    public class TutorialInvisibleCheckPoint : MonoBehaviour, IDisposable
    {
        /// <summary>
        /// チュートリアルの断章
        /// </summary>
        [SerializeField]
        private TutorialPhase phase;

        /// <summary>
        /// プレイヤーがトリガーを通過した際のイベント
        /// </summary>
        private TutorialCommonEvent enterEvent;

        public TutorialPhase Phase 
        { 
            get 
            {
                return phase;
            }
        }

        /// <summary>
        /// イベントオブジェクトの参照をセット
        /// </summary>
        /// <param name="e"></param>
        public void SetEvent(TutorialCommonEvent e)
        {
            enterEvent = e;
        }

        public void Dispose()
        {
            if (this.enterEvent != null)
            {
                // Dropping the reference stops any later trigger from firing, because
                // OnTriggerEnter requires it.
                enterEvent = null;
            }
        }

        void OnTriggerEnter(Collider other)
        {
            if (other.tag == "Player" && enterEvent != null)
            {
                // The call is null-conditional, so with no subscribers the checkpoint still
                // deactivates.
                enterEvent.OnReachDistination?.Invoke(phase, progress);

                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 元気君の到達段階（１回目・２回目）
        /// </summary>
        [SerializeField]int progress;
    }
}
