/*
 * Lazily created singleton that reads typed entries from SystemDataManager by key on every
 * property access. When Get returns null it falls back to a fresh default.
 */
using System.Collections.Generic;

namespace UJKNET
{
    public class XrpcSystemDataManager
    {
        public class SystemCommonData { public float allowableTimeDifferenceSeconds = 15f; }

        static XrpcSystemDataManager s_instance;
        public static XrpcSystemDataManager Instance => s_instance ?? (s_instance = new XrpcSystemDataManager());

        public SystemCommonData SystemCommon => SystemDataManager.Instance.Get<SystemCommonData>("systemCommon") ?? new SystemCommonData();
        public List<GachaScheduleData> GachaScheduleList => SystemDataManager.Instance.Get<List<GachaScheduleData>>("gachaSchedules") ?? new List<GachaScheduleData>();
        /// <summary>
        /// With no gachaSchedules entry the fallback list is empty, so this is false.
        /// </summary>
        public bool IsExistGachaScheduleData => GachaScheduleList.Count > 0;
    }
}
