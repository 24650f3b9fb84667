namespace UJKNET.UjkXrpcModuleTypes
{
    // One running event from the system data; the event_id picks the event's scene.
    public class SystemEventDataBase
    {
        public string event_id;
        public string stoptime;
        public string period_message;
    }
}
