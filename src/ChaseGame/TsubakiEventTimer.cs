/*
 * Shows the countdown with its starting time but pauses it right after starting, so set-up does
 * not count down.
 */
namespace ChaseGame
{
    public class TsubakiEventTimer : EventTimer
    {
        public override void SetTimer(float timer)
        {
            // タイマー自体は反応させない
            timerObject.gameObject.SetActive(true);
            timerObject.SetTimerSystem(timerSystem);
            timerSystem.StartTimer(timer);
            timerSystem.PauseTimer();
        }
    }
}
