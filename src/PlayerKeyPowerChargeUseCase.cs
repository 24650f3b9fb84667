// A runner at a charge point charges one key power each Speed seconds (times its charge time rate), into its own key
// power and its team's master key. A cancel (a stun, a down) holds until the runner steps in again.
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
        int before = keys.ServerGetKeyPower(EntryNumber);
        keys.ServerAddKeyPower(EntryNumber, count);
        (GameMainDataStores.RuleJudgements.ChargePoint as ServerChargePointJudgement)?.Charge(
            GameMainDataStores.BattleTeamStore.Member(EntryNumber).Team, keys.ServerGetKeyPower(EntryNumber) - before);
    }

    public void ServerLeave(IChargePoint point) => keys?.ServerSetCharging(EntryNumber, false, false);
}
