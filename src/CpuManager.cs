/*
 * Creates and drives one CPU navigation agent per battle player unit, with one situation store
 * shared by a situation manager and all agents. Initialize or InitializeTutorial builds the store,
 * the manager and the agents, picking each agent's personality from master data, the matching rank
 * or random values. After that, Update refreshes the situation and then each agent's input every
 * frame. In Initialize, phase changes record the time left at phase start, and each server timer
 * change passes the elapsed time to the agents unless level changes are locked. FinalizeMng
 * removes the subscriptions and deactivates the agents.
 */
using System.Collections.Generic;
using UnityEngine;
using ChaseGame;
using static ChaseGame.GameConstants;
using System.Linq;

/// <summary>
/// CPU計算用クラス
/// </summary>
public class CpuManager : MonoBehaviour ,ICpuManager
{
    [SerializeField]
    CpuNavMeshAgent cpuAgentPrefabs = default;

    [SerializeField]
    List<Transform> attackPoints = default;

    [SerializeField]
    List<Transform> waitPoints = default;

    /// <summary>
    /// Set in Initialize and cleared by FinalizeMng, so the handlers and the personality list
    /// depend on Initialize having run first.
    /// </summary>
    IGameMainDataStores gameMainDataStores;

    /// <summary>cpuのnav</summary>
    CpuNavMeshAgent[] cpuAgents;

    CpuSituationDataManager cpuSituation;
    public CpuSituationDataManager CpuSituation { get { return cpuSituation; } }

    /// <summary>
    /// One store is shared by the situation manager and every agent brain, so situation updates
    /// reach all agents.
    /// </summary>
    CpuSituationDataStore brainSituationData;

    /// <summary>
    /// Returns the same array typed as the interface array, not a copy.
    /// </summary>
    public ICpuNavMeshAgent[] CpuAgents { get { ICpuNavMeshAgent[] temp = cpuAgents; return temp; } }
    public CpuSituationDataStore SituationData { get { return brainSituationData; } }

    /// <summary>trueのときに初期化終了</summary>
    bool isInitializeFinish;
    public bool IsFinishInitialize { get { return isInitializeFinish; } }

    public System.Action OnInitializeCpuManger { get; set; }

    /// <summary>
    /// 思考時間経過で思考思考レベルを変更しない 
    /// trueのときにフェーズの終了時間とCpuの思考終了時間が一緒
    /// </summary>
    public bool IsLockChangeLevel { get; private set; }
    /// <summary>
    /// While set, phase changes no longer move leftTimePhaseStart.
    /// </summary>
    bool isForceChangeLevel;

    /// <summary>
    /// Remaining time at the start of the current phase. Elapsed time is this value minus the
    /// timer's current value. It holds 300 until the first qualifying phase change.
    /// </summary>
    int leftTimePhaseStart = 300;

    // === デバッグ用変数
    const int LevelMaxCap = 9;
    const int LevelMinCap = 1;
    // === デバッグ用変数

