/*
 * Runs the countdown for the trade screen. Ready loads the stored time limit into the timer,
 * StartAction starts it with Finish as its callback, and Pause stops or resumes it. Finish reports
 * time-up to the parent TradeEvent and halts the timer.
 */
using UnityEngine;
using ChaseGame.UserData;

namespace ChaseGame.EventTrade
{
    /// <summary>
    ///  残り時間を管理する
    /// </summary>
    internal class CheckTimerAction : MonoBehaviour
    {
        // 機能が有効かどうか
        public bool IsEnable { get; private set; }

        // 処理が実行中かどうか
        public bool IsActive { get; private set; }

        // 父
        private TradeEvent TradeEvent;
        // 演出時間
        [SerializeField] private EventTimer timer;
        // 制限時間 
        int Time;

        // 準備
        internal void Setup(TradeEvent tradeEvent, int time)
        {
            this.TradeEvent = tradeEvent;
            IsEnable = true;
            Time = time;
        }

        // 演出前の必要設定
        internal void Ready()
        {
            timer.SetTimer(Time, true);
        }

        internal void Pause(bool isPause)
        {
            if (isPause)
            {
                timer.PauseTimer();
            }
            else
            {
                timer.StartTimer();
            }
        }

        internal void StartAction()
        {
            IsActive = true;

            // Finish is handed to the timer here, and this is the path by which time-up reaches
            // TradeEvent.
            timer.StartTimer(Finish);
        }

        internal void Finish()
        {
            // 時間切れ
            // 演出終了時にシーケンスが実行中かどうか効かない
            TradeEvent.TimeUp();
            // stop
            timer.PauseTimer();
            IsActive = false;
        }
    }
}
