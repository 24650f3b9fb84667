using System.Collections.Generic;

namespace UJKNET.UjkXrpcModuleTypes
{
    // A stage in the play rotation and its battle item list ids (normal, rare, legend).
    public class StageData
    {
        public string stage_id;
        public List<int> stage_battleitem_list_id = new List<int>();
    }
}
