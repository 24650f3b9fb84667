/*
 * Extends the event shutter so FIRST uses the base close while any other type fires its own
 * animator trigger, setting the same timing and state fields itself. It also plays a separate
 * system voice for each tier.
 */
using UnityEngine;
namespace ChaseGame.EventTrade
{
	public class WeddingEventTitle : EventShutter
	{
		[SerializeField] string secondAnimCloseTrigger;

		public void Close(WeddingEvent.TradeType type, float time)
		{
			if (type == WeddingEvent.TradeType.FIRST)
			{
				Close(time);
				return;
			}

			requireTime = time;
			startTime = Time.time;
			IsClosed = false;

			anim.SetTrigger(secondAnimCloseTrigger);
			IsOpened = false;
		}

		public virtual void CallTradeTitleFirstVoice()
		{
			OBLAZAAudio.PlaySysVox("W_WEDDING1");
		}
		public virtual void CallTradeTitleSecondVoice()
		{
			OBLAZAAudio.PlaySysVox("W_WEDDING2");
		}
	}
}
