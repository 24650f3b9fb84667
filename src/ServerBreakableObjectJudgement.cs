public class ServerBreakableObjectJudgement : IBreakableObjectJudgement
{
    private readonly IGameMainDataStores stores;

    public ServerBreakableObjectJudgement(IGameMainDataStores iGMDS) => stores = iGMDS;

    // Only the server deals damage to breakable objects, so every peer sees the same break.
    public void Damage(IBreakableObject target, int damagePoint)
    {
        if (stores.IsServer) target.Damage(damagePoint);
    }
}
