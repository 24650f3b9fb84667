/*
 * Serializable mission row. MISSION_TYPE members take the implicit values 0 to 8 in declaration
 * order, so inserting or reordering members changes which type a stored number means.
 */
using System;

namespace ChaseGame
{
    [Serializable]
    public class MissionParam
    {
        public enum MISSION_TYPE
        {
            SOLO_PLAY,
            MODE_SINGLE_PLAY,
            ARCHIVES_PLAY,
            MATCHING_RANK,
            MATCHING_RANK_A,
            COORDINATE_TAKE,
            SKILL_SET_NUM,
            EQUIP_SKILL_ABILITY,
            EquipTitle,
        }

        public int titleId;
        public int missionId;
        public string missionName;
        public MISSION_TYPE type;
        public int count;
        public string path;
    }
}