    /// <summary>
    /// 初期化
    /// </summary>
    public void Initialize(IGameMainDataStores iGMDS, IBattlePlayerUnitRoot iBPUR, bool lockChangeLevel)
    {
        Debug.Log($"{GetType()} enter Initialize");
        gameMainDataStores = iGMDS;

        brainSituationData = new CpuSituationDataStore();
        cpuSituation = new CpuSituationDataManager();
        CpuSituation.Initialize(gameMainDataStores, brainSituationData, attackPoints, waitPoints);

        // Agent index i matches BattlePlayerUnits[i] and the i-th personality entry.
        cpuAgents = new CpuNavMeshAgent[iBPUR.BattlePlayerUnits.Length];

        IsLockChangeLevel = lockChangeLevel;
        List<CpuPersonalityData> cpuPersonalityDatas = CreateCpuPersonalityList();

        // Every loop pass assigns a new value before this one is used.
        CpuPersonalityData tempPersonality = new CpuPersonalityData();

        for (int i = 0; i < cpuAgents.Length; i++)
        {
            Debug.Log($"{GetType()} i:{i}");
            cpuAgents[i] = Instantiate(cpuAgentPrefabs, transform);

            // Personalities follow matching players in order. Three players for four units leaves
            // the fourth agent with random parameters.
            if (cpuPersonalityDatas != null && i < cpuPersonalityDatas.Count)
            {
                tempPersonality = cpuPersonalityDatas[i];
            }
            else
            {
                tempPersonality = new CpuPersonalityData();
                tempPersonality.SetRandomParam();
            }

            cpuAgents[i].ActivateAgent(gameMainDataStores, brainSituationData, iBPUR.BattlePlayerUnits[i], tempPersonality);
            // Touch events from each agent feed the shared situation manager, and FinalizeMng
            // removes this handler.
            cpuAgents[i].OnTouchEffectArea += cpuSituation.onAgentTouchEffectArea;
        }

        // Set before the callback so listeners already see IsFinishInitialize as true; it also
        // lets Update start driving the agents.
        isInitializeFinish = true;

        OnInitializeCpuManger?.Invoke();

        IGameMainPhaseStore phase = gameMainDataStores.PhaseStore;
        phase.OnChange += OnPhaseChange;
        IBattleTimerStore timer = gameMainDataStores.BattleTimerStore;
        // These two handlers are added only here, not in InitializeTutorial, and FinalizeMng
        // removes both.
        timer.OnServerChangeTimeLeft += OnPastTime;

        Debug.Log($"{GetType()} leave Initialize");
    }

    public void InitializeTutorial(IGameMainDataStores iGMDS, IBattlePlayerUnitRoot iBPUR)
    {
        gameMainDataStores = iGMDS;

        brainSituationData = new CpuSituationDataStore();
        cpuSituation = new CpuSituationDataManager();
        CpuSituation.Initialize(gameMainDataStores, brainSituationData, attackPoints, waitPoints);

        cpuAgents = new CpuNavMeshAgent[iBPUR.BattlePlayerUnits.Length];

        for (int i = 0; i < cpuAgents.Length; i++)
        {
            cpuAgents[i] = Instantiate(cpuAgentPrefabs, transform);
            // Every tutorial agent gets the same tutorial parameters instead of master data or
            // matching rank values.
            var tempPersonality = new CpuPersonalityData();
            tempPersonality.SetTutorialParam();
            cpuAgents[i].ActivateAgent(gameMainDataStores, brainSituationData, iBPUR.BattlePlayerUnits[i], tempPersonality);
            cpuAgents[i].OnTouchEffectArea += cpuSituation.onAgentTouchEffectArea;
        }

        OnInitializeCpuManger?.Invoke();
        isInitializeFinish = true;
    }

    /// <summary>
    /// 終了処理
    /// </summary>
    public void FinalizeMng()
    {
        // A second call, or a call before initialization, does nothing.
        if (isInitializeFinish)
        {
            isInitializeFinish = false;
            IGameMainPhaseStore phase = gameMainDataStores.PhaseStore;
            phase.OnChange -= OnPhaseChange;

            IBattleTimerStore timer = gameMainDataStores.BattleTimerStore;
            timer.OnServerChangeTimeLeft -= OnPastTime;

            foreach (var agent in cpuAgents)
            {
                // Deactivation ends each agent's path refresh loop and disposes its brain.
                agent.Deactive();
                agent.OnTouchEffectArea -= cpuSituation.onAgentTouchEffectArea;
            }
            cpuSituation.OnManagerDisable();
            // Later calls need a fresh Initialize to restore the stores.
            gameMainDataStores = null;
        }
    }

    private void OnDestroy()
    {
        OnInitializeCpuManger = null;
    }

    void Update()
    {
        // Nothing runs before initialization or after FinalizeMng clears the flag.
        if (isInitializeFinish)
            UpdateCpuInput();
    }

    /// <summary>
    /// Cpu入力更新
    /// </summary>
    public void UpdateCpuInput()
    {
        // The situation is refreshed before the agents, so each agent's input this frame reads the
        // situation from the same frame.
        cpuSituation.UpdateSituation();
        for (int i = 0; i < cpuAgents.Length; i++)
        {
            cpuAgents[i].UpdateInput();
        }
    }

