using System.Collections.Generic;

namespace UJKNET.UjkXrpcModuleTypes
{
    // Characters the operator has opened to everyone, or closed, for now.
    public class SystemEnableCharacter
    {
        public List<int> enable_chara_list = new List<int>();
        public List<int> disable_chara_list = new List<int>();

        public bool IsEnable(int charaId) { return enable_chara_list.Contains(charaId); }
        public bool IsDisable(int charaId) { return disable_chara_list.Contains(charaId); }
    }
}
