/*
 * Title shutter for the Halloween event. For the FIRST trade type it plays its own "in" trigger
 * and uses the base close with the given time. Otherwise it sets the base timing fields and fires
 * a configurable trigger on the base animator.
 */
using ChaseGame.EventTrade.Wedding;
using UnityEngine;

namespace ChaseGame.EventTrade.Halloween
{
    public class HalloweenEventTitle : EventShutter
    {
        [SerializeField]
        private Animator animator;

        [SerializeField]
        private string secondAnimCloseTrigger;

        public void Close(WeddingEvent.TradeType type, float time)
        {
            if (type == WeddingEvent.TradeType.FIRST)
            {
                animator.SetTrigger("in");
                Close(time);
                return;
            }

            // These fields mirror what the base close needs so IsClosed can become true after
            // requireTime.
            requireTime = time;
            startTime = Time.time;
            IsClosed = false;

            anim.SetTrigger(secondAnimCloseTrigger);

            IsOpened = false;
        }

        public virtual void CallTitleVoice() => UJKAudio.PlaySysVox("W_BINGO1");
    }
}
