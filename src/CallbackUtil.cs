/*
 * Provides extension methods that call a possibly null Action. A null callback does nothing. An
 * exception from the callback is logged with Debug.LogException and not rethrown, so the caller
 * carries on.
 */
using System;
using UnityEngine;

public static class CallbackUtil
{
    /// <summary>
    /// The delegate is passed separately so null can be tested before the wrapping closure runs.
    /// </summary>
    static void Run(Delegate callback, Action invoke)
    {
        if (callback == null)
        {
            return;
        }
        try
        {
            invoke();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    public static void InvokeSafety(this Action callback) => Run(callback, () => callback());
    public static void InvokeSafety<T1>(this Action<T1> callback, T1 a1) => Run(callback, () => callback(a1));
    public static void InvokeSafety<T1, T2>(this Action<T1, T2> callback, T1 a1, T2 a2) => Run(callback, () => callback(a1, a2));
    public static void InvokeSafety<T1, T2, T3>(this Action<T1, T2, T3> callback, T1 a1, T2 a2, T3 a3) => Run(callback, () => callback(a1, a2, a3));
    public static void InvokeSafety<T1, T2, T3, T4, T5, T6>(this Action<T1, T2, T3, T4, T5, T6> callback, T1 a1, T2 a2, T3 a3, T4 a4, T5 a5, T6 a6) => Run(callback, () => callback(a1, a2, a3, a4, a5, a6));
}
