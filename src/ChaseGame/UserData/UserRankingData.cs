namespace ChaseGame.UserData
{
    public class UserRankingData
    {
        public string RankingId = "";
        public int CharacterId;
        public int Point;
        public int NowRank;

        // Mode 0 adds up contribution points; other modes keep the latest league points.
        public void AddRankingPoint(string rankingId, int characterId, int point, int rankingMode)
        {
            if (rankingId != RankingId)
            {
                RankingId = rankingId;
                Point = 0;
            }
            CharacterId = characterId;
            Point = rankingMode == 0 ? Point + point : point;
        }
    }
}
