/*
 * Adds nothing to SystemTradeEventData; only the type name differs.
 */
namespace UJKNET.UjkXrpcModuleTypes
{
    public class SystemEventData2308Matsuri : SystemTradeEventData
    {
    }
}
