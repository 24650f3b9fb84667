/*
 * Match outcome: a draw flag, whether this client won, and the settle type.
 */
using ChaseGame;

public interface IWinLoseTeamJudgement
{
    bool IsDraw { get; }
    bool IsClientWinner { get; }
    GameConstants.SETTLETYPE Settle { get; }
}
