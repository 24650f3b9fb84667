/*
 * Only two values exist: UTAU and all its aliases are 0, and SYOKO and all its aliases are 1.
 */
namespace ChaseGame.System
{
    public enum CharaDispState
    {
        UTAU,
        hito = UTAU,
        Hito = UTAU,
        Normal = UTAU,
        normal = UTAU,
        CharaIcon = UTAU,
        FRONT = UTAU,
        SYOKO,
        Killer = SYOKO,
        sasotte = SYOKO,
        BACK = SYOKO,
    }
}
