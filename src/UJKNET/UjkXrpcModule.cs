/*
 * Exposes XrpcServer.LocationId through a getter that reads it on each call.
 */
namespace UJKNET
{
    public static class UjkXrpcModule
    {
        public static string GetLocationId() => GameServer.XrpcServer.LocationId;
    }
}
