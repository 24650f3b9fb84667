/*
 * Shared base for treasure scenes: an event timer, a WaitTime setting used as the selection time,
 * and a skip request from the decide input, the touch button or a flag set by code.
 */
using UnityEngine;

namespace ChaseGame
{
	abstract class TreasureEventScene : MonoBehaviour, IEventPressSkip
	{
		// タイマー
		[SerializeField]
		public EventTimer Timer;

		// スキップボタン
		[SerializeField]
		ButtonTrigger TouchTrigger;
		protected bool IsSkipRequest = false;

		public bool IsSkipRequested
		{
			get { return UJKIO.IsDecideTrigger() || TouchTrigger.IsTriggered || IsSkipRequest; }
			set { IsSkipRequest = value; }
		}

		[SerializeField]
		public int WaitTime = 60;
	}
}
