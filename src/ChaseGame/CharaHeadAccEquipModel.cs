/*
 * Finds a head accessory equip row by series id, or null if none matches.
 */
namespace ChaseGame
{
    public class CharaHeadAccEquipModel : MasterModel<CharaHeadAccEquipParam>
    {
        public CharaHeadAccEquipParam Find(int seriesId) { return param.Find(x => x.seriesId == seriesId); }
    }
}
