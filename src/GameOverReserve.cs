/*
 * Keeps one process-wide reason for a pending game over. The first Reserve after a Clear sets and
 * logs it; later calls are ignored until Clear resets it to None.
 */
using UnityEngine;

public static class GameOverReserve
{
    public enum Reason
    {
        None,
        ShopClose,
        EaClose,
        EaNgHigh,
        EaFatalError,
    }

    public static Reason reason { get; private set; }
    public static bool isReserved => reason != Reason.None;

    public static void Reserve(Reason reason)
    {
        if (!isReserved)
        {
            Debug.Log($"GameOverReserve {reason}");
            GameOverReserve.reason = reason;
        }
    }

    public static void Clear()
    {
        reason = Reason.None;
    }
}
