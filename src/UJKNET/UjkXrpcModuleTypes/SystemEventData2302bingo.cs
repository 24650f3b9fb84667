/*
 * Event data adding only a list of reward strings to the base fields.
 */
using System.Collections.Generic;

namespace UJKNET.UjkXrpcModuleTypes
{
    public class SystemEventData2302bingo : SystemEventDataBase
    {
        public List<string> reward = new List<string>();
    }
}
