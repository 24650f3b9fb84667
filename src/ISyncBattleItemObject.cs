/*
 * Synced battle item objects: Init and Dispose, activation by actor and item type, and
 * deactivation by item type and index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ChaseGame;

public interface ISyncBattleItemObject
{
    void Init(IGameMainDataStores iGMDS);
    void Dispose();
    void Activate(int actEntryNum, GameConstants.ItemType itemType);
    void Deactivate(GameConstants.ItemType itemType, int index);
}
