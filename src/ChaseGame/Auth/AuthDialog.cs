/*
 * Collects a four-digit PIN and checks it for the current card with a server request. DialogStatus
 * goes from Processing to Finish on success. It goes to Break after three rejected checks, after
 * Cancel, or when the timer finishes. Callers poll DialogStatus and read CardPass once it is
 * Finish.
 */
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
        public const int MissCountMax = 3;

        readonly StringBuilder m_Input = new StringBuilder();
        TimerSystem m_TimerSystem;
        /// <summary>
        /// Counts rejected checks for this dialog only; it is never reset.
        /// </summary>
        int m_MissCount;

        public Status DialogStatus { get; private set; } = Status.Processing;
        public string CardPass { get; private set; }

        public void SetTimerSystem(TimerSystem timerSystem) => m_TimerSystem = timerSystem;

        public void InputDigit(int digit)
        {
            // Input is ignored once the dialog has left Processing, and digits outside 0 to 9 are
            // dropped.
            if (DialogStatus != Status.Processing || digit < 0 || digit > 9)
            {
                return;
            }
            m_Input.Append(digit);
            // Nothing is sent until the fourth digit arrives.
            if (m_Input.Length < PinLength)
            {
                return;
            }
            // The card's PIN is checked on the server: a wrong one clears the input, and the third ends the check.
            var pass = m_Input.ToString();
            // Cleared right after the PIN is taken, whether it turns out right or wrong, so later
            // digits build a new attempt while the reply is pending.
            m_Input.Clear();
            var card = UJKPlaySession.Instance.cardUid;
            // The reply comes back in the callback; until then DialogStatus stays Processing.
            KAMUNITY.XrpcModuleCardmng.XrpcMethodAuthpass.Request("", card.type, card.uid, pass, false, (xrpc, res, cb_param) =>
            {
                // Example: two rejected PINs leave m_MissCount at 2 and the dialog in Processing;
                // a third makes it 3 and sets Break.
                if (!xrpc.Status.HasError())
                {
                    CardPass = pass;
                    DialogStatus = Status.Finish;
                }
                else if (++m_MissCount >= MissCountMax)
                {
                    DialogStatus = Status.Break;
                }
            }, null);
        }

        public void Cancel()
        {
            // Cancel has no effect after Finish or Break.
            if (DialogStatus == Status.Processing)
            {
                DialogStatus = Status.Break;
            }
        }

        /// <summary>
        /// Destroys the whole GameObject, not just this component.
        /// </summary>
        public void Destroy() => Destroy(gameObject);

        void Update()
        {
            // The timer only ends a dialog that is still in Processing; with no timer set, Update
            // never ends it.
            if (DialogStatus == Status.Processing && m_TimerSystem != null && m_TimerSystem.IsFinish)
            {
                DialogStatus = Status.Break;
            }
        }
    }
}
