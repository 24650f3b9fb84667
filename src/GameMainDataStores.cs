/*
 * Builds and owns every store of one battle. The constructor creates the stage-independent stores
 * once and shares a single BattleTeamStore among those that need team data. It hands the container
 * itself to the result and rule objects, then builds the stage-bound stores from a null stage.
 * SetStage replaces the stage-bound stores, initializes the stage's skill and item stores with
 * this container, and only then raises OnSetup. Dispose raises OnDispose first, then releases the
 * battle item object and the UI store.
 */
using System;
using System.Collections.Generic;
using SystemGameConfigBattleItemData = UJKNET.UjkXrpcModuleTypes.SystemGameConfigBattleItemData;

// All the battle's shared state. Stage-bound stores are rebuilt by SetStage, which then announces OnSetup.
public class GameMainDataStores : IGameMainDataStores
{
    public GameMainDataStores()
    {
        // One team store instance reaches the UI, chat and survive-time stores, so they all read
        // the same team data. PhaseStore is created before PlayerSurviveTimeStore, which takes it.
        var team = new BattleTeamStore();
        BattleTeamStore = team;
        PhaseStore = new PhaseStore();
        BattleTimerStore = new BattleTimerStore();
        MasterKeyStore = new MasterKeyStore();
        PlayerKeyPowerStore = new PlayerKeyPowerStore();
        SkillDataStore = new SkillDataStore();
        AbilityDataStore = new AbilityDataStore();
        SakasamaDataStore = new SakasamaDataStore();
        MatchingStore = new MatchingStore();
        BattlePlayerForUIDataStore = new GameMasterPresenterUIDataStore(team);
        // ResultInfoStore and RuleJudgements receive this mid-construction. Anything their
        // constructors read from it sees only properties assigned above them, and the stage-bound
        // stores are still null until the last line.
        ResultInfoStore = new ResultInfoStore(this);
        ChatStore = new ChatStore(team);
        RespawnStore = new RespawnStore();
        ChainScoreStore = new ChainScoreStore();
        BattleBuffEffectStore = new BattleBuffEffectStore();
        SyncStageObjectAnimatorDataStore = new SyncStageObjectAnimatorDataStore();
        InvincibleTimeStore = new InvincibleTimeStore();
        PlayerSurviveTimeStore = new PlayerSurviveTimeStore(team, PhaseStore);
        MissionDataStore = new MissionDataStore();
        RuleJudgements = new RuleJudgements(this);
        // Building from a null stage gives every stage-bound property an object before the first
        // SetStage, so readers need not null-check the store itself.
        setStageStores(null, null);
    }

    /// <summary>
    /// False until ChangeServerMode; nothing shown sets it back.
    /// </summary>
    public bool IsServer { get; private set; }
    public Action OnSetup { get; set; }
    public Action OnDispose { get; set; }
    public IBattlePlayerUnitRoot BattlePlayerUnitRoot { get; set; }
    public IRuleJudgements RuleJudgements { get; }
    public ISyncStageObjects SyncStageObjects { get; private set; }
    public IGameMainPhaseStore PhaseStore { get; }
    public IBattleTimerStore BattleTimerStore { get; }
    public IBattleTeamStore BattleTeamStore { get; }
    public IMasterKeyStore MasterKeyStore { get; }
    public IPlayerKeyPowerStore PlayerKeyPowerStore { get; }
    public ICheckPointStore CheckPointStore { get; private set; }
    public IItemDataStore ItemDataStore { get; private set; }
    public ISkillDataStore SkillDataStore { get; }
    public IAbilityDataStore AbilityDataStore { get; }
    public ISakasamaDataStore SakasamaDataStore { get; }
    public IMatchingStore MatchingStore { get; }
    /// <summary>
    /// Has a public setter; Dispose disposes whichever instance is current at that time.
    /// </summary>
    public IBattlePlayerForUIDataStore BattlePlayerForUIDataStore { get; set; }
    public IEscapeButtonStore EscapeButtonStore { get; private set; }
    public IWarpPointMlapiStore WarpPointMlapiStore { get; private set; }
    public IResultInfoStore ResultInfoStore { get; }
    public IChatStore ChatStore { get; }
    public IStageEffectAreaDataStore StageEffectAreaDataStore { get; private set; }
    public IRespawnPositionStore RespawnPositionStore { get; private set; }
    public IRespawnStore RespawnStore { get; }
    public IBigJumpPointStore BigJumpPointStore { get; private set; }
    public IShutterStore ShutterStore { get; private set; }
    public IMinimapStore MinimapStore { get; private set; }
    public IChainScoreStore ChainScoreStore { get; }
    public IBattleBuffEffectStore BattleBuffEffectStore { get; }
    public ISyncStageObjectAnimatorDataStore SyncStageObjectAnimatorDataStore { get; }
    public IInvincibleTimeStore InvincibleTimeStore { get; }
    public IChargePointStore ChargePointStore { get; private set; }
    public IPlayerSurviveTimeStore PlayerSurviveTimeStore { get; }
    public IMissionDataStore MissionDataStore { get; }

