/*
 * Event save data that adds a single run distance value.
 */
using System.Collections.Generic;

namespace ChaseGame.UserData
{
    public class Event2301Data : EventSaveData
    {
        public int runDistance;
    }
}
