/*
 * Sets up CPU agents with the stores and unit root, either normally (optionally locking level
 * changes) or for the tutorial. It also finalizes them and can force a level for debugging.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ChaseGame;

public interface ICpuManager
{
    ICpuNavMeshAgent[] CpuAgents { get; }
    void Initialize(IGameMainDataStores iGMDS, IBattlePlayerUnitRoot iBPUR, bool lockChangeLevel);
    void InitializeTutorial(IGameMainDataStores iGMDS, IBattlePlayerUnitRoot iBPUR);
    void FinalizeMng();
    void DebugChangeCpuLevel(int level);
}
