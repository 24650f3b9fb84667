/*
 * A plain settable implementation of IBattlePlayerUnitUseCase for the tutorial. Its getters return
 * whatever was assigned to the matching properties, and nothing is created here.
 */
using System;
using UnityEngine;

public class TutorialPlayerUnitCase : IBattlePlayerUnitUseCase
{
    public IChaseBattleInput ChaseBattleInput { get; set; }
    public IChaseCharaBody body { get; set; }
    public IChasePlayerAudio audio { get; set; }
    public BattlePlayerUnitResult Result { get; set; }

    /// <summary>
    /// The dash, speed, skill, ability, item and key-power parts start null and stay null unless a
    /// caller assigns them, so GetDash and GetSpeedRate return null by default.
    /// </summary>
    public IPlayerDash Dash { get; set; } = null;
    public IPlayerSpeedRate SpeedRate { get; set; } = null;
    public IPlayerSkillUseCase PlayerSkill { get; set; } = null;
    public PlayerSkill006 PlayerSkill006 { get; set; } = null;
    public IPlayerAbilityUseCase PlayerAbility { get; set; } = null;
    public IPlayerItemUseCase PlayerItem { get; set; } = null;
    public IPlayerKeyPowerChargeUseCase KeyPowerCharge { get; set; } = null;

    public void GetInput(out IChaseBattleInput input, out IChaseCharaBody rigidbody)
    {
        input = this.ChaseBattleInput;
        rigidbody = this.body;
    }
    public IChasePlayerAudio GetAudio()
    {
        return audio;
    }

    /// <summary>
    /// Replaces the value that both GetAudio and the audio property return.
    /// </summary>
    public void ChangeAudio(IChasePlayerAudio iAudio)
    {
        audio = iAudio;
    }

    public IPlayerSpeedRate GetSpeedRate()
    {
        return SpeedRate;
    }

    public IPlayerDash GetDash()
    {
        return Dash;
    }

    /// <summary>
    /// Passes every value on to Result unchanged, so Result must be assigned before this is called.
    /// </summary>
    public void SetUpdateResult(int stateNumber, int stateSequenceNumber, int emoteId, Vector3 velocity, Quaternion rotation, float run, float height, bool isPhysicsInvalid)
    {
        this.Result.SetUpdateResult(stateNumber, stateSequenceNumber, emoteId, velocity, rotation, run, height, isPhysicsInvalid);
    }

    public Action<int, int, int> SyncStateChange { get; set; }
}
