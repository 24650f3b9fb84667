/*
 * Routes named animation signals to handlers. Subscribe chains each handler onto those already
 * held for that signal, so OnAnimationSignal runs the whole chain in subscription order.
 * ReleaseAll drops every handler at once. A signal with no subscriber is ignored.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AnimationEventManager : MonoBehaviour
{
    public enum AnimationSignal
    {
        Signal0,
        Signal1,
        Open,
        Close,
        StartAnimation,
        EndAnimation,
        StageImgChangeAnimEvent,
    }

    readonly Dictionary<AnimationSignal, Action> m_Handlers = new Dictionary<AnimationSignal, Action>();

    public void Subscribe(AnimationSignal signal, Action handler)
    {
        m_Handlers.TryGetValue(signal, out var current);
        // On the first subscribe, current is null, and null plus the handler yields the handler
        // alone.
        m_Handlers[signal] = current + handler;
    }

    public void ReleaseAll() => m_Handlers.Clear();

    public void OnAnimationSignal(AnimationSignal signal)
    {
        if (m_Handlers.TryGetValue(signal, out var handler))
        {
            handler?.Invoke();
        }
    }
}
