/*
 * Model kinds for a player unit. RUNNER, CHASER and Male are aliases of the two drawn kinds, and
 * None means no model.
 */
namespace BattlePlayerUnitDefines
{
    public enum ModelType
    {
        Hito = 0,
        Oni = 1,
        None = 2,
        RUNNER = Hito,
        CHASER = Oni,
        Male = Hito,
    }
}
