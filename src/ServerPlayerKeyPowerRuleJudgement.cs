// A downed or stunned runner's charging is cancelled, unless a sakasama rule forbids cancelling.
public class ServerPlayerKeyPowerRuleJudgement : IPlayerKeyPowerRuleJudgement
{
    private readonly IGameMainDataStores stores;

    public ServerPlayerKeyPowerRuleJudgement(IGameMainDataStores iGMDS) => stores = iGMDS;

    public void TryCancel(int entryNumber)
    {
        var key = stores.PlayerKeyPowerStore as PlayerKeyPowerStore;
        if (key == null || key.IsNotAllowedCancel(entryNumber)) return;
        key.ServerSetCharging(entryNumber, false, false);
    }
}
