/*
 * Event data adding rewards, prices and maxRemaines lists. The field names are the JSON keys,
 * spelling included.
 */
using System.Collections.Generic;

namespace UJKNET.UjkXrpcModuleTypes
{
    public class SystemEventData2311Yocchando : SystemEventDataBase
    {
        public List<string> rewards = new List<string>();
        public List<int> prices = new List<int>();
        public List<int> maxRemaines = new List<int>();
    }
}
