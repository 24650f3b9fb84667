/*
 * A skill's effect area: its id, activating entry, skill type, effect type with a Vector3 of
 * values, its Transform, enter and exit callbacks that report a Collider, and Deactivate.
 */
using System;
using UnityEngine;
using ChaseGame;

public interface ISkillEffectArea
{
    int Id { get; }
    int ActivatePlayerEntryNumber { get; }
    GameConstants.SkillType SkillType { get; }
    GameConstants.AreaEffectType EffectType { get; }
    Vector3 EffectValues { get; }
    Transform Transform { get; }
    Action<ISkillEffectArea, Collider> OnTriggerEnterPlayer { get; set; }
    Action<ISkillEffectArea, Collider> OnTriggerExitPlayer { get; set; }
    void Deactivate();
}
