/*
 * Runs the role-swap sequence when the phase store enters BattleRoleChangeEnter. The sequence
 * plays the unit animation, syncs over the network at three phases, closes the shutter, swaps
 * roles, reopens the shutter and reports completion. The server alone advances sub-phases through
 * dataAccess.NextPhase and adds 100 ms pauses. The role judgement's OnReady triggers the start
 * signal, and ChangeCompleted reports the end. A separate monitor polls the shared step field to
 * log each transition and any stall.
 */
using ChaseGame;
using System;
using System.Threading.Tasks;
using UnityEngine;

public class BattleRoleChangeUseCase : IDisposable
{
    IOutputBattle output;
    IDataAccessBattle dataAccess;

    GameSubPhaseController gameSubPhaseController;
    IRoleJudgement roleJudgement;
    IGameMainDataStores gameMainDataStores;

    IGameMainPhaseStore gameMainPhaseStore;

    /// <summary>
    /// Starting at Finish keeps a monitor loop from running until onChangePhase resets step to
    /// Init.
    /// </summary>
    private Step step = Step.Finish;
    /// <summary>
    /// Each value marks the await that RoleChange is currently in; only the monitor reads it.
    /// </summary>
    private enum Step
    {
        Init = 0,
        Delay1,
        NetSync1,
        Delay2,
        ShutterClose,
        RoleChanging,
        Delay3,
        SwapRole,
        Delay4,
        RoleChangeExit,
        Delay5,
        ShutterOpenWait,
        Finish
    }

    public BattleRoleChangeUseCase(NetworkingEventHub eh ,IDataAccessBattle da, IOutputBattle o)
    {
        dataAccess = da;
        output = o;

        gameSubPhaseController = eh.GameSubPhaseController;
        roleJudgement = da.GameMainDataStores.RuleJudgements.Role;
        roleJudgement.OnReady += onReady;
        da.GameMainDataStores.RuleJudgements.ChangedToServer += onChangedToServer;

        gameMainDataStores = eh.GameMasterDataAccessEventHub.GameMainDataStores;

        gameMainPhaseStore = eh.GameMasterDataAccessEventHub.GameMainDataStores.PhaseStore;
        gameMainPhaseStore.OnChange += onChangePhase;
    }

    public void Dispose()
    {
        output = null;
        dataAccess = null;
        gameSubPhaseController = null;
        roleJudgement.OnReady -= onReady;
        roleJudgement = null;
        gameMainDataStores.RuleJudgements.ChangedToServer -= onChangedToServer;

        gameMainPhaseStore.OnChange -= onChangePhase;
        gameMainPhaseStore = null;
        gameMainDataStores = null;
    }

    /// <summary>
    /// Moves the OnReady subscription from the old role judgement to the new one, so start signals
    /// follow the current judgement.
    /// </summary>
    private void onChangedToServer()
    {
        roleJudgement.OnReady -= onReady;
        roleJudgement = gameMainDataStores.RuleJudgements.Role;
        roleJudgement.OnReady += onReady;
    }

    /// <summary>
    /// Signals the sub-phase controller before telling the judgement the change has started.
    /// </summary>
    private void onReady()
    {
        // 鬼のロール変更開始通知
        gameSubPhaseController.SetParameter(GameSubPhaseController.Parameters.RoleChangeIsStartTrigger);
        roleJudgement.ChangeStarted();
    }

    private async void onChangePhase(GameMainPhaseDefine.Phase fromP , GameMainPhaseDefine.Phase toP)
    {
        if (toP == GameMainPhaseDefine.Phase.BattleRoleChangeEnter)
        {
            IBattleTeamStore btStore = dataAccess.GameMainDataStores.BattleTeamStore;
            int clientPlayerEntryNumber = btStore.ClientPlayerEntryNumber;
            // A negative entry number falls back to member 0 so the indexing below stays in range.
            if (clientPlayerEntryNumber < 0)
            {
                clientPlayerEntryNumber = 0;
            }
            step = Step.Init;
            // Not awaited, so the monitor runs alongside RoleChange and stops once step reaches
            // Finish.
            ASyncExceptionCatch.Await(StepMonitor());
            
            // The role to switch to comes from the NextRole of the local player's member entry.
            ChaseGame.GameConstants.Role nextRole = btStore.Members[clientPlayerEntryNumber].NextRole;
            await ASyncExceptionCatch.Await(RoleChange(nextRole));
        }
    }

