/*
 * Tsubaki invide skill store: Init and Dispose, Activate and Deactivate per actor with an
 * IPlayerSkill, and its effect areas.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ChaseGame;

public interface ITsubakiInvideDataStore
{
    void Init(IGameMainDataStores iGMDS);
    void Dispose();
    void Activate(int actEntryNumber, IPlayerSkill playerSkill);
    void Deactivate(int actEntryNumber);
    ISkillEffectArea[] SkillEffectAreas { get; }
}
