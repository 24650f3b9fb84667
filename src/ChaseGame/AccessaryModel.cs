/*
 * Generic master model for dress-up parts. It filters rows by the user's possession and by equip
 * rows that share the part's series id. Subclasses supply Id and SeriesId; the base versions
 * return null and 0.
 */
using System.Collections.Generic;
using System.Linq;
using ChaseGame.UserData;
using GameConstants = ChaseGame.GameConstants;

namespace ChaseGame
{
    public class AccessaryModel<T, TEquip> : MasterModel<T> where TEquip : CharaEquipParam
    {
        protected virtual string Id(T row) { return null; }
        protected virtual int SeriesId(T row) { return 0; }

        public T FindById(string id) { return param.FirstOrDefault(x => Id(x) == id); }

        public IEnumerable<T> WherePossession(MasterModel<TEquip> equip, UserPossessionData data, int charaID, GameConstants.Role role)
        {
            // Any role other than Hito is checked as ONI.
            var equipRole = role == GameConstants.Role.Hito ? CharaEquipRole.HITO : CharaEquipRole.ONI;
            // The filter before this guarantees an equip row with the part's series id, so First
            // finds one; the role is read from the first such row.
            return WherePossession(equip, data, charaID).Where(x => equip.param.First(e => e.seriesId == SeriesId(x)).isEquipRole(equipRole));
        }

        public IEnumerable<T> WherePossession(MasterModel<TEquip> equip, UserPossessionData data, int charaID)
        {
            // A part counts only if it is owned and some equip row of its series lists charaID.
            return param.Where(x => data.GetAccessaryPossession(Id(x)) && equip.param.Any(e => e.seriesId == SeriesId(x) && e.isEquipChara(charaID)));
        }

        public IEnumerable<T> WhereNewPossession(MasterModel<TEquip> equip, UserPossessionData data, int charaID)
        {
            return WherePossession(equip, data, charaID).Where(x => data.IsAccessaryNew(Id(x)));
        }
    }
}
