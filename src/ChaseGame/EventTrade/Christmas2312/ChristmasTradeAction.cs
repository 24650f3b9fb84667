/*
 * Holds the selected shop item and drives the trade-execute button. The button is enabled only
 * when an item is selected, the currency allows it and the item can give one more. Pressing it
 * raises Trade on the shared TradeEvent with the selected item. Setup must run first, since
 * selecting an item reads the currency.
 */
namespace ChaseGame.EventTrade.Christmas2312
{
    using global::System;
    using UnityEngine;

    using static WeddingEvent;

    /// <summary>
    /// 購入アクション
    /// </summary>
    internal class ChristmasTradeAction : MonoBehaviour
    {
        /// <summary>
        /// 親
        /// </summary>
        private TradeEvent TradeEvent = null;
        /// <summary>
        /// 取引タイプ
        /// </summary>
        private TradeType Type = TradeType.NONE;
        /// <summary>
        /// 所持錠前情報
        /// </summary>
        private TradeCurrency Count = null;
        /// <summary>
        /// 有効か
        /// </summary>
        public bool IsEnable { get; private set; } = false;
        /// <summary>
        /// アクティブか
        /// </summary>
        public bool IsActive { get; private set; } = false;

        /// <summary>
        /// 取引を実行ボタン
        /// </summary>
        [SerializeField] private ChristmasTradeExecuteButton TradeExecuteButton = null;

        /// <summary>
        /// セットアップ
        /// </summary>
        internal void Setup(TradeEvent tradeEvent, TradeCurrency count, TradeType type, TradeItem firstSelectItem)
        {
            // Count is set before SelectItem because selecting a non-null item reads
            // Count.CanConsume.
            TradeEvent = tradeEvent;
            Count = count;
            Type = type;
            SelectItem(firstSelectItem);
            IsEnable = true;
        }
        /// <summary>
        /// 準備
        /// </summary>
        internal void Ready()
        {
        }
        /// <summary>
        /// 開始
        /// </summary>
        internal void StartAction()
        {
        }
        /// <summary>
        /// リセット
        /// </summary>
        internal void Reset()
        {
            SelectItem(null);
        }
        /// <summary>
        /// ポーズ
        /// </summary>
        internal void Pause(bool isPause)
        {
            // Pausing disables the button; unpausing recomputes the same rule SelectItem uses.
            if (isPause)
            {
                TradeExecuteButton.SetEnable(false);
            }
            else
            {
                TradeExecuteButton.SetEnable(SelectedItem != null && Count.CanConsume(SelectedItem) && SelectedItem.CanConsume(1));
            }
        }
        /// <summary>
        /// 終わり
        /// </summary>
        internal void Finish()
        {
            SelectItem(null);
        }

        /// <summary>
        /// 選択しているアイテム情報
        /// </summary>
        public TradeItem SelectedItem { get; set; } = null;

        /// <summary>
        /// アイテム選択
        /// </summary>
        internal void SelectItem(TradeItem item)
        {
            // The press handler is added only on a change from null to an item and removed only on
            // a change to null, so switching between items keeps exactly one subscription and one
            // press raises one trade.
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
            // Runs even when the item is unchanged, so calling SelectItem with the same item
            // refreshes the button state.
            TradeExecuteButton.SetEnable(SelectedItem != null && Count.CanConsume(SelectedItem) && SelectedItem.CanConsume(1));
        }
        /// <summary>
        /// 取引実行押下
        /// </summary>
        internal void PressTradeExecuteButton()
        {
            // Raises Trade with whatever is selected at press time.
            TradeEvent.Trade(SelectedItem);
        }
    }
}
