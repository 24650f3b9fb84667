/*
 * Title shutter that closes differently per trade stage and plays a title voice; both voice
 * methods use the same cue and are virtual so subclasses can replace it.
 */
using UnityEngine;
using UnityEngine.Events;

namespace ChaseGame.EventTrade
{
    public class YocchandoEventTitle : EventShutter
    {
        [SerializeField]
        private string secondAnimCloseTrigger;

        public void Close(WeddingEvent.TradeType type, float time)
        {
            if (type == WeddingEvent.TradeType.FIRST)
            {
                Close(time);
                return;
            }
            // For later stages it mirrors the base close bookkeeping but fires the second-stage
            // animation trigger instead.
            requireTime = time;
            startTime = Time.time;
            IsClosed = false;
            anim.SetTrigger(secondAnimCloseTrigger);
            IsOpened = false;
        }

        public virtual void CallTradeTitleFirstVoice()
        {
            OBLAZAAudio.PlaySysVox("W_EVENT1");
        }

        public virtual void CallTradeTitleSecondVoice()
        {
            OBLAZAAudio.PlaySysVox("W_EVENT1");
        }
    }
}
