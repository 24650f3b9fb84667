/*
 * Two ways to show a result: simple or detailed.
 */
namespace ChaseGame.UserData
{
    public enum ResultShowMode
    {
        SIMPLE,
        DETAIL,
    }
}
