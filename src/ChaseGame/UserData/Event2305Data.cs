/*
 * Event save data with an acquired reward count and a point status list.
 */
using System.Collections.Generic;

namespace ChaseGame.UserData
{
    public class Event2305Data : EventSaveData
    {
        public int acquiredRewardCount;
        public List<int> pointStatus = new List<int>();
    }
}
