/*
 * Holds an integer currency amount, notifies ChangeValue whenever Add or Consume actually changes
 * it, and formats it for display with a cap of 9999.
 */
using System;
using UnityEngine;

namespace ChaseGame.EventTrade
{
    public class TradeCurrency
    {
        private int _Count = 0;

        private const int MAX_CURRENCY = 9999;

        public Action<TradeCurrency> ChangeValue { get; set; }

        public TradeCurrency(int count)
        {
            _Count = count;
        }

        public int Count
        {
            get
            {
                return _Count;
            }
            private set
            {
                // Setting an equal value raises no event, so Add(0) stays silent.
                if (_Count != value)
                {
                    _Count = value;
                    ChangeValue.InvokeSafety(this);
                }
            }
        }

        public string CountString
        {
            // The cap applies only to the display: a Count of 12000 shows as 9999 while the stored
            // value stays 12000.
            get { return Math.Min(MAX_CURRENCY, Count).ToString().ConvertFullWidthChar(); }
        }

        public void Add(int value)
        {
            Count += value;
        }

        public bool CanConsume(TradeItem item)
        {
            return Count >= item.Price;
        }

        public void Consume(int value)
        {
            Count -= value;
        }
    }
}
