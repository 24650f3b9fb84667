/*
 * Same added fields as SystemEventData2310Halloween: rewards, prices and maxRemain lists and an
 * addExtraBallRate float.
 */
using System.Collections.Generic;

namespace UJKNET.UjkXrpcModuleTypes
{
    public class SystemEventData2312Christmas : SystemEventDataBase
    {
        public List<string> rewards = new List<string>();
        public List<int> prices = new List<int>();
        public List<int> maxRemain = new List<int>();
        public float addExtraBallRate;
    }
}
