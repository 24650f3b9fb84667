/*
 * Holds whether a big jump point can be used and raises OnChangeEnable only when that flag
 * actually changes.
 */
using System;
using UnityEngine;

public class BigJumpPoint : MonoBehaviour, IBigJumpPoint
{
    private bool canUse = true;

    public Action<bool> OnChangeEnable { get; set; }

    public bool MlapiCanUse() => canUse;

    public void SetCanUse(bool value)
    {
        if (canUse == value) return;
        canUse = value;
        OnChangeEnable?.Invoke(value);
    }
}
