/*
 * Event save data that adds a single stamp count.
 */
using System.Collections.Generic;

namespace ChaseGame.UserData
{
    public class Event2307QMAData : EventSaveData
    {
        public int stampCount;
    }
}
