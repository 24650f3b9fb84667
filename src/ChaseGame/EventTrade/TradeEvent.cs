/*
 * Holds delegate properties that act as shared events for the trade screen; the lockable buttons
 * add a handler to UILock in OnEnable and remove it in OnDisable.
 */
using System;
using UnityEngine;

namespace ChaseGame.EventTrade
{
    internal class TradeEvent : MonoBehaviour
    {
        public Action<int, WeddingEvent.TradeType> GetBattleReward { get; set; }
        public Action<WeddingEvent.TradeType> ChangeType { get; set; }
        public Action<int> ChangePage { get; set; }
        public Action PageUpdated { get; set; }
        public Action TimeUp { get; set; }
        public Action RequestExit { get; set; }
        public Action<TradeItem> SelectItem { get; set; }
        public Action<TradeItem> Trade { get; set; }
        public Action<bool> UILock { get; set; }
    }
}
