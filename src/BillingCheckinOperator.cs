using KAMUNITY;
using UnityEngine;

// PASELI check-in for the entered card: on success the play session's PASELI session opens.
public class BillingCheckinOperator : CustomYieldInstruction
{
    readonly BillingDialog m_Dialog;

    public AvsTypes.EA3_EACOIN_STATUS result { get; }
    public bool isChekinSuccess { get; }

    public BillingCheckinOperator(BillingDialog dialog)
    {
        m_Dialog = dialog;
        result = AvsEa3Coin.Ea3EacoinGetStatus();
        isChekinSuccess = result == AvsTypes.EA3_EACOIN_STATUS.EACOIN_ACTIVE && UJKPlaySession.Instance.IsPaseliEnable();
        if (isChekinSuccess)
        {
            UJKPlaySession.Instance.NoticeEntryEnd();
        }
    }

    public override bool keepWaiting => false;

    public void Destroy()
    {
        if (m_Dialog)
        {
            Object.Destroy(m_Dialog.gameObject);
        }
    }
}
