using System.Collections.Generic;

namespace UJKNET.UjkXrpcModuleTypes
{
    // A trade event: reward[i] costs price[i] and can be taken maxRemain[i] times.
    public class SystemCollectionEventData : SystemEventDataBase
    {
        public List<string> reward = new List<string>();
        public List<int> price = new List<int>();
        public List<int> maxRemain = new List<int>();
    }
}
