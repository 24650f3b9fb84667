/*
 * Serializable reward row for a title; clearedTitle starts as an empty list rather than null.
 */
using System;
using System.Collections.Generic;

namespace ChaseGame
{
    [Serializable]
    public class MissionRewardParam
    {
        public int titleId;
        public string titleName;
        public string reward;
        public int rewardCount;
        public List<int> clearedTitle = new List<int>();
    }
}
