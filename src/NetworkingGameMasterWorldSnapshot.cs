/*
 * Holds one frame of shared match state: the game phase and its hash, timers, map gimmick states,
 * per-team keys, items, abilities, result data and six per-player entries. It contains data only,
 * with no logic. NetworkingGameMasterWorldSnapshotEntity allocates the nested state objects and
 * copies them to and from the typed slot arrays of a WorldSnapshotData.
 */
using static NetworkingGameMasterDefines;
public class NetworkingGameMasterWorldSnapshot
{
    public const int CheckPointsULongCount = 4;
    public const int BigJumpPointCountMax = 16;
    public const int BigJumpPointByteCount = 2;
    /// <summary>
    /// Four warp states at two bytes each fill exactly the eight bytes of one ulong, which is how
    /// the buffer writer packs them.
    /// </summary>
    public const int WarpPointCountMax = 4;
    /// <summary>note:リザルト画面にて扱われる</summary>
    public ResultNetInfo ResultNetInfo;
    public const int ItemInfoPlayerMax = 6;
    public const int AbilitySetMax = 3;
    public const int UniqueAbilityPointRatesMax = 6;
    public const int UniqueAbilityContainAbilityMax = 6;
    public const int SyncSwitchMax = 8;
    public GameMainPhaseDefine.Phase Phase { get; set; }
    public int PhaseHash { get; set; }
    /// <summary>
    /// Starts at 3 and is sent as a single byte, so only values 0 to 255 survive a round trip.
    /// </summary>
    public int DownRemain { get; set; } = 3;
    public Escape Escape { get; set; }
    public BattleTeamDefs.EntryTeam SecondAttackTeam { get; set; }
    /// <summary>
    /// ゲーム開始しているゲームのローカル上の経過時間
    /// </summary>
    public float ServerErapseTime { get; set; }
    /// <summary>
    /// 残り時間
    /// </summary>
    public int TimeRemain { get; set; } = 999;
    public WSCheckPointState CheckPointState { get; set; }
    public WSBigJumpPointState BigJumpPointStates { get; set; }
    /// <summary>
    /// The entity constructor allocates four entries, one per WarpPointCountMax.
    /// </summary>
    public WSWarpPointState[] WarpPointStates { get; set; }
    public ShutterState ShutterState { get; set; }
    public MatchMake MatchMake { get; set; }
    public ChainCount ChainCount { get; set; }
    /// <summary>
    /// 真髄の散らばり情報
    /// </summary>
    public MasterKey MasterKey { get; set; } 
    /// <summary>
    /// チャージポイントの充電状態
    /// </summary>
    public NetworkingGameMasterDefines.ChargePoint ChargePoint { get; set; } 
    /// <summary>
    /// アイテムの状態
    /// </summary>
    public HitoItem Item { get; set; }
    public PlayerAbilityEffect AbilityEffect { get; set; }
    public SyncObject SyncObject { get; set; }
    public SakasamaRuleStatus SakasamaStatus { get; set; }
    public RespawnPointState RespawnPointState { get; set; }
    public EnteredAreaState EnteredAreaState { get; set; }
    /// <summary/>
    public NetworkingGameMasterWorldSnapshotPlayerEntity[] Players { get; set; } = new NetworkingGameMasterWorldSnapshotPlayerEntity[6];
}
