// Speed multiplier per player: dashing runs faster, sakasama rules add buffs, and the debug switch speeds up the client player.
public class SpeedrateMultiplayUpJudgement : ISpeedrateMultiplayUpJudgement
{
    /// <summary>
    /// Dash factor for an entry while the dash gauge reports it activating; otherwise the factor is
    /// 1.
    /// </summary>
    public const float DashRate = 1.5f;
    public const float DebugRate = 2f;
    private const int N = NetworkingModulesDataAccess.MaxEntry;

    private readonly UnitSpeedBuffValues[] values = new UnitSpeedBuffValues[N];
    private bool debugSpeedUp;

    public SpeedrateMultiplayUpJudgement()
    {
        // Every slot is filled here, so the getters never return null for an entry in range.
        for (int i = 0; i < N; i++) values[i] = new UnitSpeedBuffValues();
    }

    public void ChangeDebugSpeedUpMyself(bool enable) => debugSpeedUp = enable;
    public void SakasamaRuleUnitSpeedBuffRate(int entryNumber, float rate) => values[entryNumber].CharaModelValue = rate;
    public UnitSpeedBuffValues GetUnitSpeedBuffValues(int entryNumber) => values[entryNumber];
    public float Value(int entryNumber) => values[entryNumber].Value;

    public void OnFixedUpdate(IDashGauge dashGauge, IBattleTeamStore battleTeamStore)
    {
        // Without a team store, me is -1, which matches no entry, so the debug rate applies to
        // nobody.
        int me = battleTeamStore?.ClientPlayerEntryNumber ?? -1;
        for (int i = 0; i < N; i++)
        {
            // Dash and item values are rewritten every tick; for example, the client entry dashing
            // with debug on gets 1.5 and 2.
            values[i].DashValue = dashGauge != null && dashGauge.IsActivating(i) ? DashRate : 1f;
            values[i].ItemBuffValue = debugSpeedUp && i == me ? DebugRate : 1f;
        }
    }
}
