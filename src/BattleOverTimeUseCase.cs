/*
 * Moves the battle through overtime and sudden death in response to events from the phase store,
 * rule judgements and team store. The phase store's ready events push a parameter into the
 * sub-phase controller. The phase changes that follow set the battle timer, call the presenter
 * after short delays, and tell the phase judge to enter sudden death or mark the battle over. The
 * constructor subscribes five handlers, and Dispose removes the same five before clearing its
 * references.
 */
using ChaseGame;
using System;
using System.Threading.Tasks;

public class BattleOverTimeUseCase : IDisposable
{
    IGameMainDataStores gameMainDataStores;
    IOutputBattle presenter;

    GameSubPhaseController gameSubPhaseController;

    IGameMainPhaseStore gameMainPhaseStore;
    IGameMainPhaseJudge gameMainPhaseJudge;

    public BattleOverTimeUseCase(NetworkingEventHub eventHub , IOutputBattle output)
    {
        gameMainDataStores = eventHub.GameMasterDataAccessEventHub.GameMainDataStores;
        gameSubPhaseController = eventHub.GameSubPhaseController;
        presenter = output;

        // The judge is cached here and replaced in onChangedToServer, while gameMainPhaseStore is
        // read only once.
        gameMainPhaseJudge = gameMainDataStores.RuleJudgements.Phase;
        gameMainPhaseStore = gameMainDataStores.PhaseStore;

        gameMainDataStores.RuleJudgements.ChangedToServer += onChangedToServer;

        gameMainDataStores.PhaseStore.OnChange += onPhaseChange;

        gameMainPhaseStore.OnReadyOverTime += onReadyOverTimeBattle;
        gameMainPhaseStore.OnReadySuddenDeath += onReadySuddenDeathBattle;

        gameMainDataStores.BattleTeamStore.OnDown += onDown;
    }

    public void Dispose()
    {
        gameMainDataStores.RuleJudgements.ChangedToServer -= onChangedToServer;

        gameMainDataStores.PhaseStore.OnChange -= onPhaseChange;
        gameMainPhaseStore.OnReadyOverTime -= onReadyOverTimeBattle;
        gameMainPhaseStore.OnReadySuddenDeath -= onReadySuddenDeathBattle;

        gameMainDataStores.BattleTeamStore.OnDown -= onDown;

        gameMainPhaseJudge = null;
        gameMainPhaseStore = null;
        presenter = null;
        gameSubPhaseController = null;
        gameMainDataStores = null;
    }

    /// <summary>
    /// The OverTime parameter is set before the judge is told to enter overtime.
    /// </summary>
    private void onReadyOverTimeBattle()
    {
        // ゲームサブフェイズコントローラー開始指示
        gameSubPhaseController.SetParameter(GameSubPhaseController.Parameters.OverTime);

        //　シーン遷移移処理
        gameMainPhaseJudge.IntoOverTime();
    }

    /// <summary>
    /// Sudden death only sets the sub-phase parameter; the timer and judge call wait for the phase
    /// change.
    /// </summary>
    private void onReadySuddenDeathBattle()
    {
        // ゲームサブフェイズコントローラー開始指示
        gameSubPhaseController.SetParameter(GameSubPhaseController.Parameters.SuddenDeath);
    }

    /// <summary>
    /// Re-reads the phase judge so later handlers use the one RuleJudgements holds after the
    /// switch.
    /// </summary>
    private void onChangedToServer()
    {
        gameMainPhaseJudge = gameMainDataStores.RuleJudgements.Phase;
    }

    private async void onPhaseChange(GameMainPhaseDefine.Phase before, GameMainPhaseDefine.Phase after)
    {
        // Example: coming from BattleEnd5 waits 500 ms and shows the sudden-death presentation
        // first; from any other phase both are skipped and the timer and judge are set at once.
        if (after == GameMainPhaseDefine.Phase.BattleSuddenDeath)
        {
            if (before == GameMainPhaseDefine.Phase.BattleEnd5)
            {
                await Task.Delay(500);
                presenter.OnIntoSuddenDeath();
            }
            
            gameMainDataStores.BattleTimerStore.SetSuddenDeathTimer();
            gameMainPhaseJudge.IntoSuddenDeath();
        }
        else if (after == GameMainPhaseDefine.Phase.BattleOverTime)
        {
            await Task.Delay(500);
            // 移動前に設定
            gameMainDataStores.BattleTimerStore.SetOverTimeTimer();

            presenter.OnIntoOverTime();
        }
        else if (after == GameMainPhaseDefine.Phase.OverTimeFinished)
        {
            // Plays the role-change animation, then waits 4000 ms before marking the battle over.
            gameMainDataStores.BattlePlayerUnitRoot.OnRoleChangeAnimation();
            await Task.Delay(4000);
            gameMainPhaseJudge.SetBattleIsOver(true);
            
        }
    }

    private void onDown(int killerEntryNumber, int targetEntryNumber, int downRemain)
    {
        // Example: a down leaving downRemain 1 does nothing; only zero during overtime signals
        // leaveOverTimeFinish.
        if (gameMainPhaseJudge.IsOverTime && downRemain == 0)
        {
            gameSubPhaseController.SetParameter(GameSubPhaseController.Parameters.leaveOverTimeFinish);
        }
    }

}
