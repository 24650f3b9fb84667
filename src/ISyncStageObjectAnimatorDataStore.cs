/// <summary>
/// Synced stage animators: a server fixed update and one animation state per snapshot, made of two
/// byte indices, start time, time and animation hash. Collect uses ref parameters and apply uses
/// by-value ones.
/// </summary>
public interface ISyncStageObjectAnimatorDataStore
{
    void OnServerFixedUpdate();
    void ServerCollectWorldSnapShot(ref byte switchUpdateTargetIndex, ref byte targetAnimatorIndex, ref float startTime, ref float time, ref int animationHash);
    void ClientApplyWorldSnapShot(byte switchUpdateTargetIndex, byte targetAnimatorIndex, float startTime, float time, int animationHash);
}
