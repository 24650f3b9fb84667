using System;

namespace ChaseGame
{
    [Serializable]
    public class CharaWeaponParam
    {
        public string id;
        public int seriesId;
        public string name;
        public string phonetic;
        public string prefabHint;
        public bool enable;
    }
}
