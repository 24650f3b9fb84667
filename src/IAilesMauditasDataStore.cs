/*
 * Init links to the shared stores; Activate and Deactivate are keyed by the activating entry
 * number.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ChaseGame;

public interface IAilesMauditasDataStore
{
    void Init(IGameMainDataStores iGMDS);
    void Activate(int actEntryNumber, float size, GameConstants.SkillType type);
    void Deactivate(int actEntryNumber);
}
