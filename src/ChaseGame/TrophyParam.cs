/*
 * A serializable record for one trophy: its id, its name and two asset keys.
 */
using System;

namespace ChaseGame
{
    [Serializable]
    public class TrophyParam
    {
        public string id;
        public string name;
        public string modelAsset;
        public string spriteAsset;
    }
}
