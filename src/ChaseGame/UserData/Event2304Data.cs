/*
 * Event save data holding one run distance, the same shape as Event2301Data.
 */
using System.Collections.Generic;

namespace ChaseGame.UserData
{
    public class Event2304Data : EventSaveData
    {
        public int runDistance;
    }
}
