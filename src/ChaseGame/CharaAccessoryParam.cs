/*
 * Fields shared by every dress-up part row; seriesId links a part to its equip rows.
 */
using System;

namespace ChaseGame
{
    [Serializable]
    public class CharaAccessoryParam
    {
        public string id;
        public int seriesId;
        public string name;
        public string phonetic;
        public string prefabHint;
        public bool enable;
    }
}
