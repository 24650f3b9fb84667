/*
 * Declares a class with no members and no base type.
 */
namespace ChaseGame
{
    public class CharaBodyEquipIgnoreModel
    {
    }
}
