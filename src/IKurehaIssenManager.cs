/*
 * One Kureha issen instance: Activate gives it an id, an owner entry number, a position and a
 * direction. PastTime takes a time delta and returns a float. A callback reports trigger contacts
 * along with a SkillEffectType.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ChaseGame;

public interface IKurehaIssenManager
{
    int Id { get; }
    int ActEntryNumber { get; }
    Action<IKurehaIssenManager, Collider, SkillEffectType> OnTriggerEnteredPlayer { get; set; }
    void Init();
    float PastTime(float deltaTime);
    void Activate(int id, int actEntryNumber, Vector3 position, Vector3 direction);
    void Deactivate();
}
