using ChaseGame.Timer;
using TMPro;
using UnityEngine;

public static class MessageDialog
{
    public static DialogOperator CreateDialog(Transform parent, TimerObject timerObject, float displayTime, string message, TextAlignmentOptions alignment = TextAlignmentOptions.Center)
    {
        return new DialogOperator(message, displayTime);
    }
}
