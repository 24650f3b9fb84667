/*
 * Lifts the tutorial item box to a local height of 0.5 when the tutorial changes to the
 * ExplainRule_HitoRuleIn phase, keeping its x and z; other phases leave it in place. SetEvent
 * subscribes to phase changes, and Dispose unsubscribes.
 */
using System;
using ChaseGame.Tutorial;
using UnityEngine;

public class TutorialItemBox : MonoBehaviour, ITutorialObject, IDisposable
{
    [SerializeField]
    private GameObject itemBox;

    private TutorialCommonEvent tutorialCommonEvent = null;

    public void SetEvent(TutorialCommonEvent tutorialEvent)
    {
        this.tutorialCommonEvent = tutorialEvent;
        this.tutorialCommonEvent.OnChangePhase += this.setActive;
    }

    public void Dispose()
    {
        if (this.tutorialCommonEvent != null)
        {
            this.tutorialCommonEvent.OnChangePhase -= this.setActive;
        }
    }

    private void setActive(TutorialPhase phase)
    {
        if (phase == TutorialPhase.ExplainRule_HitoRuleIn)
        {
            var localPos = this.itemBox.transform.localPosition;
            localPos.y = 0.5f;
            this.itemBox.transform.localPosition = localPos;
        }
    }
}
