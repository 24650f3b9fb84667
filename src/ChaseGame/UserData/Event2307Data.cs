/*
 * Event save data with ice counts and item progress values, each kept separately for first and
 * second.
 */
using System.Collections.Generic;

namespace ChaseGame.UserData
{
    public class Event2307Data : EventSaveData
    {
        public int firstIceCount, secondIceCount;
        public float firstItemProgress, secondItemProgress;
    }
}
