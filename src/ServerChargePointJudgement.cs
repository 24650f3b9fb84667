public class ServerChargePointJudgement : IChargePointJudgement
{
    private readonly IGameMainDataStores stores;

    public ServerChargePointJudgement(IGameMainDataStores iGMDS) => stores = iGMDS;

    // A runner charging at a charge point adds key power to the team's master key.
    public void Charge(BattleTeamDefs.EntryTeam team, int power) => (stores.MasterKeyStore as MasterKeyStore)?.Charge(team, power);
}
