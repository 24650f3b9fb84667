/*
 * Wraps a shown text object, optionally with a timer, and can be yielded in a coroutine, where
 * each MoveNext checks the timer and the decide input. While the dialog is open, the given timer
 * object runs on this dialog's timer.
 */
using System.Collections;
using ChaseGame.Timer;
using TMPro;
using UnityEngine;

// A shown message: open until its timer runs out, the decide input or Close; closing removes it and gives the timer display back.
public class DialogOperator : IEnumerator
{
    readonly TextMeshProUGUI m_Text;
    readonly TimerSystem m_Timer;
    readonly TimerObject m_TimerObject;
    readonly TimerSystem m_PrevTimer;

    public DialogOperator(TextMeshProUGUI text, TimerSystem timer, TimerObject timerObject)
    {
        m_Text = text;
        m_Timer = timer;
        m_TimerObject = timerObject;
        // Read once here; later edits to the text don't change message.
        message = text.text;
        if (timerObject != null)
        {
            m_PrevTimer = timerObject.GetTimerSystem();
            timerObject.SetTimerSystem(timer);
        }
        Debug.Log($"dialog: {message}");
    }

    public string message { get; }
    public bool isClosed { get; private set; }

    public void Close()
    {
        // A second Close does nothing, so the earlier timer is put back only once.
        if (isClosed)
        {
            return;
        }
        isClosed = true;
        if (m_TimerObject != null)
        {
            m_TimerObject.SetTimerSystem(m_PrevTimer);
        }
        if (m_Text)
        {
            Object.Destroy(m_Text.gameObject);
        }
    }

    object IEnumerator.Current => null;

    bool IEnumerator.MoveNext()
    {
        // With no timer, the first MoveNext closes it.
        if (!isClosed && (!m_Timer || m_Timer.IsFinish || UJKIO.IsDecideTrigger()))
        {
            Close();
        }
        return !isClosed;
    }

    void IEnumerator.Reset()
    {
    }
}
