/*
 * Tracks each team's key power. Every write passes through set, which fires OnChangePower when the
 * value changes and OnTeamIsFull when it first reaches PowerMax. Charge and DirectChargePower
 * clamp to the team's charge range, but the debug and client setters write their value as given.
 */
using System;
using UnityEngine;

// Each team's master key power, 0 to 1000; a full key opens the escape gate for that team.
public class MasterKeyStore : IMasterKeyStore
{
    public const int PowerMax = 1000;

    /// <summary>
    /// Indexed by the EntryTeam value cast to int, with two slots.
    /// </summary>
    private readonly int[] powers = new int[2];
    /// <summary>
    /// Per-team bounds as fractions of PowerMax; the default 0 to 1 allows the full 0 to 1000.
    /// </summary>
    private readonly float[] chargeMin = { 0f, 0f };
    private readonly float[] chargeMax = { 1f, 1f };

    public float ChargeConvertRate { get; private set; } = 1f;
    public Action<IMasterKeyStore> OnChangePower { get; set; }
    public Action<BattleTeamDefs.EntryTeam> OnTeamIsFull { get; set; }

    public int MasterKeyPower(BattleTeamDefs.EntryTeam team) => powers[(int)team];
    public bool IsFull(BattleTeamDefs.EntryTeam team) => powers[(int)team] >= PowerMax;

    // Charged power is scaled by the convert rate; the result stays within the team's sakasama limits.
    public void Charge(BattleTeamDefs.EntryTeam team, int power) => DirectChargePower(team, powers[(int)team] + Mathf.RoundToInt(power * ChargeConvertRate));

    public void DirectChargePower(BattleTeamDefs.EntryTeam team, int power)
    {
        int t = (int)team;
        // Example: power 400 and Charge(team, 100) at rate 1.5 asks for 550; with chargeMax 0.5
        // the limit is 500, so 500 is stored.
        int min = Mathf.RoundToInt(chargeMin[t] * PowerMax), max = Mathf.RoundToInt(chargeMax[t] * PowerMax);
        set(team, Mathf.Clamp(power, min, max));
    }

    public void DirectAdjustChargeMin(BattleTeamDefs.EntryTeam team, float rate) => chargeMin[(int)team] = Mathf.Clamp01(rate);
    public void DirectAdjustChargeMax(BattleTeamDefs.EntryTeam team, float rate) => chargeMax[(int)team] = Mathf.Clamp01(rate);

    public void Reset()
    {
        // Both events are skipped here except one OnChangePower, which fires even if nothing
        // changed. ChargeConvertRate is kept.
        for (int t = 0; t < powers.Length; t++) { chargeMin[t] = 0f; chargeMax[t] = 1f; powers[t] = 0; }
        OnChangePower?.Invoke(this);
    }

    /// <summary>
    /// The rate never drops below 0.
    /// </summary>
    public float ServerDebugChargeConvertRate(float add) => ChargeConvertRate = Mathf.Max(0f, ChargeConvertRate + add);

    public void ServerDebugScore(int teamA, int teamB)
    {
        set(BattleTeamDefs.EntryTeam.TeamA, teamA);
        set(BattleTeamDefs.EntryTeam.TeamB, teamB);
    }

    public int ServerGetMasterKeyPower(BattleTeamDefs.EntryTeam team) => powers[(int)team];
    public void ClientSetMasterKeyPower(BattleTeamDefs.EntryTeam team, int power) => set(team, power);

    private void set(BattleTeamDefs.EntryTeam team, int power)
    {
        int t = (int)team;
        // Writing an unchanged value fires no event.
        if (powers[t] == power) return;
        bool wasFull = IsFull(team);
        powers[t] = power;
        OnChangePower?.Invoke(this);
        // Fires only on the move from below PowerMax to at or above it, so more charges at full do
        // not repeat it.
        if (!wasFull && IsFull(team)) OnTeamIsFull?.Invoke(team);
    }
}
