/*
 * Creates an empty UI object carrying this component and hands it to a billing or check-in
 * operator, which removes it through its own Destroy. The game-over reserve message instead runs
 * its own coroutine on the dialog. That coroutine waits MessageTime seconds, calls onClose, then
 * destroys the dialog.
 */
using System;
using System.Collections;
using ChaseGame.Timer;
using UnityEngine;

public class BillingDialog : MonoBehaviour
{
    const float MessageTime = 5f;

    static BillingDialog Create(RectTransform parent)
    {
        var go = new GameObject("BillingDialog", typeof(RectTransform));
        // With a null parent the object stays at the scene root; false keeps its local transform
        // values.
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
        }
        return go.AddComponent<BillingDialog>();
    }

    public static BillingOperator CreateBilling(RectTransform parent, RectTransform subParent, UJKConsumeType consumeType, TimerObject timerObject)
    {
        return new BillingOperator(Create(parent), consumeType, timerObject);
    }

    public static BillingCheckinOperator CreateCheckin(RectTransform parent, string cardPass, TimerObject timerObject)
    {
        return new BillingCheckinOperator(Create(parent), cardPass);
    }

    // Tells the player that the game ends after this play, so nothing can be bought; closes after a while.
    public static void CreateGameOverReserveMessage(RectTransform parent, UJKConsumeType consumeType, Action onClose)
    {
        var dialog = Create(parent);
        dialog.StartCoroutine(dialog.CoMessage(onClose));
    }

    IEnumerator CoMessage(Action onClose)
    {
        // WaitForSeconds runs on scaled time, so a changed Time.timeScale stretches or shortens
        // the wait.
        yield return new WaitForSeconds(MessageTime);
        // onClose runs before the dialog is destroyed.
        onClose?.Invoke();
        Destroy(gameObject);
    }
}
