/*
 * One CPU player's agent. ActivateAgent binds it to the stores, a situation view, a unit and a
 * personality, and Deactive releases it. UpdateInput refreshes its network-type input. The think
 * level is renewed from turn time or forced.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ChaseGame;

public interface ICpuNavMeshAgent
{
    CpuAgentBrain CpuAgentBrain { get; }
    IChaseBattleNetInput CpuInput { get; }
    bool Running { get; }
    System.Action<int, ICpuSituationData.PlayerSightState, bool> OnTouchEffectArea { get; set; }
    void ActivateAgent(IGameMainDataStores iGMDS, ICpuSituationData situation, IBattlePlayerUnit iBPU, CpuPersonalityData cpuPersonality);
    void Deactive();
    void UpdateInput();
    void RenewThinkLevel(int currentTurnTime);
    void ForceChangeThinkLevel(int level);
}
