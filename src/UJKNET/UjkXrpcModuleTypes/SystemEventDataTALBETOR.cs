/*
 * Event data adding a single KACID string to the base fields.
 */
namespace UJKNET.UjkXrpcModuleTypes
{
    public class SystemEventDataTALBETOR : SystemEventDataBase
    {
        public string KACID;
    }
}
