/*
 * Kureha issen skill store: initialised with the game and skill data stores, activated by level,
 * actor entry number and Rigidbody, with a trigger-hit callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ChaseGame;

public interface IKurehaIssenDataStore
{
    Action<IKurehaIssenManager, Collider, SkillEffectType> OnTriggerEnteredPlayer { get; set; }
    void Init(IGameMainDataStores iGMDS, ISkillDataStore iSDS);
    void Activate(int level, int actEntryNumber, Rigidbody rigidbody);
}
