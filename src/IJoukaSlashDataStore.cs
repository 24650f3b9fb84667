/*
 * Jouka slash skill store keyed by an integer id: Init with the game data stores, Prepare with two
 * Transforms, Activate returning an int, and Deactivate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ChaseGame;

public interface IJoukaSlashDataStore
{
    void Init(IGameMainDataStores iGMDS);
    void Prepare(int aId, Transform actTransform, Transform accumulateTransform);
    int Activate(int aId, int actor, Rigidbody actorRigidBody);
    void Deactivate(int aId);
}
