using UnityEngine;

namespace ChaseGame
{
    // Holds the battle HUD state that the game UI events report.
    public class GameUIEventReceiver : MonoBehaviour
    {
        private IGameUIEvent gameUIEvent;

        public int TimeLeft { get; private set; }
        public int[] Scores { get; } = new int[2];

        public void SetEvent(IGameUIEvent uiEvent)
        {
            Unset();
            gameUIEvent = uiEvent;
            gameUIEvent.OnTimerChange += onTimerChange;
            gameUIEvent.OnScoreChange += onScoreChange;
        }

        private void onTimerChange(int time) => TimeLeft = time;

        private void onScoreChange(int team, int score)
        {
            if (0 <= team && team < Scores.Length) Scores[team] = score;
        }

        private void Unset()
        {
            if (gameUIEvent == null) return;
            gameUIEvent.OnTimerChange -= onTimerChange;
            gameUIEvent.OnScoreChange -= onScoreChange;
            gameUIEvent = null;
        }

        void OnDestroy() => Unset();
    }
}
