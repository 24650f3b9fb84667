/// <summary>
/// Forwards a shutter hit by index to the ShutterStore, which counts it toward breaking.
/// </summary>
public class ServerShutterJudgement : IShutterJudgement
{
    private readonly IGameMainDataStores stores;

    public ServerShutterJudgement(IGameMainDataStores iGMDS) => stores = iGMDS;

    public void Hit(int index) => (stores.ShutterStore as ShutterStore)?.ServerHit(index);
}
