/*
 * A tradeable item with a fixed price and a purchase limit, where a limit of INFINITE (-1) means
 * unlimited. Consume counts purchases and notifies ChangeValue when the count changes.
 */
using System;
using UnityEngine;

namespace ChaseGame.EventTrade
{
    public class TradeItem
    {
        public const int INFINITE = -1;

        public string ID { get; }
        public int Price { get; }

        public string PriceString { get { return Price.ToString().ConvertFullWidthChar(); } }

        public string RemainString
        {
            get
            {
                if (_Max != INFINITE)
                {
                    // Example: a limit of 3 with 5 acquired shows 0, never a negative number.
                    return Math.Max(_Max - _Acquired, 0).ToString().ConvertFullWidthChar();
                }
                else
                {
                    return "∞";
                }
            }
        }

        public int Remain
        {
            get
            {
                if (_Max != INFINITE)
                {
                    return Math.Max(_Max - _Acquired, 0);
                }
                else
                {
                    return INFINITE;
                }
            }
        }

        public bool CanConsume(int count = 1)
        {
            // Example: a limit of 5 with 3 acquired allows a count of 2 but not 3, and an
            // unlimited item always allows.
            return _Max == INFINITE || Remain >= count;
        }

        public bool IsSoldOut
        {
            get
            {
                // Unlimited items are never sold out, since Remain then returns INFINITE.
                if (Remain != INFINITE && Remain <= 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public TradeItem(string id, int price, int acquired, int max)
        {
            ID = id;
            Price = price;

            // The fields are set directly, bypassing AcquiredCount, so construction raises no
            // ChangeValue event. The field initializers below run before this body, so these
            // values win.
            _Acquired = acquired;
            _Max = max;
        }

        private int _Acquired = 0;
        private int _Max = INFINITE;

        public int AcquiredCount
        {
            get
            {
                return _Acquired;
            }
            private set
            {
                if (_Acquired != value)
                {
                    _Acquired = value;
                    ChangeValue.InvokeSafety(this);
                }
            }
        }

        /// <summary>
        /// Consume does not check CanConsume, so acquired can pass the limit; Remain then stays
        /// clamped at 0.
        /// </summary>
        public void Consume(int value = 1)
        {
            AcquiredCount += value;
        }

        public Action<TradeItem> ChangeValue { get; set; }
    }
}
