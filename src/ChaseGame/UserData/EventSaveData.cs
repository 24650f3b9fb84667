/*
 * Base fields shared by event records: a dirty flag, a started flag, a count and a progress value.
 */
namespace ChaseGame.UserData
{
    public class EventSaveData
    {
        public bool dirty;
        public bool isStartEvent;
        public int count;
        public float progress;
    }
}
