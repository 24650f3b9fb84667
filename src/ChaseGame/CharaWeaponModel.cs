/*
 * Weapon part model: the shared possession filters key on each row's id and seriesId.
 */
namespace ChaseGame
{
    public class CharaWeaponModel : AccessaryModel<CharaWeaponParam, CharaWeaponEquipParam>
    {
        protected override string Id(CharaWeaponParam row) { return row.id; }
        protected override int SeriesId(CharaWeaponParam row) { return row.seriesId; }
    }
}
