/*
 * Event data adding an int treasureCount and a list of reward strings.
 */
using System.Collections.Generic;

namespace UJKNET.UjkXrpcModuleTypes
{
    public class SystemEventData2305Treasure : SystemEventDataBase
    {
        public int treasureCount;
        public List<string> reward = new List<string>();
    }
}
