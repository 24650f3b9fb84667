/*
 * Event data adding an int phase plus reward and needCount lists. PHASE gives FIRST the value 0
 * and SECOND the value 1, while the field itself stays a plain int.
 */
using System.Collections.Generic;

namespace UJKNET.UjkXrpcModuleTypes
{
    public class SystemEventData2307Kakigori : SystemEventDataBase
    {
        public enum PHASE
        {
            FIRST,
            SECOND,
        }

        public int phase;
        public List<string> reward = new List<string>();
        public List<int> needCount = new List<int>();
    }
}
