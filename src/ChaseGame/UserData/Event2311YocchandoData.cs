/*
 * Event save data with a list of acquired items and a currency count.
 */
using System.Collections.Generic;

namespace ChaseGame.UserData
{
    public class Event2311YocchandoData : EventSaveData
    {
        public List<int> acquiredItems = new List<int>();
        public int currencyCount;
    }
}
