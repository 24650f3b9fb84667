/*
 * The beginner stage and its battle item list id, plus a list of StageData entries that starts
 * empty.
 */
using System.Collections.Generic;

namespace UJKNET.UjkXrpcModuleTypes
{
    public class SystemPlayStageData
    {
        public string beginner_stage_id;
        public int beginner_battleitem_list_id;
        public List<StageData> stage_data = new List<StageData>();
    }
}
