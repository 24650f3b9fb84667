/*
 * Tracks which trade item button is selected. StartAction hooks every button's press, and a press
 * resets the previously selected button, selects the new one and reports its item to TradeEvent.
 * SelectCursor selects by item instead of by button, and Finish unhooks the buttons and clears the
 * selection.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ChaseGame.UserData;

namespace ChaseGame.EventTrade
{
    // 商品ボタンの選択と演出処理
    internal class SelectAction : MonoBehaviour
    {
        // 機能が有効かどうか
        public bool IsEnable { get; private set; }

        // 処理が実行中かどうか
        public bool IsActive { get; private set; }

        // 父
        private TradeEvent TradeEvent;
        // 商品ボタン
        [SerializeField] private List<TradeItemButton> TradeItemButtons;
        // 選択中のボタン
        private TradeItemButton SelectedButton;

        // 準備
        internal void Setup(TradeEvent tradeEvent)
        {
            this.TradeEvent = tradeEvent;
            IsEnable = true;
        }

        // 演出前の必要設定
        internal void Ready()
        {
        }

        internal void StartAction()
        {
            IsActive = true;

            SelectedButton = null;
            foreach (var button in TradeItemButtons)
            {
                button.OnPress += PressSelectTradeItem;
            }
        }

        internal void Reset()
        {
            // 不要かもだけどここでごリセットする
            SelectedButton?.Reset();
        }

        // アイテムを指定して選択を変更する
        internal void SelectCursor(TradeItem item)
        {
            // 初期カーソルフォーカス
            var initSelect = TradeItemButtons.FirstOrDefault(x => x.CurrentItem == item);
            // When no button shows the item, initSelect is null, which clears the selection and
            // reports null to TradeEvent.
            PressSelectTradeItem(initSelect);
        }

        internal void Finish()
        {
            foreach (var button in TradeItemButtons)
            {
                button.OnPress -= PressSelectTradeItem;
            }
            SelectedButton?.Reset();
            SelectedButton = null;

            IsActive = false;
        }

        private void PressSelectTradeItem(TradeItemButton item)
        {
            // The old button is reset before the new one is selected, so at most one button shows
            // as selected. Pressing the button that is already selected resets it and then selects
            // it again.
            SelectedButton?.Reset();
            SelectedButton = item;
            SelectedButton?.Select();

            if (item == null)
            {
                TradeEvent.SelectItem(null);
                return;
            }

            TradeEvent.SelectItem(item.CurrentItem);
        }
    }
}
