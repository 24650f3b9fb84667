/*
 * Event data adding a distance list and a reward list, both initially empty.
 */
using System.Collections.Generic;

namespace UJKNET.UjkXrpcModuleTypes
{
    public class SystemEventData2301ekiden : SystemEventDataBase
    {
        public List<int> distance = new List<int>();
        public List<string> reward = new List<string>();
    }
}
