/*
 * One player's unit in battle: its entry number, the IsCpu and IsOutSide flags, the Unity objects
 * it drives, and its team record. The dash, speed, skill, ability, item and key power charge
 * components are settable here and also on IBattlePlayerUnitUseCase, so callers can reach them
 * either way. Result and ResultApply are two separate slots of the same type. AddRunLength takes a
 * warped flag with each position. ChangeModelType has optional force and immediate switches.
 */
using UnityEngine;

public interface IBattlePlayerUnit
{
    int EntryNumber { get; }
    bool IsCpu { get; set; }
    bool IsOutSide { get; set; }
    int CharaId { get; set; }
    GameObject GameObject { get; }
    Rigidbody Rigidbody { get; }
    Collider CurrentCollider { get; }
    ChasePlayer Player { get; set; }
    Transform Item { get; }
    ChaseCharacterBody ChaseCharaBody { get; }
    BattlePlayerUnitEffects Effect { get; }
    IBattleTeamMember TeamMember { get; }
    IBattlePlayerUnitUseCase SyncUseCase { get; set; }
    IGameMainDataStores GameMainDataStores { get; set; }
    BattlePlayerUnitResult Result { get; set; }
    BattlePlayerUnitResult ResultApply { get; set; }
    BattlePlayerUnitNamePlate NamePlate { get; set; }
    BattlePlayerUnitRunDistance RunDistance { get; set; }
    IPlayerDash Dash { get; set; }
    IPlayerSpeedRate SpeedRate { get; set; }
    IPlayerSkillUseCase PlayerSkill { get; set; }
    PlayerSkill006 PlayerSkill006 { get; set; }
    IPlayerAbilityUseCase PlayerAbility { get; set; }
    IPlayerItemUseCase PlayerItem { get; set; }
    IPlayerKeyPowerChargeUseCase KeyPowerCharge { get; set; }
    BattlePlayerUnitDefines.ModelType ModelType { get; }
    void AddRunLength(Vector3 position, bool warped);
    void ChangeModelType(BattlePlayerUnitDefines.ModelType type, bool force = false, bool immediate = false);
}
