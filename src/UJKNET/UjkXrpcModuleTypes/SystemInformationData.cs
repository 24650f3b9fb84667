/*
 * One information notice: an id, a message, a start_date stored as a long, and the isPASELIonly
 * flag.
 */
namespace UJKNET.UjkXrpcModuleTypes
{
    public class SystemInformationData
    {
        public int information_id;
        public string message;
        public long start_date;
        public bool isPASELIonly;
    }
}