    /// <summary>
    /// Polls every 100 ms and logs each step change. A step unchanged for over 15 s logs an error
    /// and restarts the timer. Example: stuck at ShutterClose gives errors near 15, 30 and 45 s,
    /// then the third one ends the loop. The loop also ends if the weak reference reports the
    /// instance gone.
    /// </summary>
    async Task StepMonitor()
    {
        System.WeakReference instance = new System.WeakReference(this);
        Debug.Log($"{this.GetType()} StepMonitor start");
        Step prev = step;
        DateTime timestamp = DateTime.Now;
        int cnt = 0;
        while (step != Step.Finish)
        {
            DateTime now = DateTime.Now;
            if (prev != step)
            {
                Debug.Log($"{this.GetType()} StepMonitor step {prev} => {step}");
                prev = step;
                timestamp = now;
            }
            else if ((now - timestamp).TotalSeconds > 15)
            {
                Debug.LogError($"{this.GetType()} StepMonitor step timeout {prev}");
                timestamp = now;
                ++cnt;
                if (cnt >= 3)
                {
                    break;
                }
            }
            await Task.Delay(100);
            if (!instance.IsAlive)
            {
                Debug.LogError($"{this.GetType()} StepMonitor instance destroyed {prev}");
                break;
            }
        }
        Debug.Log($"{this.GetType()} StepMonitor end");
    }

    async Task RoleChange(ChaseGame.GameConstants.Role teamRole)
    {
        Debug.Log($"{this.GetType()} Start RoleChange iSv:{gameMainDataStores.IsServer}");

        gameMainDataStores.BattlePlayerUnitRoot.OnRoleChangeAnimation();
        step = Step.Delay1;
        // 1500 ms gives the animation time to play before the first network sync.
        await Task.Delay(1500);
        step = Step.NetSync1;
        await ASyncExceptionCatch.Await(dataAccess.NetSync(GameMainPhaseDefine.Phase.BattleRoleChangeEnter));
        
        // After the first sync only the server calls NextPhase, and it does so before the shutter
        // closes.
        if (gameMainDataStores.IsServer)
        {
            dataAccess.NextPhase(GameSubPhaseController.Parameters.leaveRoleChangeEnter);
            step = Step.Delay2;
            await Task.Delay(100);
        }

        // 画面シャッターを閉じる
        step = Step.ShutterClose;
        await ASyncExceptionCatch.Await(output.OnChangeRoleShutterClose(teamRole));
        Debug.Log($"{this.GetType()} ChangeRoleShutterClose");

        step = Step.RoleChanging;
        // Syncing on BattleRoleChanging between shutter close and swap keeps all peers swapping
        // roles in step.
        await dataAccess.NetSync(GameMainPhaseDefine.Phase.BattleRoleChanging);
        Debug.Log($"{this.GetType()} NetSynced RoleChanging");

        if (gameMainDataStores.IsServer)
        {
            step = Step.Delay3;
            await Task.Delay(100);
        }

        // 役職切り替え
        step = Step.SwapRole;
        await ASyncExceptionCatch.Await(output.SwapRole(teamRole, gameMainDataStores.IsServer));
        Debug.Log($"{this.GetType()} SwapRole");

        // The server advances past RoleChanging only after its own swap has finished.
        if (gameMainDataStores.IsServer)
        {
            dataAccess.NextPhase(GameSubPhaseController.Parameters.leaveRoleChanging);
            step = Step.Delay4;
            await Task.Delay(100);
        }

        step = Step.RoleChangeExit;
        await ASyncExceptionCatch.Await(dataAccess.NetSync(GameMainPhaseDefine.Phase.BattleRoleChangeExit));
        Debug.Log($"{this.GetType()} NetSynced RoleChangeExit");

        if (gameMainDataStores.IsServer)
        {
            step = Step.Delay5;
            await Task.Delay(100);
        }

        // 画面シャッターを開ける
        output.OnChangeRoleShutterOpen(teamRole);
        step = Step.ShutterOpenWait;
        await ASyncExceptionCatch.Await(output.OnChangeRoleShutterOpenWait(teamRole));

        // 役割切り替え完了
        output.OnChangeRoleFinished(teamRole);

        // 鬼からのロール変更完了通知
        roleJudgement.ChangeCompleted();

        // The server leaves the role-change phase only after ChangeCompleted has been reported.
        if (gameMainDataStores.IsServer)
        {
            dataAccess.NextPhase(GameSubPhaseController.Parameters.leaveRoleChange);
        }

        // Setting Finish ends the monitor loop on its next check.
        step = Step.Finish;
    }
}
