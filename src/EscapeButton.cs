using System;
using UnityEngine;

// The escape gate: once enabled, a runner touching it (a player's body) escapes.
public class EscapeButton : MonoBehaviour, IEscapeButton
{
    public bool IsEnable { get; private set; }
    public Transform Transform => transform;
    public Action<IEscapeButton, Collider> OnTriggerEnteredPlayer { get; set; }

    public void SetEnable(bool enable) => IsEnable = enable;

    void OnTriggerEnter(Collider other)
    {
        if (IsEnable && other.tag == "Player") OnTriggerEnteredPlayer?.Invoke(this, other);
    }
}
