/// <summary>
/// The two entry teams as byte values 0 and 1, each with many alias names. Oni is an alias of team
/// A.
/// </summary>
public static class BattleTeamDefs
{
    public enum EntryTeam : byte
    {
        TeamA = 0,
        TeamB = 1,
        A = TeamA, B = TeamB,
        Friend = TeamA, Enemy = TeamB,
        TEAM01 = TeamA, TEAM02 = TeamB,
        RED = TeamA, BLUE = TeamB,
        TEAM_RED = TeamA, TEAM_BLUE = TeamB,
        Oni = TeamA,
    }
}
