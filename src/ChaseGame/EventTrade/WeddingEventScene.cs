/*
 * Reports a skip whenever the decide input or the touch button triggers, or when a caller has set
 * the skip flag.
 */
using UnityEngine;


namespace ChaseGame.EventTrade
{
	internal class WeddingEventScene : MonoBehaviour,
		IEventPressSkip
	{
		[SerializeField] ButtonTrigger TouchTrigger;
		/***** IEventPressSkip *****/
		bool IsSkipRequest;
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
