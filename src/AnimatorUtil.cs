/*
 * A coroutine helper that waits one frame, then keeps yielding until the animator's current state
 * on the given layer reaches normalized time 1, or until the animator is destroyed or inactive.
 */
using System.Collections;
using UnityEngine;

public static class AnimatorUtil
{
    public static IEnumerator CoWaitForAnimation(Animator animator, int layer = 0)
    {
        yield return null;
        while (animator != null && animator.isActiveAndEnabled && animator.GetCurrentAnimatorStateInfo(layer).normalizedTime < 1f)
        {
            yield return null;
        }
    }
}
