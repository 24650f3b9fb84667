// A runner at a charge point charges one key power each Speed seconds (times its charge time rate), into its own key
// power and its team's master key (its result's charged key power). A cancel (a stun, a down) holds until the runner
// steps in again; a chaser never charges.
public class PlayerKeyPowerChargeUseCase : IPlayerKeyPowerChargeUseCase
{
    public int EntryNumber { get; }
    public IGameMainDataStores GameMainDataStores { get; }
    private float elapsed;

    public PlayerKeyPowerChargeUseCase(int entryNumber, IGameMainDataStores iGMDS)
    {
        EntryNumber = entryNumber;
        GameMainDataStores = iGMDS;
    }

    private PlayerKeyPowerStore keys => GameMainDataStores.PlayerKeyPowerStore as PlayerKeyPowerStore;
    private bool isRunner => GameMainDataStores.BattleTeamStore.Member(EntryNumber).Role == ChaseGame.GameConstants.Role.HITO;

    public void ServerEnter(IChargePoint point)
    {
        elapsed = 0f;
        keys?.ServerSetCharging(EntryNumber, isRunner, false);
    }

    public void ServerStay(IChargePoint point, float deltaTime)
    {
        if (keys == null || !keys.IsCharging(EntryNumber) || GameMainDataStores.RuleJudgements.Phase?.IsOverBattle == true) return;
        if (!isRunner)
        {
            keys.ServerSetCharging(EntryNumber, false, false);
            return;
        }
        elapsed += deltaTime;
        float time = point.Speed * keys.ServerGetChargeTimeRate(EntryNumber);
        int count = (int)(elapsed / time);
        if (count <= 0) return;
        elapsed -= count * time;
        var team = GameMainDataStores.BattleTeamStore.Member(EntryNumber).Team;
        int before = keys.ServerGetKeyPower(EntryNumber), teamBefore = GameMainDataStores.MasterKeyStore.MasterKeyPower(team);
        keys.ServerAddKeyPower(EntryNumber, count);
        (GameMainDataStores.RuleJudgements.ChargePoint as ServerChargePointJudgement)?.Charge(team, keys.ServerGetKeyPower(EntryNumber) - before);
        // What went into the team's key is the runner's charged key power in the battle's result.
        var result = (GameMainDataStores.ResultInfoStore as ResultInfoStore)?.ResultInfo.Players[EntryNumber];
        if (result != null) result.ChargedKeyPower += GameMainDataStores.MasterKeyStore.MasterKeyPower(team) - teamBefore;
    }

    public void ServerLeave(IChargePoint point) => keys?.ServerSetCharging(EntryNumber, false, false);
}
