/*
 * Per-entry arrays hold each player's skill ids, levels, two gauges and the selected skill. On the
 * server, OnServerFixedUpdate fills both gauges, OnServerInputUpdate selects and fires a skill,
 * and ServerActiveSkills packs the fire flag and the selection into the snapshot and clears the
 * flag. Clients apply the snapshot with ClientApplyActiveSkills, which raises OnPlaySkill once per
 * use. Enki's rate travels through the sync parameters.
 */
using System;
using UnityEngine;
using ChaseGame;

// Each player's two skills (unique and common): the selected one, the gauges that charge over time and the use.
public class SkillDataStore : ISkillDataStore
{
    private const int N = NetworkingModulesDataAccess.MaxEntry;
    public const float GaugeMax = 100f;
    public const float ChargePerSecond = 5f;

    /// <summary>
    /// Every array is indexed by entry number from 0 to MaxEntry minus one; a skill id of 0 means
    /// no skill.
    /// </summary>
    private readonly int[] uniqueIds = new int[N], uniqueLevels = new int[N], commonIds = new int[N], commonLevels = new int[N];
    private readonly float[] uniqueGauge = new float[N], commonGauge = new float[N];
    /// <summary>
    /// Gauge charge multiplier per entry, set by sakasama rules; 1 is normal speed.
    /// </summary>
    private readonly float[] recoveryRates = { 1f, 1f, 1f, 1f, 1f, 1f };
    private readonly bool[] notAllowed = new bool[N];
    private readonly GameConstants.Skill[] current = new GameConstants.Skill[N];
    /// <summary>
    /// On the server this is set when a skill fires and cleared by the next snapshot; on a client
    /// it holds the last synced flag, so each use replays only once.
    /// </summary>
    private readonly bool[] playing = new bool[N];
    private float debugSpeed = 1f;


    public SkillDataStoreEnki SkillEnki { get; } = new SkillDataStoreEnki();
    public SkillDataStoreTsubakiInvide SkillTsubakiInvide { get; } = new SkillDataStoreTsubakiInvide();
    public SkillDataStorePineBomb SkillPineBomb { get; } = new SkillDataStorePineBomb();
    public SkillDataStoreMiyomiChokurei SkillMiyomiChokurei { get; } = new SkillDataStoreMiyomiChokurei();
    public Action<int, GameConstants.Skill> OnChangeSkill { get; set; }
    public Action<int, bool, bool> OnChangeEnableRole { get; set; }
    public Action<int, bool, bool> OnChangeEnough { get; set; }
    public Action<int, float, float, bool> OnChangeGauge { get; set; }
    public Action<int, int> OnPlaySkill { get; set; }
    public Action<int, int, SkillDataParam, int, bool> OnChange { get; set; }

    /// <summary>
    /// An id of 0 yields null without a master data lookup.
    /// </summary>
    private static SkillDataParam param(int id) => id == 0 ? null : MasterDataManager.GetInstance().SkillData?.GetSkillData(id);
    public SkillDataParam UniqueSkillParam(int entryNumber) => param(uniqueIds[entryNumber]);
    public SkillDataParam CommonSkillParam(int entryNumber) => param(commonIds[entryNumber]);
    public float GetRecoveryRate(int entryNumber) => recoveryRates[entryNumber];
    public int UniqueSkillLevel(int entryNumber) => uniqueLevels[entryNumber];
    public int CommonSkillLevel(int entryNumber) => commonLevels[entryNumber];

    public void SetSkill(int entryNumber, int uniqueSkillId, int uniqueSkillLevel, int commonSkillId, int commonSkillLevel)
    {
        uniqueIds[entryNumber] = uniqueSkillId;
        uniqueLevels[entryNumber] = uniqueSkillLevel;
        commonIds[entryNumber] = commonSkillId;
        commonLevels[entryNumber] = commonSkillLevel;
        // Setting skills empties both gauges.
        uniqueGauge[entryNumber] = commonGauge[entryNumber] = 0f;
        OnChange?.Invoke(uniqueSkillId, entryNumber, param(uniqueSkillId), uniqueSkillLevel, true);
        OnChange?.Invoke(commonSkillId, entryNumber, param(commonSkillId), commonSkillLevel, true);
    }

    public void ResetCurrentSkill(int entryNumber) => select(entryNumber, GameConstants.Skill.Normal);

    public void NotAllowed(int entryNumber, bool value)
    {
        notAllowed[entryNumber] = value;
        OnChangeEnableRole?.Invoke(entryNumber, !value, !value);
    }

