/*
 * Title shutter for the idol event that overrides both trade-title voice calls with its own system
 * voice cues.
 */
using UnityEngine;

namespace ChaseGame.EventTrade.Idol
{
    public class IdolEventTitle : WeddingEventTitle
    {
        public override void CallTradeTitleFirstVoice()
        {
            OBLAZAAudio.PlaySysVox("W_LIVE1");
        }

        public override void CallTradeTitleSecondVoice()
        {
            OBLAZAAudio.PlaySysVox("W_LIVE2");
        }
    }
}
