/*
 * Event save data with acquired items, a bingo card number and a list of opened numbers.
 */
using System.Collections.Generic;

namespace ChaseGame.UserData
{
    public class Event2310HalloweenData : EventSaveData
    {
        public List<int> acquiredItems = new List<int>();
        public int bingoCardNumber;
        public List<int> openedNumbers = new List<int>();
    }
}
