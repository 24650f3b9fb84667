/*
 * One watermelon land mine: an id and owner, activation at a position with an option to explode at
 * once, and callbacks for a player entering, the mine being attacked, and a player staying.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ChaseGame;

public interface IWaterMelonLandMine
{
    int Id { get; }
    int ActEntryNumber { get; }
    Action<IWaterMelonLandMine, Collider> OnTriggerEnteredPlayer { get; set; }
    Action<IWaterMelonLandMine> OnTriggerAttacked { get; set; }
    Action<IWaterMelonLandMine, Collider> OnStay { get; set; }
    void Activate(int id, int actEntryNum, Vector3 position, bool isImmediateExplosion);
    void Deativate();
}