    public void SakasamaRuleChangeRecoveryRate(int entryNumber, float rate) => recoveryRates[entryNumber] = rate;
    /// <summary>
    /// Toggles the speed: 1 becomes 10 and 10 becomes 1.
    /// </summary>
    public void ServerDebugSkillGaugeSpeedUp() => debugSpeed = debugSpeed > 1f ? 1f : 10f;

    public void ServerDebugSkillGaugeFullCharge()
    {
        for (int i = 0; i < N; i++) { uniqueGauge[i] = commonGauge[i] = GaugeMax; notify(i, true); }
    }

    private void select(int entryNumber, GameConstants.Skill skill)
    {
        // The event fires only on a real change, so repeated input with the same choice raises
        // nothing.
        if (current[entryNumber] == skill) return;
        current[entryNumber] = skill;
        OnChangeSkill?.Invoke(entryNumber, skill);
    }

    // The switch button picks the skill; the special button, pressed or held, fires it when its gauge is full and skills are
    // allowed (the tutorial's skill-only input passes the held button alone).
    public void OnServerInputUpdate(int entryNumber, IChaseBattleInput input)
    {
        if (input == null) return;
        select(entryNumber, input.CurrentSkill());
        // Holding the button counts too, so a held button fires again each time the gauge refills.
        if (!(input.IsSpecialButtonPress() || input.IsSpecialButtonOn()) || notAllowed[entryNumber]) return;
        // A Normal selection uses the unique skill; any other selection uses the common one.
        bool unique = current[entryNumber] == GameConstants.Skill.Normal;
        float[] gauge = unique ? uniqueGauge : commonGauge;
        int id = unique ? uniqueIds[entryNumber] : commonIds[entryNumber];
        // Only the gauge of the skill used is emptied.
        if (id == 0 || gauge[entryNumber] < GaugeMax) return;
        gauge[entryNumber] = 0f;
        playing[entryNumber] = true;
        OnPlaySkill?.Invoke(entryNumber, id);
        notify(entryNumber, false);
    }

    public void OnServerFixedUpdate()
    {
        for (int i = 0; i < N; i++)
        {
            if (notAllowed[i]) continue;
            // Once both gauges are full no further notifications are sent; while only one is full,
            // every tick notifies with maxTrigger true.
            bool wasFull = uniqueGauge[i] >= GaugeMax && commonGauge[i] >= GaugeMax;
            // At 5 per second with a rate of 1 and fixedDeltaTime 0.02, add is 0.1, so an empty
            // gauge fills in 20 seconds.
            float add = ChargePerSecond * recoveryRates[i] * debugSpeed * Time.fixedDeltaTime;
            uniqueGauge[i] = Mathf.Min(GaugeMax, uniqueGauge[i] + add);
            commonGauge[i] = Mathf.Min(GaugeMax, commonGauge[i] + add);
            if (!wasFull) notify(i, uniqueGauge[i] >= GaugeMax || commonGauge[i] >= GaugeMax);
        }
    }

    private void notify(int entryNumber, bool maxTrigger)
    {
        OnChangeGauge?.Invoke(entryNumber, uniqueGauge[entryNumber], commonGauge[entryNumber], maxTrigger);
        OnChangeEnough?.Invoke(entryNumber, uniqueGauge[entryNumber] >= GaugeMax, commonGauge[entryNumber] >= GaugeMax);
    }

    public void ServerActiveSkills(int entryNumber, SkillSyncActives actives)
    {
        // A use stays marked until the next snapshot carries it to the clients.
        actives.Actives[0] = playing[entryNumber];
        playing[entryNumber] = false;
        // Any selection other than Normal is sent as true.
        actives.Actives[1] = current[entryNumber] != GameConstants.Skill.Normal;
    }

    public void ServerCollectSkillSyncParameters(int entryNumber, SkillSyncParameters parameters) => parameters.EnkiCursedRate = SkillEnki.GetRate(entryNumber);

    public void ClientApplyActiveSkills(int entryNumber, SkillSyncActives actives)
    {
        // The flag maps back only to SKILL2 or Normal.
        select(entryNumber, actives.Actives[1] ? GameConstants.Skill.SKILL2 : GameConstants.Skill.Normal);
        // Only a rising flag replays the skill, using the id of the selection applied just above;
        // a flag still set from the previous snapshot does not replay it.
        if (actives.Actives[0] && !playing[entryNumber])
        {
            int id = current[entryNumber] == GameConstants.Skill.Normal ? uniqueIds[entryNumber] : commonIds[entryNumber];
            OnPlaySkill?.Invoke(entryNumber, id);
        }
        playing[entryNumber] = actives.Actives[0];
    }

    public void ClinetApplySkillSyncParameters(int entryNumber, SkillSyncParameters parameters) => SkillEnki.SetRate(entryNumber, parameters.EnkiCursedRate);
}
