/*
 * A countdown timer advanced by Unity's per-frame Update. StartTimer sets the seconds left. Each
 * frame while running, Update subtracts frame time multiplied by the tick rate. On reaching zero
 * it stops, sets IsFinish and invokes every subscriber once. Pause and Resume only toggle running
 * and leave the remaining time as it is.
 */
using System;
using UnityEngine;

namespace ChaseGame.Timer
{
    public class TimerSystem : MonoBehaviour
    {
        /// <summary>
        /// In aging mode time drains ten times faster, so a 30-second start ends after about 3 real
        /// seconds.
        /// </summary>
        const float AgingTickRate = 10f;

        float m_Remain;
        bool m_Running;
        float m_TickRate = 1f;
        event Action m_OnTimeUp;

        public bool IsFinish { get; private set; }
        public float Now => m_Remain;
        public int NowInt => Mathf.CeilToInt(m_Remain);

        public void StartTimer(float seconds)
        {
            m_Remain = seconds;
            // A start of zero or less counts as finished at once and never invokes the
            // subscribers, because Update does not count down while stopped.
            IsFinish = seconds <= 0f;
            m_Running = !IsFinish;
        }

        public void PauseTimer() => m_Running = false;

        /// <summary>
        /// Resume has no effect after the timer has finished, or after ResetTimer has set the
        /// remaining time to zero.
        /// </summary>
        public void ResumeTimer() => m_Running = !IsFinish && m_Remain > 0f;

        public void ResetTimer()
        {
            m_Remain = 0f;
            m_Running = false;
            IsFinish = false;
        }

        public void Subscribe(Action onTimeUp) => m_OnTimeUp += onTimeUp;

        public void SetTickTimeAgingMode(bool aging) => m_TickRate = aging ? AgingTickRate : 1f;

        void Update()
        {
            if (!m_Running)
            {
                return;
            }
            // Clamping at zero keeps Now from going negative. NowInt rounds up, so 0.2 seconds
            // left reads as 1.
            m_Remain = Mathf.Max(0f, m_Remain - Time.deltaTime * m_TickRate);
            if (m_Remain <= 0f)
            {
                m_Running = false;
                IsFinish = true;
                m_OnTimeUp?.Invoke();
            }
        }
    }
}
