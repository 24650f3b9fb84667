/*
 * ShogoParam.GetColorString leaves the name uncolored only for DEFAULT.
 */
namespace ChaseGame
{
    public enum ShogoVisualType
    {
        DEFAULT,
        MenuTitle,
        Full,
    }
}
