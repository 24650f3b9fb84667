/*
 * Returns every additional-item row whose baseID matches, as a new list that is empty when none
 * match.
 */
using System.Collections.Generic;

namespace ChaseGame
{
    public class AdditionalGachaItemDataModel : MasterModel<AdditionalGachaItemDataParam>
    {
        public List<AdditionalGachaItemDataParam> GetAdditionalGachaItemBaseIds(string baseID) { return param.FindAll(x => x.baseID == baseID); }
    }
}
