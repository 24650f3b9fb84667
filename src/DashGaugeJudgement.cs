/*
 * Each server fixed step scales the drain and refill by the player's consume and recovery rates,
 * which the sakasama rule setters change, and adds a stun-end bonus. ServerRecoverDashGauge,
 * ServerConsumeDashGauge and area effects change the gauge directly. Every change goes out through
 * OnChangeGaugeEnergy, and clients mirror the server through ClientApply with a whole-number
 * gauge.
 */
using System;
using UnityEngine;

// Dash gauge per player, 0 to 100: drains while dashing, refills otherwise; an empty gauge stops the dash.
public class DashGaugeJudgement : IDashGauge
{
    public const float GaugeMax = 100f;
    public const float ConsumePerSecond = 33.3f;
    public const float RecoveryPerSecond = 26f;
    private const int N = NetworkingModulesDataAccess.MaxEntry;

    private readonly float[] gauges = { GaugeMax, GaugeMax, GaugeMax, GaugeMax, GaugeMax, GaugeMax };
    private readonly bool[] activating = new bool[N];
    private readonly int[] dashCounts = new int[N];
    private readonly float[] consumeRates = { 1f, 1f, 1f, 1f, 1f, 1f };
    /// <summary>
    /// Rate arrays start at 1, leaving the per-second amounts unscaled.
    /// </summary>
    private readonly float[] recoveryRates = { 1f, 1f, 1f, 1f, 1f, 1f };
    private readonly float[] stunRecovery = new float[N];
    private readonly bool[] stunned = new bool[N];
    private readonly IGameMainDataStores stores;

    public DashGaugeJudgement(IGameMainDataStores iGMDS) => stores = iGMDS;

    public Action<int, float> OnChangeGaugeEnergy { get; set; }

    public void OnServerFixedUpdate()
    {
        float dt = Time.fixedDeltaTime;
        for (int i = 0; i < N; i++)
        {
            float before = gauges[i];
            if (activating[i])
            {
                // With a 0.02 s step at rate 1, a full gauge loses 0.666 per step and takes about
                // 3 s to empty.
                gauges[i] = Mathf.Max(0f, gauges[i] - ConsumePerSecond * consumeRates[i] * dt);
                if (gauges[i] <= 0f) activating[i] = false;
            }
            else
            {
                // Refilling from empty at rate 1 takes 100 / 26, about 3.8 s.
                gauges[i] = Mathf.Min(GaugeMax, gauges[i] + RecoveryPerSecond * recoveryRates[i] * dt);
            }
            // Getting up from a stun refills the gauge by the sakasama rule's share of a full gauge.
            bool stun = (stores?.RuleJudgements?.Stun as ServerStunJudgement)?.StunTimeLeft(i) > 0f;
            // The bonus comes on the step where stun time falls to zero: a share of 0.25 adds 25,
            // capped at 100. If the stun rule is not a ServerStunJudgement, nobody counts as
            // stunned.
            if (stunned[i] && !stun) gauges[i] = Mathf.Min(GaugeMax, gauges[i] + stunRecovery[i] * GaugeMax);
            stunned[i] = stun;
            // Only a real change is reported, so a full idle gauge sends nothing.
            if (before != gauges[i]) OnChangeGaugeEnergy?.Invoke(i, gauges[i]);
        }
    }

    public void ClientApply(int entryNumber, bool isDashActivate, int gaugeRate)
    {
        activating[entryNumber] = isDashActivate;
        // The whole-number gauge is compared with the stored float, so 99.6 against 100 counts as
        // a change.
        if (gauges[entryNumber] == gaugeRate) return;
        gauges[entryNumber] = gaugeRate;
        OnChangeGaugeEnergy?.Invoke(entryNumber, gaugeRate);
    }

    public bool ServerIsDashable(int entryNumber) => gauges[entryNumber] > 0f;

    public void ServerActivate(int entryNumber)
    {
        // DashCount counts starts: an already active dash or an empty gauge adds nothing.
        if (!ServerIsDashable(entryNumber) || activating[entryNumber]) return;
        activating[entryNumber] = true;
        dashCounts[entryNumber]++;
    }

    public void ServerDeactivate(int entryNumber) => activating[entryNumber] = false;
    /// <summary>
    /// Mathf.RoundToInt rounds halves to even, so 2.5 gives 2.
    /// </summary>
    public int GaugeRate(int entryNumber) => Mathf.RoundToInt(gauges[entryNumber]);
    public int DashCount(int entryNumber) => dashCounts[entryNumber];
    public bool IsActivating(int entryNumber) => activating[entryNumber];

    public bool ServerRecoverDashGauge(int entryNumber, float recoveryVal)
    {
        if (gauges[entryNumber] >= GaugeMax) return false;
        gauges[entryNumber] = Mathf.Min(GaugeMax, gauges[entryNumber] + recoveryVal);
        OnChangeGaugeEnergy?.Invoke(entryNumber, gauges[entryNumber]);
        return true;
    }

    public bool ServerConsumeDashGauge(int entryNumber, float consumeVal)
    {
        // All or nothing: a cost above the current gauge takes nothing and returns false.
        if (gauges[entryNumber] < consumeVal) return false;
        gauges[entryNumber] -= consumeVal;
        OnChangeGaugeEnergy?.Invoke(entryNumber, gauges[entryNumber]);
        return true;
    }

    public float GetRecoveryRate(int entryNumber) => recoveryRates[entryNumber];
    public float GetConsumeRate(int entryNumber) => consumeRates[entryNumber];
    public void SakasamaRuleChangeRecoveryRate(int entryNumber, float rate) => recoveryRates[entryNumber] = rate;
    public void SakasamaRuleChangeConsumeRate(int entryNumber, float rate) => consumeRates[entryNumber] = rate;
    public void SakasamaRuleWhenUserUpStun(int entryNumber, float rate) => stunRecovery[entryNumber] = rate;

    // A stage or skill area that drains the gauge: its first effect value is the amount taken on entering.
    public void ActivateAreaEffect(int entryNumber, ISkillEffectArea area) => ServerConsumeDashGauge(entryNumber, Mathf.Min(gauges[entryNumber], area.EffectValues.x));
    /// <summary>
    /// Entering takes at most the current gauge, so the consume check never refuses it; leaving
    /// gives nothing back.
    /// </summary>
    public void DeactivateAreaEffect(int entryNumber, ISkillEffectArea area) { }
}
