/*
 * Looks up Shogo rows by id and filters them by a UserPossessionData. Both filters are lazy, so
 * the possession and new flags are read when the result is enumerated, not when the method is
 * called.
 */
using System.Collections.Generic;
using System.Linq;
using ChaseGame.UserData;

namespace ChaseGame
{
    public class ShogoModel : MasterModel<ShogoParam>
    {
        public ShogoParam GetShogoData(int id) { return param.Find(x => x.id == id); }
        public IEnumerable<ShogoParam> WherePossession(UserPossessionData data) { return param.Where(x => data.GetShogoPossession(x.id)); }
        public IEnumerable<ShogoParam> WhereNewPossession(UserPossessionData data) { return WherePossession(data).Where(x => data.IsShogoNew(x.id)); }
    }
}
