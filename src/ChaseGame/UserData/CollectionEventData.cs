/*
 * Event save data extended with a list of remaining integer values.
 */
using System.Collections.Generic;

namespace ChaseGame.UserData
{
    public class CollectionEventData : EventSaveData
    {
        public List<int> remains = new List<int>();
    }
}
