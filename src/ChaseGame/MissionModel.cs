/*
 * Queries mission rows held in the inherited list.
 */
using System.Collections.Generic;
using System.Linq;

namespace ChaseGame
{
    public class MissionModel : MasterModel<MissionParam>
    {
        /// <summary>
        /// Lazy: it filters by titleId and sorts by missionId each time it is enumerated, and
        /// because OrderBy is stable, rows with equal mission ids keep their list order.
        /// </summary>
        public IEnumerable<MissionParam> GetMissionList(int titleId) { return param.Where(x => x.titleId == titleId).OrderBy(x => x.missionId); }
        public MissionParam GetMissionData(int titleId, int missionId) { return param.Find(x => x.titleId == titleId && x.missionId == missionId); }

        // Counts are shown as stored; rank missions count ranks reached, the others count times.
        public int ConvertRate(MissionParam.MISSION_TYPE type, int count) { return count; }

        public string GetUnit(MissionParam.MISSION_TYPE type)
        {
            // Only the two MATCHING_RANK types get the first unit string; every other type gets
            // the second.
            return type == MissionParam.MISSION_TYPE.MATCHING_RANK || type == MissionParam.MISSION_TYPE.MATCHING_RANK_A ? "ランク" : "回";
        }
    }
}
