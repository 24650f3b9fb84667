/*
 * Finds an others equip row by series id, or null if none matches.
 */
namespace ChaseGame
{
    public class CharaOthersEquipModel : MasterModel<CharaOthersEquipParam>
    {
        public CharaOthersEquipParam Find(int seriesId) { return param.Find(x => x.seriesId == seriesId); }
    }
}
