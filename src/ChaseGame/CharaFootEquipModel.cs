/*
 * Finds a foot equip row by series id, or null if none matches.
 */
namespace ChaseGame
{
    public class CharaFootEquipModel : MasterModel<CharaFootEquipParam>
    {
        public CharaFootEquipParam Find(int seriesId) { return param.Find(x => x.seriesId == seriesId); }
    }
}
