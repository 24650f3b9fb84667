/*
 * Watermelon land mine store: Init, Activate by level, actor and Rigidbody, ActivateBlast by mine
 * id, and its effect areas. It exposes the same three callback shapes as a single
 * IWaterMelonLandMine.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ChaseGame;

public interface IWaterMelonLandMineDataStore
{
    System.Action<IWaterMelonLandMine, Collider> OnTriggerEnteredPlayer { get; set; }
    System.Action<IWaterMelonLandMine> OnAttacked { get; set; }
    System.Action<IWaterMelonLandMine, Collider> OnStay { get; set; }
    void ActivateBlast(int id);
    void Init(IGameMainDataStores iGMDS);
    void Activate(int level, int actor, Rigidbody rb);
    ISkillEffectArea[] SkillEffectAreas { get; }
}
