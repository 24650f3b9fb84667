/*
 * Manages the execute button that trades the selected item. SelectItem keeps a single press
 * subscription, added when a selection starts and removed when it is cleared. It enables the
 * button only for an item that both the currency and the item allow to be consumed. Ready,
 * StartAction, Reset and Finish all clear the selection, and Pause either disables the button or
 * restores that rule.
 */
using System;
using UnityEngine;
using ChaseGame.UserData;

namespace ChaseGame.EventTrade
{
    internal class TradeAction : MonoBehaviour
    {
        // 機能が有効かどうか
        public bool IsEnable { get; private set; }

        // 処理が実行中かどうか
        public bool IsActive { get; private set; }

        // 父
        private TradeEvent TradeEvent;
        // タイプ判断用
        WeddingEvent.TradeType Type;
        // 花の数
        TradeCurrency Count;
        // 交換使用花ボタン及びそのUIパターン呼び出し。もろもろは花側のスクリプトで操作
        [SerializeField] private TradeExecuteButton TradeExecuteButton;
        // 現在選択してるアイテム
        TradeItem SelectedItem;
        // 花の数管理
        [SerializeField] private FlowerCount FlowerCount;
        // 交換所のカーテンと矢印タイプ。たまに花の交換
        [SerializeField] private Animator BaseAnim;

        // 準備
        internal void Setup(TradeEvent tradeEvent, TradeCurrency count, WeddingEvent.TradeType type)
        {
            this.TradeEvent = tradeEvent;
            Count = count;
            Type = type;
            IsEnable = true;
        }

        // 演出前の必要設定
        internal void Ready()
        {
            SelectItem(null);
            // ここ使用花周りのUI設定
            UpdateUIParts();
        }

        internal void StartAction()
        {
            SelectItem(null);
        }

        internal void Reset()
        {
            // 非アクティブになる時の処理
            SelectItem(null);
        }

        internal void Pause(bool isPause)
        {
            // 決定ボタンだけにする
            if (isPause)
            {
                TradeExecuteButton.SetEnable(false);
            }
            else
            {
                // Unpausing re-applies the same enable rule as SelectItem instead of simply
                // turning the button back on.
                TradeExecuteButton.SetEnable(SelectedItem == null ? false : Count.CanConsume(SelectedItem) && SelectedItem.CanConsume(1));
            }
        }

        internal void Finish()
        {
            SelectItem(null);
        }

        // 選択しているアイテムのセット
        // 最初は決定ボタンを灰にして、アイテムを選ぶと解除するパターン
        // 最初は決定ボタンを表示せず、アイテムを選ぶと表示 ← こっち
        internal void SelectItem(TradeItem item)
        {
            // 前回と違う場合の処理
            // 最初は非表示にする
            if (SelectedItem != item)
            {
                // 選ばれたアイテムが非選択で来たらイベントを消す
                if (item == null)
                {
                    TradeExecuteButton.OnPress -= PressTradeExecuteButton;
                }
                // アイテム選択状態からの切り替え
                else if (SelectedItem == null)
                {
                    // Switching between two non-null items adds nothing, because the handler is
                    // added only when moving from no selection and removed only when moving to
                    // none.
                    TradeExecuteButton.OnPress += PressTradeExecuteButton;
                }

                SelectedItem = item;
            }
            // 配置しているボタンを有効化して、選ばれているアイテムの交換可能性を比較
            TradeExecuteButton.SetEnable(SelectedItem == null ? false : Count.CanConsume(SelectedItem) && SelectedItem.CanConsume(1));
        }

        internal void PressTradeExecuteButton()
        {
            // The press forwards whatever item is selected at the moment it fires, so a selection
            // change after subscribing takes effect without resubscribing.
            TradeEvent.Trade(SelectedItem);
        }

        /// <summary>
        /// The base animator's trigger name is the type's enum value plus one, as text; for
        /// example, an enum value of 1 fires trigger "2".
        /// </summary>
        private void UpdateUIParts()
        {
            // 花の数
            FlowerCount.SetCurrency(Count, Type);
            // 左中央右配置と背景色
            BaseAnim.SetTrigger(((int)Type + 1).ToString());
            // 決定ボタン設定
            TradeExecuteButton.SetEnable(SelectedItem == null ? false : Count.CanConsume(SelectedItem) && SelectedItem.CanConsume(1));
        }

    }
}
