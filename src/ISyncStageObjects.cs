/*
 * What a loaded stage gives the battle: its name and load flag, bounds, and respawn locations for
 * both roles. It also gives the interactive objects (charge and check points, item boxes, jump and
 * warp points, shutters, switches, effect areas, escape button, turned object root), the per-skill
 * data stores, battle item sync and the CPU manager. Change switches the stage for a team role.
 */
using System.Collections.Generic;
using UnityEngine;
using ChaseGame;

public interface ISyncStageObjects
{
    string StageName { get; }
    bool IsLoaded { get; }
    IStageBoundData StageBoundData { get; }
    /// <summary>
    /// Respawn locations come in two forms for each role: raw Transform lists here and
    /// RespawnPointList below.
    /// </summary>
    List<Transform> ChaserRespawnTransformList { get; }
    List<Transform> GetterRespawnTransformList { get; }
    RespawnPointList GetterRespawnList { get; }
    RespawnPointList ChaserRespawnList { get; }
    /// <summary>
    /// Interactive stage objects, each exposed as an interface array.
    /// </summary>
    IChargePoint[] ChargePoints { get; }
    ICheckPoint[] CheckPoints { get; }
    IItemBox[] ItemBoxes { get; }
    IBigJumpPoint[] BigJumpPoints { get; }
    IWarpPointParent[] WarpPointParents { get; }
    ISwitchedShutter[] SwitchedShutters { get; }
    ISyncStageObjectAnimator[] SyncSwitches { get; }
    IStageEffectArea[] StageEffectAreas { get; }
    IEscapeButton EscapeButton { get; }
    ITurnedGameObjectRoot TurnedGameObjectRoot { get; }
    /// <summary>
    /// Per-skill data stores; each one's contract defines its own Init and activation arguments.
    /// </summary>
    IPineBombDataStore PineBombDataStore { get; }
    IKagikoAoEDataStore KagikoAoEDataStore { get; }
    IAilesMauditasDataStore AilesMauditasDataStore { get; }
    IMiyomiChokureiDataStore MiyomiChokureiDataStore { get; }
    IKurehaIssenDataStore KurehaIssenDataStore { get; }
    IChiamoHeavenWingsDataStore ChiamoHeavenWingsDataStore { get; }
    ITsubakiInvideDataStore TsubakiInvideDataStore { get; }
    IJoukaSlashDataStore JoukaSlashDataStore { get; }
    IMirokuThunderboltDataStore MirokuThunderboltDataStore { get; }
    IThrowSakuraMochiDataStore ThrowSakuraMochiDataStore { get; }
    IWaterMelonLandMineDataStore WaterMelonLandMineDataStore { get; }
    IBotanEquipGhostDataStore BotanEquipGhostDataStore { get; }
    ISyncBattleItemObject SyncBattleItemObject { get; }
    ICpuManager CpuManager { get; }
    void Change(GameConstants.Role teamRole);
}
