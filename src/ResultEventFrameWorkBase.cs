/*
 * Base for one result-screen event run by ResultEventManager: IsAvailableEvent gates it, then
 * Init, StartEvent and EndEvent run in that order. Every default here logs a warning, and
 * IsAvailableEvent returns false, so an event that does not override it is skipped.
 */
using System.Collections;
using UnityEngine;
using ChaseGame.Timer;

public class ResultEventFrameWorkBase : MonoBehaviour
{
    [SerializeField]
    protected TimerSystem m_timerSystem;

    [SerializeField]
    protected TimerObject m_TimerObject;

    [SerializeField]
    protected Animator m_OpenAnim;

    [SerializeField]
    protected int m_EventEndTime = 20;

    public virtual bool IsAvailableEvent()
    {
        Debug.LogWarning("ResultEventFrameWorkBase:Not implemented");
        return false;
    }

    public virtual IEnumerator Init(IResultPlayerInfo playerInfo, bool isMvp)
    {
        Debug.LogWarning("ResultEventFrameWorkBase:Not implemented");
        yield break;
    }

    public virtual IEnumerator StartEvent()
    {
        Debug.LogWarning("ResultEventFrameWorkBase:Not implemented");
        yield break;
    }

    public virtual void EndEvent()
    {
        Debug.LogWarning("ResultEventFrameWorkBase:Not implemented");
    }
}
