/*
 * Implemented by EscapeButton. EscapeButtonStore enables it and hears player contacts through its
 * callback.
 */
using System;
using UnityEngine;

public interface IEscapeButton
{
    Transform Transform { get; }
    Action<IEscapeButton, Collider> OnTriggerEnteredPlayer { get; set; }
    void SetEnable(bool enable);
}
