/*
 * Finds a body equip row by series id, or null if none matches.
 */
namespace ChaseGame
{
    public class CharaBodyEquipModel : MasterModel<CharaBodyEquipParam>
    {
        public CharaBodyEquipParam Find(int seriesId) { return param.Find(x => x.seriesId == seriesId); }
    }
}
