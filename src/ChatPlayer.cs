/// <summary>
/// Press counters for the eight chat kinds, carried in world snapshots.
/// </summary>
public class ChatPlayer
{
    public const int ChatKinds = 8;
    public int[] InputCount = new int[ChatKinds];
}
