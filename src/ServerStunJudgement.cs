using UnityEngine;

// A stun stops a player for a time in its character's Stun state, takes key power from a runner (sakasama rules can change how
// much) and cancels its charging.
public class ServerStunJudgement : IStunJudgement
{
    public const int StunKeyReduce = 100;
    private readonly IGameMainDataStores stores;
    private readonly int[] reduceRates = { 100, 100, 100, 100, 100, 100 };
    private readonly float[] stunTime = new float[NetworkingModulesDataAccess.MaxEntry];

    public ServerStunJudgement(IGameMainDataStores iGMDS) => stores = iGMDS;

    public float StunTimeLeft(int entryNumber) => Mathf.Max(0f, stunTime[entryNumber] - Time.time);

    public void Stun(int actEntryNumber, int targetEntryNumber, float time)
    {
        stunTime[targetEntryNumber] = Time.time + time;
        stores.BattlePlayerUnitRoot?.BattlePlayerUnit(targetEntryNumber).Player?.RequestStun();
        var key = stores.PlayerKeyPowerStore as PlayerKeyPowerStore;
        key?.ServerAddKeyPower(targetEntryNumber, -StunKeyReduce * reduceRates[targetEntryNumber] / 100);
        stores.RuleJudgements.PlayerKeyPowerRuleJudgement?.TryCancel(targetEntryNumber);
    }

    public void SakasamaStunKeyReduceRate(int entryNumber, int rate) => reduceRates[entryNumber] = rate;
}
