namespace ChaseGame.UserData
{
    public class UserLeagueData
    {
        public int SeasonId;
        public GameConstants.MatchingRank MaxRank;
        public int SeasonExp;

        // League points grow with the rank and the gauge within it: 100 per rank step.
        public static int CalcLeaguePoint(GameConstants.MatchingRank rank, int exp) => (int)rank * 100 + exp;

        // A new season starts the record again; within a season the highest rank is kept.
        public void SetSeasonRank(int seasonId, GameConstants.MatchingRank rank, int exp)
        {
            if (seasonId != SeasonId || rank >= MaxRank)
            {
                MaxRank = rank;
                SeasonExp = exp;
            }
            SeasonId = seasonId;
        }
    }
}
