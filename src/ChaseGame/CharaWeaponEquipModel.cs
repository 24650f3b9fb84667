/*
 * Finds a weapon equip row by series id, or null if none matches.
 */
namespace ChaseGame
{
    public class CharaWeaponEquipModel : MasterModel<CharaWeaponEquipParam>
    {
        public CharaWeaponEquipParam Find(int seriesId) { return param.Find(x => x.seriesId == seriesId); }
    }
}
