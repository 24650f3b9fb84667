/*
 * Returns the first stage row matching the short stage name or the full name, or null.
 */
namespace ChaseGame
{
    public class StageDataModel : MasterModel<StageDataParam>
    {
        public StageDataParam Find(string stageName) { return param.Find(x => x.stageName == stageName); }
        public StageDataParam FindFullName(string fullName) { return param.Find(x => x.fullName == fullName); }
    }
}
