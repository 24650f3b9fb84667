/*
 * Master row that configures one computer player: character, name, matching rank, think levels per
 * behavior, and skill and ability ids with their levels.
 */
using System;
using GameConstants = ChaseGame.GameConstants;

namespace ChaseGame
{
    [Serializable]
    public class ComParameterParam
    {
        public int id;
        public int charaId;
        public string playerName;
        public GameConstants.MatchingRank matchingRank;
        /// <summary>
        /// Each think level covers one behavior, such as reaching the goal, collecting keys,
        /// chasing, defending or timing items and skills.
        /// </summary>
        public int thinkLevel;
        public int thinkHitoGotoGoalLevel;
        public int thinkHitoCollectKeyLevel;
        public int thinkUseItemTimingLevel;
        public int thinkOniChaseLevel;
        public int thinkOniDefenceLevel;
        public int thinkUseSkillTimingLevel;
        public int uniqueSkillLv;
        public int commonSkillId;
        public int commonSkillLv;
        /// <summary>
        /// Three ability slots, each an id and level pair.
        /// </summary>
        public int ability1Id;
        public int ability1Lv;
        public int ability2Id;
        public int ability2Lv;
        public int ability3Id;
        public int ability3Lv;
    }
}
