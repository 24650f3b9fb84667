/*
 * Decides the battle result from each team's master key power, read fresh from the data stores on
 * every access. IsDraw and IsClientWinner compare TeamA with TeamB, and Settle picks the settle
 * type from the battle phase and the timer.
 */
using ChaseGame;

// The team with more master key power wins; equal power is a draw. The settle type follows the phase the battle ended in.
public class WinLoseTeamJudgement : IWinLoseTeamJudgement
{
    private readonly IGameMainDataStores stores;

    public WinLoseTeamJudgement(IGameMainDataStores iGMDS) => stores = iGMDS;

    private int power(BattleTeamDefs.EntryTeam team) => stores.MasterKeyStore.MasterKeyPower(team);

    public bool IsDraw => power(BattleTeamDefs.EntryTeam.TeamA) == power(BattleTeamDefs.EntryTeam.TeamB);

    public bool IsClientWinner
    {
        get
        {
            int me = stores.BattleTeamStore.ClientPlayerEntryNumber;
            // An entry number below zero means there is no client player, so no win is reported. A
            // draw never counts as a win.
            if (me < 0 || IsDraw) return false;
            var mine = stores.BattleTeamStore.Member(me).Team;
            var other = mine == BattleTeamDefs.EntryTeam.TeamA ? BattleTeamDefs.EntryTeam.TeamB : BattleTeamDefs.EntryTeam.TeamA;
            return power(mine) > power(other);
        }
    }

    public GameConstants.SETTLETYPE Settle
    {
        get
        {
            var phase = stores.PhaseStore.Phase;
            if (phase == GameMainPhaseDefine.Phase.BattleSuddenDeath) return GameConstants.SETTLETYPE.SUDDEN_DEATH;
            // Outside sudden death, a timer at or below zero (for example -0.1) gives TIMEUP,
            // while any time left gives NORMAL.
            return stores.BattleTimerStore.TimeLeft <= 0 ? GameConstants.SETTLETYPE.TIMEUP : GameConstants.SETTLETYPE.NORMAL;
        }
    }
}
