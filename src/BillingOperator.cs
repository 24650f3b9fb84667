/*
 * The constructor starts a PayTime countdown only outside free play and can show it on a given
 * TimerObject. Each time a coroutine polls keepWaiting, TryPay tries the payment ways in order. A
 * null result means keep waiting. The first non-null result is kept, so later polls do nothing. On
 * success the payment type is stored in the play session, and the caller calls Destroy afterwards
 * to remove the dialog.
 */
using ChaseGame.Timer;
using KAMUNITY;
using UnityEngine;

// Pays for one consume: free play, else credits, else PASELI when its session is open; unpaid when the dialog timer runs out.
public class BillingOperator : CustomYieldInstruction
{
    const float PayTime = 30f;

    readonly BillingDialog m_Dialog;
    readonly UJKConsumeType m_ConsumeType;
    readonly TimerSystem m_TimerSystem;

    public BillingResult result { get; private set; }

    public BillingOperator(BillingDialog dialog, UJKConsumeType consumeType, TimerObject timerObject)
    {
        m_Dialog = dialog;
        m_ConsumeType = consumeType;
        // In free play no timer is made; TryPay returns success first anyway.
        if (!CreditManager.IsFreePlay())
        {
            m_TimerSystem = dialog.gameObject.AddComponent<TimerSystem>();
            m_TimerSystem.StartTimer(PayTime);
            if (timerObject != null)
            {
                timerObject.SetTimerSystem(m_TimerSystem);
            }
        }
    }

    public override bool keepWaiting
    {
        get
        {
            // Once a result is set it never changes, so repeated polls cannot pay twice.
            if (result == null)
            {
                result = TryPay();
                // TryPay may return null while waiting, hence the null-conditional check.
                if (result?.result == BillingResult.Result.Success)
                {
                    UJKPlaySession.Instance.lastPayment = result.billingType;
                }
            }
            return result == null;
        }
    }

    BillingResult TryPay()
    {
        if (CreditManager.IsFreePlay())
        {
            return new BillingResult(BillingResult.Result.Success, BillingType.FREE);
        }
        // Credits are tried before PASELI, so when both would cover the price, credits pay.
        if (CreditManager.Instance.Consume(UJKPlaySession.GetNeedCredits(m_ConsumeType)))
        {
            return new BillingResult(BillingResult.Result.Success, BillingType.Credit);
        }
        var session = UJKPlaySession.Instance;
        if (session.isPaseliSessionOpen && AvsEa3Coin.Consume(session.GetPaseliPrice(m_ConsumeType)))
        {
            return new BillingResult(BillingResult.Result.Success, BillingType.Paseli);
        }
        // With no timer, because the operator was built in free play, or with a finished one, e.g.
        // after 30 seconds without enough money, the wait ends as Insufficient.
        if (!m_TimerSystem || m_TimerSystem.IsFinish)
        {
            return new BillingResult(BillingResult.Result.Insufficient, BillingType.None);
        }
        // Null keeps keepWaiting true, so payment is retried on the next frame's poll.
        return null;
    }

    public void Destroy()
    {
        if (m_Dialog)
        {
            Object.Destroy(m_Dialog.gameObject);
        }
    }
}
