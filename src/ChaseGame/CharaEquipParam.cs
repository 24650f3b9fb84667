/*
 * Equip row naming which characters and roles may wear a part series.
 */
using System;
using System.Collections.Generic;

namespace ChaseGame
{
    [Serializable]
    public class CharaEquipParam
    {
        public int seriesId;
        public CharaEquipRole hitoOni;
        public List<int> equipCharacterList = new List<int>();

        public bool isEquipChara(int charaID) { return equipCharacterList.Contains(charaID); }
        /// <summary>
        /// Tested with a bitwise AND: hitoOni Both with role HITO gives true, and role NONE never
        /// matches.
        /// </summary>
        public bool isEquipRole(CharaEquipRole role) { return (hitoOni & role) != 0; }
    }
}
