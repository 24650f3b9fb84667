using System.Collections;
using UnityEngine;

public class DialogOperator : IEnumerator
{
    readonly float m_EndTime;

    public DialogOperator(string message, float displayTime)
    {
        this.message = message;
        m_EndTime = Time.time + displayTime;
        Debug.Log($"dialog: {message}");
    }

    public string message { get; }
    public bool isClosed { get; private set; }

    public void Close() => isClosed = true;

    object IEnumerator.Current => null;

    bool IEnumerator.MoveNext()
    {
        if (!isClosed && (Time.time >= m_EndTime || UJKIO.IsDecideTrigger()))
        {
            isClosed = true;
        }
        return !isClosed;
    }

    void IEnumerator.Reset()
    {
    }
}
