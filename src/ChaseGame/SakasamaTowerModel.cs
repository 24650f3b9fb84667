/*
 * Finds a floor row by its id, or by tower id plus floor number, and returns the first match or
 * null.
 */
namespace ChaseGame
{
    public class SakasamaTowerModel : MasterModel<SakasamaTowerParam>
    {
        public SakasamaTowerParam GetSakasamaTowerData(int floorID) { return param.Find(x => x.id == floorID); }
        public SakasamaTowerParam GetSakasamaTowerData(int towerID, int floorNumber) { return param.Find(x => x.towerID == towerID && x.floorNumber == floorNumber); }
    }
}
