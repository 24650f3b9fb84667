/*
 * Each fixed step during the Normal, BattleOverTime and BattleSuddenDeath phases, a runner who is
 * not down adds the fixed step to its running time. Being down, or not being a runner, resets that
 * running time. MaxSurviveTime keeps the best run, and in other phases both values are frozen.
 */
using UnityEngine;

// How long each runner has stayed up since the last down while the battle is played; the longest run counts for the result.
public class PlayerSurviveTimeStore : IPlayerSurviveTimeStore
{
    private readonly IBattleTeamStore battleTeamStore;
    private readonly IGameMainPhaseStore phaseStore;
    private readonly float[] current = new float[NetworkingModulesDataAccess.MaxEntry];

    public float[] MaxSurviveTime { get; } = new float[NetworkingModulesDataAccess.MaxEntry];

    public PlayerSurviveTimeStore(IBattleTeamStore teamStore, IGameMainPhaseStore phase)
    {
        battleTeamStore = teamStore;
        phaseStore = phase;
    }

    public void OnServerFixedUpdate()
    {
        var phase = phaseStore.Phase;
        if (phase != GameMainPhaseDefine.Phase.Normal && phase != GameMainPhaseDefine.Phase.BattleOverTime && phase != GameMainPhaseDefine.Phase.BattleSuddenDeath) return;
        var members = battleTeamStore.Members;
        // Bounded by both lengths, so a team list shorter or longer than the arrays stays in
        // range.
        for (int i = 0; i < members.Length && i < current.Length; i++)
        {
            if (members[i].IsDown || members[i].Role != ChaseGame.GameConstants.Role.Hito) { current[i] = 0f; continue; }
            current[i] += Time.fixedDeltaTime;
            // With a 0.02 fixed step, 50 steps standing raise the running time to 1 second.
            MaxSurviveTime[i] = Mathf.Max(MaxSurviveTime[i], current[i]);
        }
    }
}