    public void ChangeServerMode() => IsServer = true;

    /// <summary>
    /// Every call swaps in new stage-bound store instances. Handlers registered on the old ones,
    /// such as EscapeButtonStore.OnChangeEscapePossible, stay on the discarded objects. OnSetup
    /// runs last, so its subscribers can reattach to the new stores after the stage objects are
    /// initialized.
    /// </summary>
    public void SetStage(ISyncStageObjects sso, List<SystemGameConfigBattleItemData.Data> battleItems)
    {
        setStageStores(sso, battleItems);
        initStageObjects(sso);
        OnSetup?.Invoke();
    }

    // The stage's pooled skill and item objects work on these stores.
    private void initStageObjects(ISyncStageObjects sso)
    {
        // With no stage, object init is skipped, but SetStage still raises OnSetup.
        if (sso == null) return;
        sso.SyncBattleItemObject?.Init(this);
        sso.PineBombDataStore?.Init(this);
        (sso.KagikoAoEDataStore as KagikoAoEDataStore)?.Init();
        sso.AilesMauditasDataStore?.Init(this);
        sso.MiyomiChokureiDataStore?.Init(this);
        // Unlike the others, this store also takes SkillDataStore directly.
        sso.KurehaIssenDataStore?.Init(this, SkillDataStore);
        sso.ChiamoHeavenWingsDataStore?.Init(this);
        sso.TsubakiInvideDataStore?.Init(this);
        sso.JoukaSlashDataStore?.Init(this);
        sso.MirokuThunderboltDataStore?.Init(this);
        sso.ThrowSakuraMochiDataStore?.Init(this);
        sso.WaterMelonLandMineDataStore?.Init(this);
        sso.BotanEquipGhostDataStore?.Init(this);
    }

    /// <summary>
    /// With sso null, each store gets null sources. RespawnPositionStore alone takes the whole
    /// stage object, and the battle item list goes only to ItemDataStore.
    /// </summary>
    private void setStageStores(ISyncStageObjects sso, List<SystemGameConfigBattleItemData.Data> battleItems)
    {
        SyncStageObjects = sso;
        CheckPointStore = new CheckPointStore(sso?.CheckPoints);
        ItemDataStore = new ItemDataStore(sso?.ItemBoxes, battleItems);
        EscapeButtonStore = new EscapeButtonStore(sso?.EscapeButton);
        WarpPointMlapiStore = new WarpPointMlapiStore(sso?.WarpPointParents);
        StageEffectAreaDataStore = new StageEffectAreaDataStore(sso?.StageEffectAreas);
        RespawnPositionStore = new RespawnPositionStore(sso);
        BigJumpPointStore = new BigJumpPointStore(sso?.BigJumpPoints);
        ShutterStore = new ShutterStore(sso?.SwitchedShutters);
        MinimapStore = new MinimapStore(sso?.StageBoundData);
        ChargePointStore = new ChargePointStore(sso?.ChargePoints);
    }

    public void Dispose()
    {
        // OnDispose runs first, while the stores and stage object are still reachable from its
        // handlers.
        OnDispose?.Invoke();
        SyncStageObjects?.SyncBattleItemObject?.Dispose();
        BattlePlayerForUIDataStore?.Dispose();
        // Only the unit root reference is cleared; the other properties keep their stores after
        // Dispose.
        BattlePlayerUnitRoot = null;
    }
}
