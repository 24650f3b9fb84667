/*
 * Master model of computer player rows, with no lookups of its own.
 */
namespace ChaseGame
{
    public class ComParameterModel : MasterModel<ComParameterParam>
    {
    }
}
