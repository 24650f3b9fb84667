/*
 * Contract for a disposable in-battle item that has an id, a lifetime and an active flag, and is
 * activated at a position and angle.
 */
using System;
using UnityEngine;

public interface IBattleItemObject : IDisposable
{
    int Id { get; }
    float LifeTime { get; }
    bool IsActive { get; }

    void Init(int id);
    void Activate(Vector3 spawnPosition, Vector3 spawnAngle);
    void Deactivate();
    float PastTime(float dt);
}
