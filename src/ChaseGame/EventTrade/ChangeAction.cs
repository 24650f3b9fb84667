/*
 * Manages the button that switches the trade page to another type. Setup fixes whether switching
 * is allowed, and Ready either labels the button with a type or disables it. Between StartAction
 * and Finish, a press asks the parent TradeEvent to change to the target type.
 */
using UnityEngine;

namespace ChaseGame.EventTrade
{
    /// <summary>
    /// 交換と演出管理用のスクリプト
    /// </summary>
    internal class ChangeAction : MonoBehaviour
    {
        // 機能が有効かどうか
        public bool IsEnable { get; private set; }

        // 処理が実行中かどうか
        public bool IsActive { get; private set; }

        private TradeEvent TradeEvent;
        // ページ変更ボタンの有無
        private bool CanChange = false;
        // タイプ変更ボタン
        [SerializeField] private TradeChangeButton TradeChangeButton;

        // CanChangeがtrueなら変更ボタンを表示
        // 変更する物が有るなら('この場合はボタンがあるか)
        // どれに変更するのかの判別したい
        private WeddingEvent.TradeType TargetType = WeddingEvent.TradeType.NONE;

        // 準備
        internal void Setup(TradeEvent tradeEvent, bool canChange)
        {
            this.TradeEvent = tradeEvent;
            IsEnable = true;
            CanChange = canChange;
        }

        // 演出前の必要設定
        internal void Ready(WeddingEvent.TradeType type)
        {
            if (CanChange)
            {
                TradeChangeButton.SetType(type);
            }
            else
            {
                TradeChangeButton.SetEnable(false);
            }
        }

        internal void StartAction(WeddingEvent.TradeType targetType)
        {
            IsActive = true;
            TargetType = targetType;

            // CanChange is set only in Setup, so StartAction and Finish see the same value and the
            // press handler is removed exactly when it was added.
            if (CanChange)
            {
                TradeChangeButton.OnPress += PressTradeChangeButton;
            }
        }

        internal void Finish()
        {
            if (CanChange)
            {
                TradeChangeButton.OnPress -= PressTradeChangeButton;
            }

            IsActive = false;
        }

        private void PressTradeChangeButton()
        {
            TradeEvent.ChangeType(TargetType);
        }
    }
}
