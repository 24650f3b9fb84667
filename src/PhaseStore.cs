/*
 * Two paths lead into the same change. OnStateEnter always applies, and ClientApply applies only
 * when this is not the server. A change always records the hash, but OnChange fires only when the
 * phase differs, with the old and new phases.
 */
using System;

// The battle's phase as the animator state machine reports it; the server sets it, clients follow the snapshot.
public class PhaseStore : IGameMainPhaseStore
{
    public GameMainPhaseDefine.Phase Phase { get; private set; } = GameMainPhaseDefine.Phase.None;
    public int PhaseHash { get; private set; }
    public bool IsServer { get; private set; }
    public Action<GameMainPhaseDefine.Phase, GameMainPhaseDefine.Phase> OnChange { get; set; }
    public Action OnReadyOverTime { get; set; }
    public Action OnReadySuddenDeath { get; set; }
    public Action OnReadyBattleIsOver { get; set; }

    public void ServerSetup() => IsServer = true;

    public void OnStateEnter(GameMainPhaseDefine.Phase phase, int hash) => change(phase, hash);

    public void ClientApply(GameMainPhaseDefine.Phase phase, int hash)
    {
        // After ServerSetup, snapshot values are ignored so the server's own state machine stays
        // in charge.
        if (!IsServer) change(phase, hash);
    }

    private void change(GameMainPhaseDefine.Phase phase, int hash)
    {
        // The hash is stored even when the phase is unchanged.
        PhaseHash = hash;
        if (Phase == phase) return;
        var from = Phase;
        Phase = phase;
        OnChange?.Invoke(from, phase);
    }

    public void ReadyOverTime() => OnReadyOverTime?.Invoke();
    public void ReadySuddenDeath() => OnReadySuddenDeath?.Invoke();
    public void ReadyBattleIsOver() => OnReadyBattleIsOver?.Invoke();
}
