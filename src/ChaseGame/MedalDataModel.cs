/*
 * Holds medal rows in the inherited list and adds no lookups.
 */
namespace ChaseGame
{
    public class MedalDataModel : MasterModel<MedalDataParam>
    {
    }
}
