/*
 * Returns the first reward row for a title id, or null if there is none.
 */
namespace ChaseGame
{
    public class MissionRewardModel : MasterModel<MissionRewardParam>
    {
        public MissionRewardParam GetMissionRewardParam(int titleId) { return param.Find(x => x.titleId == titleId); }
    }
}
