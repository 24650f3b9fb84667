/*
 * Event save data that adds a bingo card value and a list of numbers.
 */
using System.Collections.Generic;

namespace ChaseGame.UserData
{
    public class Event2302Data : EventSaveData
    {
        public int bingoCard;
        public List<int> numbers = new List<int>();
    }
}
