using System.Collections.Generic;

namespace UJKNET.UjkXrpcModuleTypes
{
    public class SystemEventData2308Matsuri : SystemEventDataBase
    {
        public List<string> firstReward = new List<string>();
        public List<int> firstPrice = new List<int>();
        public List<int> firstMaxRemain = new List<int>();
        public List<string> secondReward = new List<string>();
        public List<int> secondPrice = new List<int>();
        public List<int> secondMaxRemain = new List<int>();
    }
}
