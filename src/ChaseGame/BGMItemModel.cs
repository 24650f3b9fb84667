/*
 * Finds BGM master rows by id, giving null when none match, and lists the ones the user owns.
 */
using System.Collections.Generic;
using System.Linq;
using ChaseGame.UserData;

namespace ChaseGame
{
    public class BGMItemModel : MasterModel<BGMItemParam>
    {
        public BGMItemParam GetBGMItemData(int id) { return param.Find(x => x.id == id); }
        public IEnumerable<BGMItemParam> WherePossession(UserPossessionData data) { return param.Where(x => data.GetBGMPossession(x.id)); }
    }
}
