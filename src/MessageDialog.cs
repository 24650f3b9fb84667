using ChaseGame.Timer;
using TMPro;
using UnityEngine;

public static class MessageDialog
{
    // Shows the message under the parent for displayTime seconds, counted down on the given timer display.
    public static DialogOperator CreateDialog(Transform parent, TimerObject timerObject, float displayTime, string message, TextAlignmentOptions alignment = TextAlignmentOptions.Center)
    {
        var go = new GameObject("MessageDialog", typeof(RectTransform));
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
        }
        var text = go.AddComponent<TextMeshProUGUI>();
        text.text = message;
        text.alignment = alignment;
        var timer = go.AddComponent<TimerSystem>();
        timer.StartTimer(displayTime);
        return new DialogOperator(text, timer, timerObject);
    }
}
