/*
 * Pine bomb store: Init, ActivateBombs by level, actor and Rigidbody, and a callback for a blast
 * touching a player.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ChaseGame;

public interface IPineBombDataStore
{
    void Init(IGameMainDataStores iGMDS);
    void ActivateBombs(int level, int actEntryNumber, Rigidbody rigidbody);
    Action<IPineBomb, Collider> OnTriggerEnteredBlastPlayer { get; set; }
}
