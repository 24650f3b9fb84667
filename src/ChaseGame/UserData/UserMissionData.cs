using System.Collections.Generic;
using System.Linq;

namespace ChaseGame.UserData
{
    public class UserMissionData
    {
        public Dictionary<string, int> Counts = new Dictionary<string, int>();
        public List<int> AllClearedTitles = new List<int>();

        static IEnumerable<MissionParam> Missions => MasterDataManager.GetInstance().Mission.param;
        static string Key(int titleId, int missionId) => titleId + "_" + missionId;

        // Every mission of that type counts up, to its target at most; pages already rewarded stay as they are.
        public void AddMissionTypeCount(MissionParam.MISSION_TYPE type, int count = 1)
        {
            foreach (var m in Missions.Where(m => m.type == type && !GetAllCleared(m.titleId)))
            {
                Counts[Key(m.titleId, m.missionId)] = (int)global::System.Math.Min((long)GetMissionCount(m.titleId, m.missionId) + count, (long)m.count);
            }
        }

        public int GetMissionCount(int titleId, int missionId) => Counts.TryGetValue(Key(titleId, missionId), out var n) ? n : 0;

        public bool IsClearMission(int titleId, int missionId)
        {
            var m = Missions.FirstOrDefault(x => x.titleId == titleId && x.missionId == missionId);
            return m != null && GetMissionCount(titleId, missionId) >= m.count;
        }

        public bool IsAllClear(int titleId)
        {
            var page = Missions.Where(m => m.titleId == titleId).ToList();
            return page.Count > 0 && page.All(m => IsClearMission(titleId, m.missionId));
        }

        public bool GetAllCleared(int titleId) => AllClearedTitles.Contains(titleId);

        // At a save, pages whose missions are all clear count as rewarded (the result grants the reward before the save).
        internal void MarkAllCleared()
        {
            AllClearedTitles.AddRange(Missions.Select(m => m.titleId).Distinct().Where(t => !GetAllCleared(t) && IsAllClear(t)).ToList());
        }
    }
}
