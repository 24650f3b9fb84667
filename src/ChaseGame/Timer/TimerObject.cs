/*
 * Plays a count sound each time the timer's whole-number value changes while counting sound is
 * switched on.
 */
using UnityEngine;

namespace ChaseGame.Timer
{
    public class TimerObject : MonoBehaviour
    {
        TimerSystem m_TimerSystem;
        int m_LastCount = -1;

        public bool isCountSfx { get; private set; }

        public void SetTimerSystem(TimerSystem timerSystem) => m_TimerSystem = timerSystem;

        public TimerSystem GetTimerSystem() => m_TimerSystem;

        public void PlayCountSfx() => isCountSfx = true;

        public void StopCountSfx() => isCountSfx = false;

        void Update()
        {
            if (m_TimerSystem == null || !isCountSfx)
            {
                return;
            }
            var count = m_TimerSystem.NowInt;
            // Sounds on 5, 4, 3, 2 and 1 but not on 0 or after IsFinish; the starting value of -1
            // lets the first frame at 5 play.
            if (count != m_LastCount && count > 0 && count <= 5 && !m_TimerSystem.IsFinish)
            {
                UJKAudio.PlaySfx("SFX_SYS_COUNT1");
            }
            // The last count is not updated while sound is off, so if the count still equals that
            // stale value when sound is switched back on, nothing plays.
            m_LastCount = count;
        }
    }
}
