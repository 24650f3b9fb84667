/*
 * Tracks one asset load for a key and can be yielded in a coroutine until the receiver reports it
 * finished. Handlers added before Complete are queued and run by it, while handlers added when
 * isDone is already true run at once. Release only marks it released, and a release before
 * completion counts as an abort.
 */
using System;
using System.Collections;

public class ContentsAssetLoadOperator<T> : IEnumerator, IAssetRelease
{
    readonly CallbackReceiver<object, T> m_Receiver = new CallbackReceiver<object, T>();
    Action<CallbackReceiver<object, T>> m_Completed;

    public ContentsAssetLoadOperator(object key)
    {
        this.key = key;
    }

    public object key { get; }
    public T resource => m_Receiver.result2;
    public T Asset => resource;
    public bool isDone => m_Receiver.isFinish;
    public bool isReleased { get; private set; }
    public bool isAbort => isReleased && !isDone;
    public CallbackReceiver<object, T> callback => m_Receiver;

    public event Action<CallbackReceiver<object, T>> completed
    {
        add
        {
            if (isDone)
            {
                value(m_Receiver);
            }
            else
            {
                m_Completed += value;
            }
        }
        remove
        {
            m_Completed -= value;
        }
    }

    public void Complete(T loaded)
    {
        m_Receiver.Callback(key, loaded);
        // Handlers are detached before they run, so each queued one fires at most once.
        var completed = m_Completed;
        m_Completed = null;
        completed?.Invoke(m_Receiver);
    }

    public void Release()
    {
        isReleased = true;
    }

    object IEnumerator.Current => null;

    bool IEnumerator.MoveNext() => !isDone;

    void IEnumerator.Reset()
    {
    }
}
