/*
 * Declares the master model for TrophyParam rows; its behaviour is inherited from MasterModel.
 */
namespace ChaseGame
{
    public class TrophyModel : MasterModel<TrophyParam>
    {
    }
}
