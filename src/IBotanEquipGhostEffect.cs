/*
 * One ghost effect: it remembers the activating entry and reports trigger contacts with a
 * collider. Unlike the store, it deactivates without an entry number.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ChaseGame;

public interface IBotanEquipGhostEffect
{
    int ActivatePlayerEntryNumber { get; }
    Action<IBotanEquipGhostEffect, Collider> OnTriggerEnteredPlayer { get; set; }
    void Init(IGameMainDataStores iGMDS);
    void Activate(int actEntryNumber);
    void Deactivate();
}
