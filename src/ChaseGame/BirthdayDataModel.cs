/*
 * Finds a birthday master row by id, or null if none matches.
 */
namespace ChaseGame
{
    public class BirthdayDataModel : MasterModel<BirthdayDataParam>
    {
        public BirthdayDataParam Find(int id) { return param.Find(x => x.id == id); }
    }
}
