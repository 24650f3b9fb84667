/*
 * Shows the tutorial arrow only while the camera basic-action phase runs. SetEvent subscribes to
 * phase start and end. The start handler shows the arrow for that phase and hides it for any
 * other, and any phase end hides it. Dispose removes both handlers.
 */
using System;
using ChaseGame.Tutorial;
using UnityEngine;

public class TutorialArrow : MonoBehaviour, ITutorialObject, IDisposable
{
    [SerializeField]
    private GameObject arrow;

    private TutorialCommonEvent tutorialCommonEvent = null;

    public void SetEvent(TutorialCommonEvent tutorialEvent)
    {
        this.tutorialCommonEvent = tutorialEvent;
        this.tutorialCommonEvent.OnStartPhase += this.onStartPhase;
        this.tutorialCommonEvent.OnEndPhase += this.onEndPhase;
    }

    public void Dispose()
    {
        if (this.tutorialCommonEvent != null)
        {
            this.tutorialCommonEvent.OnStartPhase -= this.onStartPhase;
            this.tutorialCommonEvent.OnEndPhase -= this.onEndPhase;
        }
    }

    private void onStartPhase(TutorialPhase phase)
    {
        if (phase == TutorialPhase.BasicAction_Camera)
        {
            this.arrow?.SetActive(true);
        }
        else
        {
            this.arrow?.SetActive(false);
        }
    }

    private void onEndPhase(TutorialPhase phase)
    {
        this.arrow?.SetActive(false);
    }
}
