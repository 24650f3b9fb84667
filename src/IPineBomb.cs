/*
 * One pine bomb: activated with an id, owner, position and lifetime. It exposes the time left, and
 * PastTime takes a delta and returns a float.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ChaseGame;

public interface IPineBomb
{
    int Id { get; }
    float LeftTime { get; }
    int ActEntryNumber { get; }
    void Activate(int id, int actEntryNum, Vector3 position, float lifeTime);
    void Deativate();
    float PastTime(float dt);
}
