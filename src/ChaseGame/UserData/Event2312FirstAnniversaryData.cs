/*
 * Event save data with a count of characters obtained and one character id.
 */
using System.Collections.Generic;

namespace ChaseGame.UserData
{
    public class Event2312FirstAnniversaryData : EventSaveData
    {
        public int getCharaCount;
        public int getCharaId;
    }
}
