/// <summary>
/// Stage effect areas: a server fixed update, per-entry invalidation, and snapshot sync as a byte
/// array.
/// </summary>
public interface IStageEffectAreaDataStore
{
    void FixedUpdateOnServer();
    void SetInvalidStageAreaEffectState(int entryNumber, bool invalid);
    void ServerCollectWorldSnapshot(byte[] enteredAreas);
    void ClientApplyWorldSnapShot(byte[] enteredAreas);
}
