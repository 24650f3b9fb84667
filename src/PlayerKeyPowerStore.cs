/*
 * Each array holds one value per entry number. Server methods change power and flags, and
 * ClientSetKeyPower overwrites them from a snapshot. Every change of power goes through
 * setKeyPower, which clamps the total at zero and raises OnChangingKeyPower with the old and new
 * values.
 */
using System;
using UnityEngine;

// The key power each runner carries and its charging state; carried power goes into the team's master key.
public class PlayerKeyPowerStore : IPlayerKeyPowerStore
{
    private const int N = NetworkingModulesDataAccess.MaxEntry;
    private readonly int[] keyPowers = new int[N];
    private readonly bool[] enableCharge = new bool[N];
    private readonly bool[] charging = new bool[N];
    private readonly bool[] autoCharging = new bool[N];
    private readonly bool[] getTrigger = new bool[N];
    /// <summary>
    /// Rates default to 1, which leaves charge times and pickups unscaled.
    /// </summary>
    private readonly float[] chargeTimeRates = { 1f, 1f, 1f, 1f, 1f, 1f };
    private readonly float[] getKeyPowerRates = { 1f, 1f, 1f, 1f, 1f, 1f };
    /// <summary>
    /// A fraction of MasterKeyStore.PowerMax that a runner must carry before charging can turn on.
    /// </summary>
    private readonly float[] minimumRequire = new float[N];
    private readonly bool[] notAllowedCancel = new bool[N];

    public Action<int, int, int> OnChangingKeyPower { get; set; }

    public bool IsCharging(int entryNumber) => charging[entryNumber];
    public bool IsAutoCharging(int entryNumber) => autoCharging[entryNumber];
    public bool EnableCharge(int entryNumber) => enableCharge[entryNumber];
    public bool IsGetTrigger(int entryNumber) => getTrigger[entryNumber];
    public int ServerGetKeyPower(int entryNumber) => keyPowers[entryNumber];
    public float ServerGetChargeTimeRate(int entryNumber) => chargeTimeRates[entryNumber];
    public bool IsNotAllowedCancel(int entryNumber) => notAllowedCancel[entryNumber];

    public void DirectChangeChargeTimeRate(int entryNumber, float rate) => chargeTimeRates[entryNumber] = rate;
    public void SakasamaRuleGetKeypowerRate(int entryNumber, float rate) => getKeyPowerRates[entryNumber] = rate;
    public void SakasamaRuleChargeMinimumRequireKeyPower(int entryNumber, float rate) => minimumRequire[entryNumber] = rate;
    /// <summary>
    /// Any nonzero rate marks cancels as not allowed.
    /// </summary>
    public void SakasamaRuleChargeNotAllowedCancel(int entryNumber, float rate) => notAllowedCancel[entryNumber] = rate != 0f;

    // Picking up key power (scaled by the rule's rate) flags the pickup for this snapshot; a loss is not scaled.
    public void ServerAddKeyPower(int entryNumber, int power)
    {
        // The pickup flag stays set until the next add or a client update clears it.
        getTrigger[entryNumber] = power > 0;
        // Only gains are scaled: 3 at rate 1.2 is 3.6, rounded to 4; a loss of 3 stays 3.
        setKeyPower(entryNumber, keyPowers[entryNumber] + (power > 0 ? Mathf.RoundToInt(power * getKeyPowerRates[entryNumber]) : power));
    }

    public void ServerSetCharging(int entryNumber, bool isCharging, bool isAuto)
    {
        // With a minimum of 0.5, charging stays off until the runner carries at least half of
        // PowerMax.
        charging[entryNumber] = isCharging && keyPowers[entryNumber] >= minimumRequire[entryNumber] * MasterKeyStore.PowerMax;
        // Auto charging holds only while charging is actually on.
        autoCharging[entryNumber] = charging[entryNumber] && isAuto;
        enableCharge[entryNumber] = keyPowers[entryNumber] > 0;
    }

    public void ClientSetKeyPower(int entryNumber, int keyPower, bool isEnableCharge, bool isCharging, bool isGetTrigger)
    {
        enableCharge[entryNumber] = isEnableCharge;
        charging[entryNumber] = isCharging;
        getTrigger[entryNumber] = isGetTrigger;
        setKeyPower(entryNumber, keyPower);
    }

    private void setKeyPower(int entryNumber, int power)
    {
        int old = keyPowers[entryNumber];
        if (old == power) return;
        // Negative totals are stored as 0.
        keyPowers[entryNumber] = Mathf.Max(0, power);
        OnChangingKeyPower?.Invoke(entryNumber, old, keyPowers[entryNumber]);
    }
}
