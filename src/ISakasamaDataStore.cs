/*
 * Sakasama mode rules: whether the mode is on, the joined player count, and per-index rule id,
 * rate and status with a change callback. It also gives friend and enemy CPU levels and an enemy
 * set per entry.
 */
using System;
using System.Collections.Generic;

public interface ISakasamaDataStore
{
    /// <summary>
    /// Byte-backed, matching the byte that ServerCollectWorldSnapShot returns and
    /// ClientApplyWorldSnapShot takes for one rule index.
    /// </summary>
    enum RULE_STATUS : byte
    {
        INVALID,
        ACTIVATE,
        WORKING,
        RESULTED,
        ACHIEVED,
        FAILED,
    }

    bool IsSakasamaMode { get; }
    int JoinPlayer { get; set; }
    Action<int, float, RULE_STATUS> OnChangeRuleStatus { get; set; }
    int GetRuleID(int index);
    float GetRuleRate(int index);
    RULE_STATUS GetRuleStatus(int index);
    void SetRuleStatus(int index, RULE_STATUS status);
    int GetFriendsCpuLv();
    int GetEnemyCpuLv();
    List<int> GetEnemySet(int entryNumber);
    byte ServerCollectWorldSnapShot(int index);
    void ClientApplyWorldSnapShot(int index, byte status);
}
