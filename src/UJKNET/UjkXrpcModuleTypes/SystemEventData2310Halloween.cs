/*
 * Event data adding rewards, prices and maxRemain lists plus addExtraBallRate. The field names are
 * the JSON keys, so their spelling matters.
 */
using System.Collections.Generic;

namespace UJKNET.UjkXrpcModuleTypes
{
    public class SystemEventData2310Halloween : SystemEventDataBase
    {
        public List<string> rewards = new List<string>();
        public List<int> prices = new List<int>();
        public List<int> maxRemain = new List<int>();
        public float addExtraBallRate;
    }
}
