/*
 * Tracks one card play session: the entry result, whether the isPaseliSessionOpen session is open,
 * play and continue counts, and the credits or price consumed. Startup replaces the singleton with
 * a new session for a card. Unload drops it, and the next Instance read creates an empty one.
 * Consumption is booked in two steps: a payer sets lastPayment, then GameStartEvent or
 * GameContinueEvent books the cost and resets lastPayment to None.
 */
using TestModeSkeleton;

public class UJKPlaySession
{
    static UJKPlaySession s_Instance;

    public static UJKPlaySession Instance => s_Instance ?? (s_Instance = new UJKPlaySession());

    public CardUid cardUid { get; private set; }
    /// <summary>
    /// A card entry is simply a non-null cardUid.
    /// </summary>
    public bool isCardEntry => cardUid != null;
    public bool ecflag { get; private set; }
    public bool binded { get; private set; }
    public string refId { get; private set; }
    public string dataId { get; private set; }
    public bool expired { get; private set; }
    public bool isPaseliSessionOpen { get; private set; }
    public bool isEntryEnd { get; private set; }
    public bool isPlaying { get; private set; }
    public int playCount { get; private set; }
    public int continueCount { get; private set; }
    public int consumeCreditCount { get; private set; }
    public int consumePaseliPrice { get; private set; }
    // How the last consume was paid (BillingOperator); the start or continue event after it books it.
    public BillingType lastPayment { get; set; }

    public static void Startup(CardUid cardUid)
    {
        s_Instance = new UJKPlaySession { cardUid = cardUid };
    }

    public static void Unload()
    {
        s_Instance = null;
    }

    /// <summary>
    /// Free play makes every kind cost 0. Charge, also called Coin, takes the default branch and
    /// uses the Start setting. Game uses Continuation.
    /// </summary>
    public static int GetNeedCredits(UJKConsumeType type)
    {
        if (CreditManager.IsFreePlay())
        {
            return 0;
        }
        switch (type)
        {
            case UJKConsumeType.Game:
                return (int)CabinetManager.Coin.Data.Continuation;
            case UJKConsumeType.GACHA1:
                return (int)CabinetManager.Coin.Data.DressGacha;
            case UJKConsumeType.GACHA10:
                return (int)CabinetManager.Coin.Data.DressGacha5;
            default:
                return (int)CabinetManager.Coin.Data.Start;
        }
    }

    public static int CalcRemainCoin(UJKConsumeType type = UJKConsumeType.Coin)
    {
        var slot = CreditManager.Instance.GetSlot(CreditManager.SlotIndex.Slot0);
        // Widened to long before subtracting. For example, a need of 3 with coin 1 and service 1
        // leaves 1; if more has been inserted than needed, the result is negative and 0 is
        // returned.
        var remain = (long)GetNeedCredits(type) - (long)(slot.coin + slot.service);
        return remain > 0 ? (int)remain : 0;
    }

    /// <summary>
    /// The credit count times 100, e.g. 2 credits give 200. Under free play it is 0.
    /// </summary>
    public int GetPaseliPrice(UJKConsumeType type) => GetNeedCredits(type) * 100;

    public bool IsPaseliEnable() => isCardEntry && ecflag;

    public void SetEntryResult(CardUid cardUid, bool ecflag, bool binded, string refId, string dataId, bool expired)
    {
        this.cardUid = cardUid;
        this.ecflag = ecflag;
        this.binded = binded;
        this.refId = refId;
        this.dataId = dataId;
        this.expired = expired;
    }

    public void NoticeEntryEnd()
    {
        isEntryEnd = true;
        // Opens only when a card has entered and ecflag is set.
        isPaseliSessionOpen = IsPaseliEnable();
    }

    public void VirtualCoinFix()
    {
        // Can only close the session, never open it.
        isPaseliSessionOpen = isPaseliSessionOpen && IsPaseliEnable();
    }

    public void GameStartEvent()
    {
        Book(UJKConsumeType.Charge);
    }

    public void GameContinueEvent()
    {
        // Counted even when no payment is waiting to be booked.
        continueCount++;
        Book(UJKConsumeType.Game);
    }

    void Book(UJKConsumeType type)
    {
        // With lastPayment None nothing is booked, so a start or continue event with no payment
        // before it adds no cost.
        if (lastPayment == BillingType.Paseli)
        {
            consumePaseliPrice += GetPaseliPrice(type);
        }
        else if (lastPayment == BillingType.Credit)
        {
            consumeCreditCount += GetNeedCredits(type);
        }
        // Reset so that each payment is booked once.
        lastPayment = BillingType.None;
    }

    public void GamePlayStartEvent(bool paid)
    {
        isPlaying = true;
        playCount++;
    }

    public void GamePlayEndEvent()
    {
        isPlaying = false;
    }

    public void GameEndEvent()
    {
        isPlaying = false;
        // Unlike GamePlayEndEvent, this also closes the session.
        isPaseliSessionOpen = false;
    }

    public void ClearConsume()
    {
        // Clears only the consume totals and continueCount; the entry data and playCount are kept.
        consumeCreditCount = 0;
        consumePaseliPrice = 0;
        continueCount = 0;
    }
}
