/*
 * Event save data with first and second acquired-item lists and first and second wedding counts.
 */
using System.Collections.Generic;

namespace ChaseGame.UserData
{
    public class Event2306Data : EventSaveData
    {
        public List<int> firstAcquiredItems = new List<int>(), secondAcquiredItems = new List<int>();
        public int firstWeddingCount, secondWeddingCount;
    }
}
