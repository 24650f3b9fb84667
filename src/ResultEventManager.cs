/*
 * Runs each configured result event in list order, one at a time. Null slots log a warning and are
 * skipped, and unavailable events are skipped silently. Each available event is initialised,
 * awaited to completion, then ended before the next one starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ChaseGame.UserData;
using ChaseGame;
using ChaseGame.Timer;

public class ResultEventManager : MonoBehaviour
{
    [SerializeField]
    private List<ResultEventFrameWorkBase> m_EventFrameworkList;


    public IEnumerator StartEvent(IResultPlayerInfo playerInfo, bool isMvp)
    {
        foreach (var eventFramework in m_EventFrameworkList)
        {
            if (eventFramework == null)
            {
                Debug.LogWarning("ResultEventFramework:Not set Event");
                continue;
            }

            if (!eventFramework.IsAvailableEvent())
            {
                continue;
            }

            yield return eventFramework.Init(playerInfo, isMvp);

            yield return eventFramework.StartEvent();

            eventFramework.EndEvent();
        }
    }

    private void OnDestroy()
    {
    }
}
