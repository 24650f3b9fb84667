using ChaseGame.Timer;
using TMPro;
using UnityEngine;

public static class MessageDialog
{
    public static DialogOperator CreateDialog(Transform parent, TimerObject timerObject, float displayTime, string message, TextAlignmentOptions alignment = TextAlignmentOptions.Center)
    {
        // The screen's timer shows the time the message stays up.
        if (timerObject != null)
        {
            var go = new GameObject("MessageDialog");
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            var timer = go.AddComponent<TimerSystem>();
            timer.StartTimer(displayTime);
            timerObject.SetTimerSystem(timer);
        }
        return new DialogOperator(message, displayTime);
    }
}
