/*
 * Defines the two roles, Hito and Oni, that the customize displays choose between.
 */
namespace ChaseGame.Customize
{
    public static class CustomizeConstants
    {
        public enum DisplayRole
        {
            Hito,
            Oni,
        }
    }
}
