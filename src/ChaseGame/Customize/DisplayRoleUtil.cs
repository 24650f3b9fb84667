/*
 * Extension methods on DisplayRole: one maps it to GameConstants.Role, and the other flips it to
 * the opposite side. Every alias in DisplayRole equals Hito or Oni, so the default branches only
 * catch integer values outside those two, which map to ONI and Hito respectively.
 */
using ChaseGame.Customize;
using ChaseGame.DisplayFilter;
using GameConstants = ChaseGame.GameConstants;

namespace ChaseGame.Customize
{
    public static class DisplayRoleUtil
    {
        public static GameConstants.Role ConvertGameRole(this CustomizeConstants.DisplayRole role)
        {
            switch (role)
            {
                case CustomizeConstants.DisplayRole.Hito:
                    return GameConstants.Role.HITO;
                case CustomizeConstants.DisplayRole.Oni:
                    return GameConstants.Role.ONI;
                default:
                    return GameConstants.Role.ONI;
            }
        }

        /// <summary>
        /// Example: Pac equals Hito, so it returns Oni.
        /// </summary>
        public static CustomizeConstants.DisplayRole ReverseRole(this CustomizeConstants.DisplayRole role)
        {
            switch (role)
            {
                case CustomizeConstants.DisplayRole.Hito:
                    return CustomizeConstants.DisplayRole.Oni;
                case CustomizeConstants.DisplayRole.Oni:
                    return CustomizeConstants.DisplayRole.Hito;
                default:
                    return CustomizeConstants.DisplayRole.Hito;
            }
        }

    }
}
