/*
 * Current phase with a hash; OnChange reports two phases. OnStateEnter takes a new phase and hash,
 * and clients apply the same pair. Three callbacks signal readiness for overtime, sudden death and
 * battle end.
 */
using System;

public interface IGameMainPhaseStore
{
    GameMainPhaseDefine.Phase Phase { get; }
    int PhaseHash { get; }
    Action<GameMainPhaseDefine.Phase, GameMainPhaseDefine.Phase> OnChange { get; set; }
    Action OnReadyOverTime { get; set; }
    Action OnReadySuddenDeath { get; set; }
    Action OnReadyBattleIsOver { get; set; }
    void OnStateEnter(GameMainPhaseDefine.Phase phase, int hash);
    void ServerSetup();
    void ClientApply(GameMainPhaseDefine.Phase phase, int hash);
}
