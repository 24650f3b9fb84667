/*
 * Enumerates seven connection kinds, from fetching system data to load, save and gacha.
 */
namespace ChaseGame.UserData
{
    public enum ConnectionType
    {
        GET_SYSTEM_DATA,
        ENABLE_GET_SYSTEM_DATA,
        CHECK_IN,
        CHECK_OUT,
        LOAD,
        SAVE,
        GACHA,
    }
}
