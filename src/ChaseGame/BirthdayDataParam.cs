/*
 * Master row for a birthday: its id, a character id, two comments and three reward strings.
 */
using System;

namespace ChaseGame
{
    [Serializable]
    public class BirthdayDataParam
    {
        public int id;
        public int chara_id;
        public string comment1;
        public string comment2;
        public string reward1;
        public string reward2;
        public string reward3;
    }
}
