/*
 * Controls the trade screen's exit button. StartAction hooks the press handler, unlocks the button
 * and starts its play state, and Finish undoes these steps in reverse order. A press therefore
 * forwards an exit request to the parent TradeEvent only while the action is active.
 */
using UnityEngine;
using ChaseGame.UserData;

namespace ChaseGame.EventTrade
{
    // タイプ張り替えによる花件数の補正終了と途中退出を管理
    internal class ExitAction : MonoBehaviour
    {
        // 機能が有効かどうか
        public bool IsEnable { get; private set; }

        // 処理が実行中かどうか
        public bool IsActive { get; private set; }

        // 父
        private TradeEvent TradeEvent;
        // 詳細切り替えアニメ
        [SerializeField] private TradeExitButton TradeExitButton;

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

            TradeExitButton.OnPress += PressTradeExitButton;
            // 演出連結により決定は出来る
            TradeExitButton.SetLock(false);

            TradeExitButton.SetPlay(true);
        }

        internal void Finish()
        {
            // 停止
            TradeExitButton.SetPlay(false);
            // Locking after stopping, and unhooking last, puts the button back in the state it had
            // before StartAction.
            TradeExitButton.SetLock(true);

            TradeExitButton.OnPress -= PressTradeExitButton;

            IsActive = false;
        }

        private void PressTradeExitButton()
        {
            TradeEvent.RequestExit();
        }
    }
}
