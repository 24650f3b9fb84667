/*
 * Same added fields as SystemEventData2307QMA: a reward list and a needCount list.
 */
using System.Collections.Generic;

namespace UJKNET.UjkXrpcModuleTypes
{
    public class SystemEventData2309TALBETOR2023 : SystemEventDataBase
    {
        public List<string> reward = new List<string>();
        public List<int> needCount = new List<int>();
    }
}
