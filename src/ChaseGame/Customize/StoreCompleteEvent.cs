/*
 * Holds one settable delegate that takes a character's customize data.
 */
using System;
using ChaseGame.UserData;



namespace ChaseGame.Customize
{
    public class StoreCompleteEvent    
    {
        public Action<UserCustomizeCharaData> SaveCompleted { get; set; }
    }   
}
