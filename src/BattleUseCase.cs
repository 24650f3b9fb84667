/*
 * Runs one battle from UI load to teardown. The constructor builds sub use cases for escape, role
 * change, recovery, overtime, battle end and sakasama. They all share the same event hub and
 * output, and most also share the data access. LoadedUI runs first, then BattleStart plays the
 * entry demo, syncs the EntryDemoExit phase and moves on to ready. Disconnects and single-play
 * changes hand seats to CPUs, and Dispose tears all of it down.
 */
using System;
using System.Threading.Tasks;
using ChaseGame;
using ChaseGame.System;
using ChaseGame.UserData;
using UJKNET;
using UnityEngine;
public class BattleUseCase : IInputBattle, IDisposable
{
    private NetworkingEventHub eventHub;
    private IOutputBattle output;
    private IDataAccessBattle dataAccess;
    private BattleEntity entity;
    private BattleEscapeUseCase escapeUseCase;
    private BattleRoleChangeUseCase roleChangeUseCase;
    private BattleRecoveryUseCase battleRecoveryUseCase;
    private BattleOverTimeUseCase battleOverTimeUseCase;
    private BattleIsOverUseCase battleIsOverUseCase;
    private BattleSakasamaUseCase battleSakasamaUseCase;

    public BattleUseCase(NetworkingEventHub eh, IOutputBattle o, IDataAccessBattle da)
    {
        this.eventHub = eh;
        this.output = o;
        this.dataAccess = da;
        this.entity = new BattleEntity();
        this.escapeUseCase = new BattleEscapeUseCase(eh, o);
        this.roleChangeUseCase = new BattleRoleChangeUseCase(eh, this.dataAccess, this.output);
        this.battleRecoveryUseCase = new BattleRecoveryUseCase(eh, o);        
        this.battleOverTimeUseCase = new BattleOverTimeUseCase(this.eventHub, output);
        this.battleIsOverUseCase = new BattleIsOverUseCase(eh, o, da);
        this.battleSakasamaUseCase = new BattleSakasamaUseCase(eh, o, da);
    }

    /// <summary>
    /// Call this once: the sub use cases and the entity are disposed and set to null without null
    /// checks, so a second call throws at battleIsOverUseCase. The output and data access passed to
    /// the constructor are disposed here as well.
    /// </summary>
    public void Dispose()
    {
        Debug.Log($"{this.GetType()} Dispose() enter.");

        this.battleIsOverUseCase.Dispose();
        this.battleIsOverUseCase = null;

        this.battleOverTimeUseCase.Dispose();
        this.battleOverTimeUseCase = null;

        this.escapeUseCase.Dispose();
        this.escapeUseCase = null;
        
        this.roleChangeUseCase.Dispose();
        this.roleChangeUseCase = null;
        
        this.battleRecoveryUseCase.Dispose();
        this.battleRecoveryUseCase = null;
        
        this.entity.Dispose();
        this.entity = null;

        if (this.output != null)
        {
            this.output.Dispose();
            this.output = null;
        }

        if (this.dataAccess != null)
        {
            this.dataAccess.Dispose();
            this.dataAccess = null;
        }

        this.eventHub = null;

        // Last: its rules unhook from the stores, which a client without server judgements may not all have.
        this.battleSakasamaUseCase.Dispose();
        this.battleSakasamaUseCase = null;

        Debug.Log($"{this.GetType()} Dispose() leave.");
    }

    /// <summary>
    /// Battle関係のUIのロード完了後
    /// </summary>
    public async Task LoadedUI(GameUIEventReceiver guiER, BattleConditionVoiceEventReceiver bcvER)
    {
        Debug.Log($"{this.GetType()} LoadedUI start");

        // The data access is notified first; the warp to start points runs only on the server.
        this.dataAccess.LoadedUI();

        if (this.dataAccess.GameMainDataStores.IsServer) 
        {
            this.dataAccess.WarpToStartPoint();
        }

        await ASyncExceptionCatch.Await(output.GameUIEventReceiver(guiER, bcvER));

        Debug.Log($"{this.GetType()} LoadedUI end");
    }

