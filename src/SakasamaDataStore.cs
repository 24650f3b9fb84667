using System;
using System.Collections.Generic;

// The tower floor's rules: up to seven slots, each a rule id and a rate, with the status the battle reached.
public class SakasamaDataStore : ISakasamaDataStore
{
    public const int SlotCount = 7;

    private readonly int[] ruleIds = new int[SlotCount];
    private readonly float[] ruleRates = new float[SlotCount];
    private readonly ISakasamaDataStore.RULE_STATUS[] statuses = new ISakasamaDataStore.RULE_STATUS[SlotCount];
    private int friendsCpuLv = 1, enemyCpuLv = 1;

    public bool IsSakasamaMode { get; private set; }
    public int JoinPlayer { get; set; } = ChaseGame.GameConstants.MaxPlayerNum;
    public Action<int, float, ISakasamaDataStore.RULE_STATUS> OnChangeRuleStatus { get; set; }


    // A tower match (the match config UJKGameRoot hands on) plays the floor SakasamaMatchSelect saved: each rule slot of
    // its row with the row's value as the rule's rate, and its CPU levels. Other matches have no rules.
    public SakasamaDataStore()
    {
        if (MatchingConfig.GetMatchingMode() != MatchingConfig.MatchingMode.Sakasama) return;
        var floor = MasterDataManager.GetInstance().SakasamaTowerData.GetSakasamaTowerData(ChaseGame.UserData.XrpcDataManager.Instance.UserCustomize.SelectFloorID);
        IsSakasamaMode = true;
        for (int i = 0; i < SlotCount; i++)
        {
            ruleIds[i] = i < floor.ruleType.Length ? floor.ruleType[i] : 0;
            ruleRates[i] = i < floor.ruleValue.Length ? floor.ruleValue[i] : 0f;
            statuses[i] = ruleIds[i] == 0 ? ISakasamaDataStore.RULE_STATUS.INVALID : ISakasamaDataStore.RULE_STATUS.ACTIVATE;
        }
        friendsCpuLv = floor.friendCPULevel;
        enemyCpuLv = floor.enemyCPULevel;
    }

    public int GetRuleID(int index) => ruleIds[index];
    public float GetRuleRate(int index) => ruleRates[index];
    public ISakasamaDataStore.RULE_STATUS GetRuleStatus(int index) => statuses[index];

    public void SetRuleStatus(int index, ISakasamaDataStore.RULE_STATUS status)
    {
        if (index < 0 || index >= SlotCount || statuses[index] == status) return;
        statuses[index] = status;
        OnChangeRuleStatus?.Invoke(ruleIds[index], ruleRates[index], status);
    }

    public int GetFriendsCpuLv() => friendsCpuLv;
    public int GetEnemyCpuLv() => enemyCpuLv;
    // The floor rows name no enemy sets: the CPUs come by the floor's levels.
    public List<int> GetEnemySet(int entryNumber) => null;
    public byte ServerCollectWorldSnapShot(int index) => (byte)statuses[index];
    public void ClientApplyWorldSnapShot(int index, byte status) => SetRuleStatus(index, (ISakasamaDataStore.RULE_STATUS)status);
}
