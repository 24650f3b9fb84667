/*
 * Per-entry key power and charging state. Queries report charging, auto charging, whether charging
 * is enabled, a get trigger, the key power and a charge time rate. Setters adjust that rate, three
 * of them for Sakasama rules. ClientSetKeyPower writes the power and the three flags the queries
 * read in one call. OnChangingKeyPower passes three ints.
 */
using System;

public interface IPlayerKeyPowerStore
{
    Action<int, int, int> OnChangingKeyPower { get; set; }
    bool IsCharging(int entryNumber);
    bool IsAutoCharging(int entryNumber);
    bool EnableCharge(int entryNumber);
    bool IsGetTrigger(int entryNumber);
    int ServerGetKeyPower(int entryNumber);
    float ServerGetChargeTimeRate(int entryNumber);
    void DirectChangeChargeTimeRate(int entryNumber, float rate);
    void SakasamaRuleGetKeypowerRate(int entryNumber, float rate);
    void SakasamaRuleChargeMinimumRequireKeyPower(int entryNumber, float rate);
    void SakasamaRuleChargeNotAllowedCancel(int entryNumber, float rate);
    void ClientSetKeyPower(int entryNumber, int keyPower, bool enableCharge, bool isCharging, bool getTrigger);
}
