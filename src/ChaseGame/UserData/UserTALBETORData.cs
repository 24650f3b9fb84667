/*
 * Holds one matching rank record under an id: rank, experience, character and timestamp.
 * SetTALBETORData overwrites all five fields together, without checks.
 */
namespace ChaseGame.UserData
{
    public class UserTALBETORData
    {
        public string TALBETORId = "";
        public GameConstants.MatchingRank Rank;
        public int Exp;
        public int CharacterId;
        public long Timestamp;

        public void SetTALBETORData(string id, GameConstants.MatchingRank rank, int exp, int characterId, long timestamp)
        {
            TALBETORId = id;
            Rank = rank;
            Exp = exp;
            CharacterId = characterId;
            Timestamp = timestamp;
        }
    }
}
