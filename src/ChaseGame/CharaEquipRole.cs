/*
 * Flags naming equip roles, with many alias names that share the same bits, plus a conversion to
 * the game's role.
 */
using System;

namespace ChaseGame
{
    [Flags]
    public enum CharaEquipRole
    {
        NONE = 0,
        NON = NONE,
        UNDIFINED = NONE,
        Error = NONE,
        Hito = 1 << 0,
        HITO = Hito,
        hito = Hito,
        HOSYU = Hito,
        PLAYER = Hito,
        HitoBody = Hito,
        Oni = 1 << 1,
        ONI = Oni,
        oni = Oni,
        TSUIKYU = Oni,
        KJ = Oni,
        OGR = Oni,
        /// <summary>
        /// Both is 3, the Hito and Oni bits together.
        /// </summary>
        Both = Hito | Oni,
        ALL = Both,
        all = Both,
        COMMON = Both,
        UNIV = Both,
        BGM = 1 << 2,
        ETC = 1 << 3,
        Idol = 1 << 4,
        TOW = Hito,
        UNJYO = 1 << 6,
    }

    public static class CharaEquipRoleUtil
    {
        /// <summary>
        /// Only exactly Oni maps to Oni; Both, NONE and every other value map to Hito.
        /// </summary>
        public static GameConstants.Role ConvertGameRole(this CharaEquipRole role) => role == CharaEquipRole.Oni ? GameConstants.Role.Oni : GameConstants.Role.Hito;
    }
}
