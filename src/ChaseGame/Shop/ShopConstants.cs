/*
 * Enumerations shared by the shop scripts: menu tabs, item selectable states and dress part
 * targets. SelectMenu.NONE is 0, and ShopHeader and ShopCircleText rely on it as the unset or
 * not-found value.
 */
namespace ChaseGame.Shop
{
    public class ShopConstants
    {
        public enum CharacterRole
        {
            NONE = 0,
            HITO,
            ONI,
        }

        public enum SelectMenu
        {
            NONE = 0,
            DRESS,
            SUBSKILL,
            ABILITY,
            EMOTE,
            SHOGO,
            CD,
        }

        public enum SelectableState
        {
            ABLE,
            UNABLE,
            SELECT,
        }

        public enum TargetDressParts
        {
            HEAD    = 0,
            BODY    = 1,
            FOOT    = 2,
            WEAPON  = 3,
            OTHERS  = 4,

            /// <summary>
            /// NONE is -1, outside the 0 to 4 range of real parts.
            /// </summary>
            NONE    = -1,
        }
    }
}
