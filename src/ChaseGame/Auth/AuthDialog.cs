using System.Text;
using ChaseGame.Timer;
using UnityEngine;

namespace ChaseGame.Auth
{
    public class AuthDialog : MonoBehaviour
    {
        public enum Status
        {
            Processing,
            Finish,
            Break,
        }

        public const int PinLength = 4;

        readonly StringBuilder m_Input = new StringBuilder();
        TimerSystem m_TimerSystem;

        public Status DialogStatus { get; private set; } = Status.Processing;
        public string CardPass { get; private set; }

        public void SetTimerSystem(TimerSystem timerSystem) => m_TimerSystem = timerSystem;

        public void InputDigit(int digit)
        {
            if (DialogStatus != Status.Processing || digit < 0 || digit > 9)
            {
                return;
            }
            m_Input.Append(digit);
            if (m_Input.Length >= PinLength)
            {
                CardPass = m_Input.ToString();
                DialogStatus = Status.Finish;
            }
        }

        public void Cancel()
        {
            if (DialogStatus == Status.Processing)
            {
                DialogStatus = Status.Break;
            }
        }

        public void Destroy() => Destroy(gameObject);

        void Update()
        {
            if (DialogStatus == Status.Processing && m_TimerSystem != null && m_TimerSystem.IsFinish)
            {
                DialogStatus = Status.Break;
            }
        }
    }
}
