using System.Collections.Generic;

namespace UJKNET.UjkXrpcModuleTypes
{
    // Battle item lists; a stage picks one list by index.
    public class SystemGameConfigBattleItemData
    {
        public class Data
        {
            public int item_id;
            public int rate;
        }

        public class Stage
        {
            public List<Data> datas = new List<Data>();
        }

        public List<Stage> datas = new List<Stage>();
    }
}
