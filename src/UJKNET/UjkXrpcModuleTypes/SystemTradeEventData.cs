using System.Collections.Generic;

namespace UJKNET.UjkXrpcModuleTypes
{
    // The two trade lineups (reward, price, stock) shared by the trade events.
    public class SystemTradeEventData : SystemEventDataBase
    {
        public List<string> firstReward = new List<string>();
        public List<int> firstPrice = new List<int>();
        public List<int> firstMaxRemain = new List<int>();
        public List<string> secondReward = new List<string>();
        public List<int> secondPrice = new List<int>();
        public List<int> secondMaxRemain = new List<int>();
    }
}
