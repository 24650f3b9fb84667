/*
 * Store for the Botan ghost effect: Init, Dispose, and Activate and Deactivate by entry. Its
 * trigger callback has the same signature as the effect's.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ChaseGame;

public interface IBotanEquipGhostDataStore
{
    Action<IBotanEquipGhostEffect, Collider> OnTriggerEnteredPlayer { get; set; }
    void Init(IGameMainDataStores iGMDS);
    void Dispose();
    void Activate(int actEntryNumber);
    void Deactivate(int actEntryNumber);
}
