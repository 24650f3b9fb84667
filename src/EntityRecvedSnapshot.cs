/// <summary>
/// Received world snapshot with its snapshot and last-command sequence numbers, both -1 until set,
/// plus latency ticks and received length.
/// </summary>
public class EntityRecvedSnapshot
{
    public class SnapshotPacket
    {
        public int SnapshotSequenceNumber = -1;
        public int LastCommandSequenceNumber = -1;
        public WorldSnapshotData LastData = new WorldSnapshotData();
    }

    public SnapshotPacket Packet = new SnapshotPacket();
    public long LatencyTickTime;
    public int RecvLength;
}
