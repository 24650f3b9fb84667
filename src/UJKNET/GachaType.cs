/*
 * Holds the KAISU enum, with the values SINGLE and NDRAWS.
 */
namespace UJKNET
{
    public class GachaType
    {
        public enum KAISU
        {
            SINGLE,
            NDRAWS,
        }
    }
}
