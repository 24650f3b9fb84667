/*
 * Contract of the battle's shared state container: a server flag, setup and dispose callbacks, the
 * unit root, and one property per store. Only BattlePlayerUnitRoot and BattlePlayerForUIDataStore
 * can be replaced through it. The stage-bound stores change only through SetStage.
 */
using System;
using System.Collections.Generic;
using SystemGameConfigBattleItemData = UJKNET.UjkXrpcModuleTypes.SystemGameConfigBattleItemData;

public interface IGameMainDataStores : IDisposable
{
    bool IsServer { get; }
    /// <summary>
    /// In GameMainDataStores, OnSetup is raised at the end of each SetStage and OnDispose at the
    /// start of Dispose.
    /// </summary>
    Action OnSetup { get; set; }
    Action OnDispose { get; set; }
    /// <summary>
    /// One-way switch into server mode; no call leaves it.
    /// </summary>
    void ChangeServerMode();
    /// <summary>
    /// Replaces the stage-bound stores before raising OnSetup. Code holding an earlier store
    /// reference fetches it again from this object in an OnSetup handler.
    /// </summary>
    void SetStage(ISyncStageObjects sso, List<SystemGameConfigBattleItemData.Data> battleItems);
    IBattlePlayerUnitRoot BattlePlayerUnitRoot { get; set; }
    IRuleJudgements RuleJudgements { get; }
    ISyncStageObjects SyncStageObjects { get; }
    IGameMainPhaseStore PhaseStore { get; }
    IBattleTimerStore BattleTimerStore { get; }
    IBattleTeamStore BattleTeamStore { get; }
    IMasterKeyStore MasterKeyStore { get; }
    IPlayerKeyPowerStore PlayerKeyPowerStore { get; }
    ICheckPointStore CheckPointStore { get; }
    IItemDataStore ItemDataStore { get; }
    ISkillDataStore SkillDataStore { get; }
    IAbilityDataStore AbilityDataStore { get; }
    ISakasamaDataStore SakasamaDataStore { get; }
    IMatchingStore MatchingStore { get; }
    IBattlePlayerForUIDataStore BattlePlayerForUIDataStore { get; set; }
    IEscapeButtonStore EscapeButtonStore { get; }
    IWarpPointMlapiStore WarpPointMlapiStore { get; }
    IResultInfoStore ResultInfoStore { get; }
    IChatStore ChatStore { get; }
    IStageEffectAreaDataStore StageEffectAreaDataStore { get; }
    IRespawnPositionStore RespawnPositionStore { get; }
    IRespawnStore RespawnStore { get; }
    IBigJumpPointStore BigJumpPointStore { get; }
    IShutterStore ShutterStore { get; }
    IMinimapStore MinimapStore { get; }
    IChainScoreStore ChainScoreStore { get; }
    IBattleBuffEffectStore BattleBuffEffectStore { get; }
    ISyncStageObjectAnimatorDataStore SyncStageObjectAnimatorDataStore { get; }
    IInvincibleTimeStore InvincibleTimeStore { get; }
    IChargePointStore ChargePointStore { get; }
    IPlayerSurviveTimeStore PlayerSurviveTimeStore { get; }
    IMissionDataStore MissionDataStore { get; }
}
