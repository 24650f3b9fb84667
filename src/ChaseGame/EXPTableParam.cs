/*
 * Experience table row: a level and its experience value.
 */
using System;

namespace ChaseGame
{
    [Serializable]
    public class EXPTableParam
    {
        public int level;
        public int exp;
    }
}