    /// <summary>
    /// CPU難易度変更（デバッグ用)
    /// </summary>
    public void DebugChangeCpuLevel(int level)
    {
        if (cpuAgents != null && cpuAgents.Length > 0)
        {
            // Levels 0 to 9 force that level on every agent. Any other value, such as -1 or 10,
            // sends -1 and clears the force flag, so levels follow elapsed time again.
            if (0 <= level && level <= LevelMaxCap)
            {
                isForceChangeLevel = true;
                foreach (var agent in cpuAgents)
                    agent.ForceChangeThinkLevel(level);
            }
            else
            {
                isForceChangeLevel = false;
                foreach (var agent in cpuAgents)
                    agent.ForceChangeThinkLevel(-1);
            }
        }
    }

    public void ChangeCpuLevel(int entryNumber, int level)
    {
        // The force flag is set whatever the level. Only levels 0 to 9 are applied, and only to
        // the agent at entryNumber.
        isForceChangeLevel = true;
        if (cpuAgents != null && cpuAgents.Length > 0)
        {
            if (0 <= level && level <= LevelMaxCap)
            {
                cpuAgents[entryNumber].ForceChangeThinkLevel(level);
            }
        }
    }

    /// <summary>
    /// フェーズ変更通知
    /// </summary>
    void OnPhaseChange(GameMainPhaseDefine.Phase fromPhase, GameMainPhaseDefine.Phase toPhase)
    {
        // Only these three phases restart the elapsed time count; other phases keep the previous
        // start value.
        if (toPhase == GameMainPhaseDefine.Phase.MainGame ||
            toPhase == GameMainPhaseDefine.Phase.Normal ||
            toPhase == GameMainPhaseDefine.Phase.Res)
        {
            if (!isForceChangeLevel)
            {
                leftTimePhaseStart = gameMainDataStores.BattleTimerStore.TimeLeft;
            }
        }
    }

    /// <summary>
    /// 経過時間通知
    /// </summary>
    void OnPastTime(int currentLeftTime)
    {
        // Taken from Initialize's lockChangeLevel argument; while true, think levels do not follow
        // the timer.
        if (IsLockChangeLevel)
        {
            return;
        }
        foreach (var agent in cpuAgents)
        {
            // With a phase start of 300 and a current value of 240, each agent receives 60.
            agent.RenewThinkLevel(leftTimePhaseStart - currentLeftTime);
        }
    }

    List<CpuPersonalityData> CreateCpuPersonalityList()
    {
        // One personality per matching player, in player order, later paired with agents by index.
        var cpuPersonalityDatas = new List<CpuPersonalityData>(gameMainDataStores.MatchingStore.Players.Length);

        var cpuPlayers = gameMainDataStores.MatchingStore.Players
            .Select(x => (x.PlayerData.ComId, x.PlayerData.MatchingRank));

        var comParameterModel = MasterDataManager.GetInstance().ComParameter;
        foreach (var data in cpuPlayers)
        {
            var cpuPersonality = new CpuPersonalityData();

            // A master data entry whose id equals the player's ComId sets each think parameter
            // separately.
            var param = comParameterModel.param.FirstOrDefault(x => x.id == data.ComId);
            if (param != null)
            {
                cpuPersonality.SetParam(param.thinkLevel,
                                        param.thinkHitoGotoGoalLevel,
                                        param.thinkHitoCollectKeyLevel,
                                        param.thinkUseItemTimingLevel,
                                        param.thinkOniChaseLevel,
                                        param.thinkOniDefenceLevel,
                                        param.thinkUseSkillTimingLevel);
            }
            else {
                // Without a master entry, the matching rank maps to one level used for all
                // parameters. Rank 6 gives ceil(6 / 13 * 9) = ceil(4.15) = 5. Rank 20 gives 14 and
                // is capped to 9. Rank 0 gives 0 and is raised to 1.
                int calcLevel = Mathf.CeilToInt((int)data.MatchingRank / 13f * 9);
                calcLevel = Mathf.Min(calcLevel, 9);
                calcLevel = Mathf.Max(calcLevel, 1);
                cpuPersonality.SetParam(calcLevel, calcLevel, calcLevel, calcLevel, calcLevel, calcLevel, calcLevel);
            }
            cpuPersonalityDatas.Add(cpuPersonality);
        }
        return cpuPersonalityDatas;
    }

}
