/*
 * Runs the reward display for a traded item. StartAction sets IsActive, then a coroutine waits on
 * EventTotalReward.Init and then Play(10.0f) before Finish clears IsActive, so callers can poll
 * IsActive to see when it has ended.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ChaseGame.EventTrade
{
    internal class TradeRewardAction : MonoBehaviour
    {
        [SerializeField] private EventTotalReward EventTotalReward;

        private TradeEvent TradeEvent;
        public bool IsEnable { get; private set; }
        public bool IsActive { get; private set; }

        internal void Setup(TradeEvent tradeEvent)
        {
            TradeEvent = tradeEvent;
            // IsEnable is set only here and is never cleared within this class.
            IsEnable = true;
        }

        internal void Ready()
        {
        }

        internal void StartAction(ItemIconPool icon, TradeItem item)
        {
            IsActive = true;

            StartCoroutine(CoGetReward(icon, item));
        }

        private IEnumerator CoGetReward(ItemIconPool icon, TradeItem item)
        {
            yield return EventTotalReward.Init(icon, item.ID);
            yield return EventTotalReward.Play(10.0f);

            Finish();
        }

        internal void Finish()
        {
            IsActive = false;
        }
    }
}
