/*
 * Turns a callback into something a coroutine can yield on. MoveNext returns true until Callback
 * is called, so the coroutine waits. The generic versions store their results before marking the
 * receiver finished. CallbackReceiver<T> also offers a complete event: a handler added after
 * finish runs at once, and earlier handlers run once when Callback(T) is called.
 */
using System;
using System.Collections;

public class CallbackReceiver : IEnumerator
{
    public bool isFinish { get; protected set; }

    public void Callback()
    {
        isFinish = true;
    }

    /// <summary>
    /// Current is null, so a Unity coroutine iterating this waits one frame per step.
    /// </summary>
    object IEnumerator.Current => null;

    bool IEnumerator.MoveNext() => !isFinish;

    void IEnumerator.Reset()
    {
    }
}

public class CallbackReceiver<T> : CallbackReceiver
{
    Action<CallbackReceiver<T>> m_Complete;

    public T result { get; set; }

    public event Action<CallbackReceiver<T>> complete
    {
        add
        {
            if (isFinish)
            {
                value(this);
            }
            else
            {
                m_Complete += value;
            }
        }
        remove
        {
            m_Complete -= value;
        }
    }

    public void Callback(T value)
    {
        result = value;
        Callback();
        // Handlers are copied and cleared before the call, so each runs once; a handler added
        // during the call runs at once, since isFinish is already true.
        var complete = m_Complete;
        m_Complete = null;
        complete?.Invoke(this);
    }
}

public class CallbackReceiver<T1, T2> : CallbackReceiver
{
    public T1 result1 { get; private set; }
    public T2 result2 { get; private set; }

    public void Callback(T1 value1, T2 value2)
    {
        result1 = value1;
        result2 = value2;
        // Both results are stored before finishing, so code resumed by the wait sees them.
        Callback();
    }
}
