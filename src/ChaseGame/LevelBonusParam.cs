/*
 * Serializable row that LevelBonusModel.Query matches by level and charaID.
 */
using System;

namespace ChaseGame
{
    [Serializable]
    public class LevelBonusParam
    {
        public int level;
        public int charaID;
        public string item;
    }
}
