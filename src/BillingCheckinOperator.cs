/*
 * All work happens in the constructor. It reads the coin status, then asks card management to
 * check the PIN for the session's card. It opens the session only when all three checks pass.
 * keepWaiting is always false, so a coroutine that yields this object resumes at once.
 */
using KAMUNITY;
using UnityEngine;

// PASELI check-in for the entered card with its PIN: on success the play session's PASELI session opens.
public class BillingCheckinOperator : CustomYieldInstruction
{
    readonly BillingDialog m_Dialog;

    public AvsTypes.EA3_EACOIN_STATUS result { get; }
    public bool isChekinSuccess { get; }

    public BillingCheckinOperator(BillingDialog dialog, string cardPass)
    {
        m_Dialog = dialog;
        result = AvsEa3Coin.Ea3EacoinGetStatus();
        var card = UJKPlaySession.Instance.cardUid;
        bool passOk = false;
        // With no card in the session, passOk stays false and check-in fails.
        if (card != null)
        {
            XrpcModuleCardmng.XrpcMethodAuthpass.Request("", card.type, card.uid, cardPass, false, (xrpc, res, cb_param) => passOk = !xrpc.Status.HasError(), null);
        }
        isChekinSuccess = result == AvsTypes.EA3_EACOIN_STATUS.EACOIN_ACTIVE && UJKPlaySession.Instance.IsPaseliEnable() && passOk;
        if (isChekinSuccess)
        {
            UJKPlaySession.Instance.NoticeEntryEnd();
        }
    }

    public override bool keepWaiting => false;

    public void Destroy()
    {
        // Unity's null check skips a dialog that is already destroyed; the caller must call
        // Destroy to remove it.
        if (m_Dialog)
        {
            Object.Destroy(m_Dialog.gameObject);
        }
    }
}
