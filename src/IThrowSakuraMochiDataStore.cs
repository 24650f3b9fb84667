/*
 * Throw sakura mochi skill store: Init and Dispose, Activate and Deactivate per actor with an
 * IPlayerSkill, its effect areas, and a position send that takes a Rigidbody.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ChaseGame;

public interface IThrowSakuraMochiDataStore
{
    ISkillEffectArea[] SkillEffectAreas { get; }
    void Init(IGameMainDataStores iGMDS);
    void Dispose();
    void SendTsubakiInvidePosData(int actEntryNumber, Rigidbody rigidbody);
    void Activate(int actEntryNumber, IPlayerSkill playerSkill);
    void Deactivate(int actEntryNumber);
}
