/*
 * Event data adding maxUnlockCharaRemaine, unlockCharaLevel and a spChatList that starts empty.
 */
using System.Collections.Generic;

namespace UJKNET.UjkXrpcModuleTypes
{
    public class SystemEventDataFirstAnniversary : SystemEventDataBase
    {
        public int maxUnlockCharaRemaine;
        public int unlockCharaLevel;
        public List<string> spChatList = new List<string>();
    }
}
