/*
 * Serializable row for one tower floor: ids, difficulty and CPU levels, special mode, rule arrays,
 * reward id and stage ids.
 */
using System;
using System.Collections.Generic;

namespace ChaseGame
{
    [Serializable]
    public class SakasamaTowerParam
    {
        // Rule IDs 1-56 of the floor's ruleType; the special modes are rule IDs handled outside the battle rule table.
        public enum TYPE
        {
            /// <summary>
            /// NONE is 0 and each RULEn has the value n, so casting a rule number to TYPE gives the
            /// matching member.
            /// </summary>
            NONE, RULE1, RULE2, RULE3, RULE4, RULE5, RULE6, RULE7, RULE8, RULE9, RULE10, RULE11, RULE12, RULE13, RULE14,
            RULE15, RULE16, RULE17, RULE18, RULE19, RULE20, RULE21, RULE22, RULE23, RULE24, RULE25, RULE26, RULE27, RULE28,
            RULE29, RULE30, RULE31, RULE32, RULE33, RULE34, RULE35, RULE36, RULE37, RULE38, RULE39, RULE40, RULE41, RULE42,
            RULE43, RULE44, RULE45, RULE46, RULE47, RULE48, RULE49, RULE50, RULE51, RULE52, RULE53, RULE54, RULE55, RULE56,
        }

        /// <summary>
        /// Explicit values with gaps; a specialMode that was never set holds 0, which is NONE.
        /// </summary>
        public enum SPECIAL_TYPE
        {
            NONE = 0,
            HIDE_FRIEND = 22,
            ONI_DISGUISED = 27,
            SOLO_ONI = 28,
            PLAY_WOLF_TEAM_OUT_MODE = 30,
            SPECIAL_31 = 31,
            PR_TUTORIAL = 32,
            allBurstOrEliteFinalMgmt = 33,
        }

        /// <summary>
        /// Values start at 1 while towerWakuType is a plain int, so comparisons need a cast, and a
        /// default row holds 0, which matches neither member.
        /// </summary>
        public enum TOWER_WAKU_TYPE
        {
            NORMAL = 1,
            SPECIAL = 2,
        }

        public int id;
        public int towerID;
        public int floorNumber;
        public string towerName;
        public int towerWakuType;
        public int difficultyLevel;
        public int friendCPULevel;
        public int enemyCPULevel;
        public SPECIAL_TYPE specialMode;
        /// <summary>
        /// The four rule arrays start empty rather than null, and so does stageID.
        /// </summary>
        public int[] ruleType = new int[0];
        public float[] ruleValue = new float[0];
        public bool[] isOpenRule = new bool[0];
        public string[] ruleInfo = new string[0];
        public string rewardID;
        public List<string> stageID = new List<string>();
    }
}
