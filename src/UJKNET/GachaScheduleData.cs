/*
 * One gacha schedule entry: its id, its type and its list of omake base ids.
 */
using System.Collections.Generic;

namespace UJKNET
{
    public class GachaScheduleData
    {
        public string gachaID;
        public string gachaType;
        public List<string> omakeBaseIDs = new List<string>();
    }
}
