/*
 * Per-entry dash gauge driven by a server tick. The server checks whether an entry can dash,
 * starts and stops dashing, and adds or spends gauge with bool results. Clients apply an
 * activation flag and an int rate. The sakasama rule can read and change the recovery and consume
 * rates, and skill effect areas attach and detach per entry.
 */
using System;

public interface IDashGauge
{
    Action<int, float> OnChangeGaugeEnergy { get; set; }
    void OnServerFixedUpdate();
    void ClientApply(int entryNumber, bool isDashActivate, int gaugeRate);
    bool ServerIsDashable(int entryNumber);
    void ServerActivate(int entryNumber);
    void ServerDeactivate(int entryNumber);
    int GaugeRate(int entryNumber);
    int DashCount(int entryNumber);
    bool IsActivating(int entryNumber);
    bool ServerRecoverDashGauge(int entryNumber, float recoveryVal);
    bool ServerConsumeDashGauge(int entryNumber, float consumeVal);
    float GetRecoveryRate(int entryNumber);
    float GetConsumeRate(int entryNumber);
    void SakasamaRuleChangeRecoveryRate(int entryNumber, float rate);
    void SakasamaRuleChangeConsumeRate(int entryNumber, float rate);
    void SakasamaRuleWhenUserUpStun(int entryNumber, float rate);
    void ActivateAreaEffect(int entryNumber, ISkillEffectArea area);
    void DeactivateAreaEffect(int entryNumber, ISkillEffectArea area);
}
