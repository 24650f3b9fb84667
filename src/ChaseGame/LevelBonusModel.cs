namespace ChaseGame
{
    // charaID 0 is a reward for every character; a row for the character itself wins.
    public class LevelBonusModel : MasterModel<LevelBonusParam>
    {
        public LevelBonusParam Query(int level, int charaID)
        {
            return param.Find(x => x.level == level && x.charaID == charaID) ?? param.Find(x => x.level == level && x.charaID == 0);
        }
    }
}
