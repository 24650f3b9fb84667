/*
 * Bundles a unit's input and use-case components: the set IBattlePlayerUnit exposes, plus
 * ChaseBattleInput. GetInput returns input and body through out parameters. SetUpdateResult
 * applies one state update: state and sequence numbers, emote, motion, run, height and a physics
 * flag.
 */
using System;
using UnityEngine;

public interface IBattlePlayerUnitUseCase
{
    IChaseBattleInput ChaseBattleInput { get; set; }
    IPlayerDash Dash { get; set; }
    IPlayerSpeedRate SpeedRate { get; set; }
    IPlayerSkillUseCase PlayerSkill { get; set; }
    PlayerSkill006 PlayerSkill006 { get; set; }
    IPlayerAbilityUseCase PlayerAbility { get; set; }
    IPlayerItemUseCase PlayerItem { get; set; }
    IPlayerKeyPowerChargeUseCase KeyPowerCharge { get; set; }
    Action<int, int, int> SyncStateChange { get; set; }
    void GetInput(out IChaseBattleInput input, out IChaseCharaBody body);
    IChasePlayerAudio GetAudio();
    void ChangeAudio(IChasePlayerAudio iAudio);
    void SetUpdateResult(int stateNumber, int stateSequenceNumber, int emoteId, Vector3 velocity, Quaternion rotation, float run, float height, bool isPhysicsInvalid);
}
