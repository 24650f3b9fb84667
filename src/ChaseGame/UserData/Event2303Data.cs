/*
 * Collection event data with separate first and second counts and remains lists, in addition to
 * the inherited ones.
 */
using System.Collections.Generic;

namespace ChaseGame.UserData
{
    public class Event2303Data : CollectionEventData
    {
        public int first_count, second_count;
        public List<int> first_remains = new List<int>(), second_remains = new List<int>();
    }
}