    /// <summary>
    /// Battle開始 タイマー開始後 
    /// </summary>
    public async Task BattleStart()
    {
        // Without verification settings, both phase checks below are skipped.
        var verification = SystemDataManager.Instance.Verification;
        
        // Starts the battle timer, sets the UI skill selection to Normal and resets the current
        // skill of each unit index.
        this.dataAccess.GameMainDataStores.BattleTimerStore.BattleStart();
        this.eventHub.InputBattleUI.SkillChangeButtonPressed(GameConstants.Skill.Normal);

        for (int i = 0; i < this.dataAccess.GameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits.Length; i++)
        {
            this.dataAccess.GameMainDataStores.SkillDataStore.ResetCurrentSkill(i);
        }

        // CPU control starts only on the server.
        if (this.dataAccess.GameMainDataStores.IsServer)
        {
            Debug.Log($"{this.GetType()} CpuManager init");
            this.dataAccess.StartCpu();
        }

        // Sakasama rules are attached only when that mode is on.
        if (this.dataAccess.GameMainDataStores.SakasamaDataStore.IsSakasamaMode)
        {
            this.battleSakasamaUseCase.RuleAttach(); 
        }
               
        Debug.Log($"{this.GetType()} EntryDemo enter");

        output.OnGameStartDemo();

        // エントリー演出が終わって、ClientがNextPhaseすると、dataAccessのクラスのAfterPhaseControllerで次の処理へ

        await ASyncExceptionCatch.Await(this.dataAccess.BattleStartDemo(() => 
            {
                output.OnGameStartDemoEnterUI();
            }));

        Debug.Log($"{this.GetType()} EntryDemo enter end");

        dataAccess.NextPhase(GameSubPhaseController.Parameters.leaveEntryDemo);

        output.OnGameStartReady();

        // 演出が終わるまで待たせる処理
        float timestamp = Time.time;

        while (true)
        {
            // 1秒待つ
            if (Time.time - timestamp >= 1f)
            {
                break;
            }

            await Task.Delay(10);
        }

        Debug.Log($"{this.GetType()}  EntryDemoExit enter");
        await ASyncExceptionCatch.Await(this.dataAccess.NetSync(GameMainPhaseDefine.Phase.EntryDemoExit));
        // Runs only when verification enables phaseCheckEntryDemoExit. If the sync ended in
        // another phase, it logs and re-sends leaveEntryDemo once, without waiting again.
        if (verification != null && verification.phaseCheckEntryDemoExit && this.dataAccess.LastPhase != GameMainPhaseDefine.Phase.EntryDemoExit)
        {
            Debug.LogError($"LastPhase != EntryDemoExit ({this.dataAccess.LastPhase})");

            // 自動復帰
            this.dataAccess.NextPhase(GameSubPhaseController.Parameters.leaveEntryDemo);
        }
        Debug.Log($"{this.GetType()}  EntryDemoExit enter end");

        dataAccess.NextPhase(GameSubPhaseController.Parameters.enterReady);

        output.OnGameStartGo();

        // With phaseCheckNormal set, polls every 100 ms until the phase is Normal; once 3 seconds
        // have passed, every later poll logs and re-sends enterReady until it is. Without that
        // setting, the method returns right after OnGameStartGo.
        if (verification != null && verification.phaseCheckNormal)
        {
            timestamp = Time.time;

            while (this.dataAccess.LastPhase != GameMainPhaseDefine.Phase.Normal)
            {
                if (Time.time - timestamp > 3f)
                {
                    Debug.LogError($"LastPhase != Normal ({this.dataAccess.LastPhase})");

                    // 自動復帰
                    this.dataAccess.NextPhase(GameSubPhaseController.Parameters.enterReady);
                }

                await Task.Delay(100);
            }
        }
    }

    /// <summary>
    /// The disconnected player's seat, found by entry number, goes to CPU control; the id is only
    /// logged.
    /// </summary>
    public void OnClientDisconnected(ulong id, int entryNumber)
    {
        Debug.Log($"{this.GetType()} ClinetDisconnected id:{id} en:{entryNumber}");

        this.dataAccess.ChangeCpu(entryNumber);
    }

    /// <summary>
    /// For example, with four units and the client at entry 1, units 0, 2 and 3 become CPUs and
    /// then StartCpu runs; the client's own unit keeps its flag.
    /// </summary>
    public void OnSingleChanged()
    {
        Debug.Log($"{this.GetType()} SingleChanged");

        int clientPlayerEntryNumber = this.dataAccess.GameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber;
        IBattlePlayerUnitRoot battlePlayerUnitRoot = this.dataAccess.GameMainDataStores.BattlePlayerUnitRoot;

        for (int i = 0; i < battlePlayerUnitRoot.BattlePlayerUnits.Length; i++)
        {
            if (i != clientPlayerEntryNumber)
            {
                battlePlayerUnitRoot.BattlePlayerUnits[i].IsCpu = true;
            }
        }

        this.dataAccess.StartCpu();
    }
}
