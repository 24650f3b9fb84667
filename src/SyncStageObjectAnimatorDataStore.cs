// The stage switch animations everyone sees: which switch changed last, which animator and its state and times.
public class SyncStageObjectAnimatorDataStore : ISyncStageObjectAnimatorDataStore
{
    private byte switchIndex, animatorIndex;
    private float startTime, time;
    private int animationHash;

    /// <summary>
    /// Records only the latest play, one switch and one animator at a time, and restarts the
    /// elapsed time at 0.
    /// </summary>
    public void ServerPlay(byte switchUpdateTargetIndex, byte targetAnimatorIndex, int hash)
    {
        switchIndex = switchUpdateTargetIndex;
        animatorIndex = targetAnimatorIndex;
        animationHash = hash;
        startTime = UnityEngine.Time.time;
        time = 0f;
    }

    /// <summary>
    /// Elapsed time since ServerPlay; before any play, startTime is 0, so this equals Time.time.
    /// </summary>
    public void OnServerFixedUpdate() => time = UnityEngine.Time.time - startTime;

    /// <summary>
    /// Writes the five values out through ref so that the server can place them into the world
    /// snapshot.
    /// </summary>
    public void ServerCollectWorldSnapShot(ref byte switchUpdateTargetIndex, ref byte targetAnimatorIndex, ref float start, ref float now, ref int hash)
    {
        switchUpdateTargetIndex = switchIndex;
        targetAnimatorIndex = animatorIndex;
        start = startTime;
        now = time;
        hash = animationHash;
    }

    /// <summary>
    /// The client takes the server's start and elapsed times as given instead of recomputing them.
    /// </summary>
    public void ClientApplyWorldSnapShot(byte switchUpdateTargetIndex, byte targetAnimatorIndex, float start, float now, int hash)
    {
        switchIndex = switchUpdateTargetIndex;
        animatorIndex = targetAnimatorIndex;
        startTime = start;
        time = now;
        animationHash = hash;
    }
}
