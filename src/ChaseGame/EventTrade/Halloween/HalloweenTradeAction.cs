/*
 * Keeps the selected trade item for one trade type and keeps the execute button in step with it.
 * Setup stores the event, the currency and the type, then selects the first item. After that,
 * SelectItem, Reset, Finish and Pause each recompute whether the button is enabled. Pressing the
 * button forwards the selected item to TradeEvent.Trade.
 */
using System;
using UnityEngine;

namespace ChaseGame.EventTrade.Halloween
{
    class HalloweenTradeAction : MonoBehaviour
    {
        TradeEvent TradeEvent;
        WeddingEvent.TradeType Type;
        TradeCurrency Count;

        [SerializeField]
        HalloweenTradeExecuteButton TradeExecuteButton;

        public bool IsEnable { get; private set; }
        public bool IsActive { get; private set; }

        public TradeItem SelectedItem { get; set; }

        internal void Setup(TradeEvent tradeEvent, TradeCurrency count, WeddingEvent.TradeType type, TradeItem firstSelectItem)
        {
            TradeEvent = tradeEvent;
            Count = count;
            Type = type;

            SelectItem(firstSelectItem);
            IsEnable = true;
        }

        internal void Ready()
        {
        }

        internal void StartAction()
        {

        }

        internal void Reset() => SelectItem(null);

        internal void Pause(bool isPause)
        {
            if (isPause)
            {
                TradeExecuteButton.SetEnable(false);
            }
            else
            {
                // Unpausing recomputes the enable state instead of restoring it blindly. The
                // button turns on only if an item is selected, the currency covers it, and one
                // unit of it can be consumed.
                TradeExecuteButton.SetEnable(SelectedItem != null && Count.CanConsume(SelectedItem) && SelectedItem.CanConsume(1));
            }
        }

        internal void Finish()
        {
            SelectItem(null);
        }

        /// <summary>
        /// The press handler is added only when the selection goes from null to an item, and
        /// removed only when it goes from an item to null. Switching between two items keeps the
        /// single subscription.
        /// </summary>
        internal void SelectItem(TradeItem item)
        {
            if (SelectedItem != item)
            {
                if (item == null)
                {
                    TradeExecuteButton.OnPress -= PressTradeExecuteButton;
                }
                else if (SelectedItem == null)
                {
                    TradeExecuteButton.OnPress += PressTradeExecuteButton;
                }

                SelectedItem = item;
            }

            // This runs even when the item is unchanged, so a change in currency is picked up by
            // reselecting the same item.
            TradeExecuteButton.SetEnable(SelectedItem != null && Count.CanConsume(SelectedItem) && SelectedItem.CanConsume(1));
        }

        internal void PressTradeExecuteButton()
        {
            TradeEvent.Trade(SelectedItem);
        }
    }
}
