using System;
using System.Collections.Generic;

// The tower floor's rules: up to seven slots, each a rule id and a rate, with the status the battle reached.
public class SakasamaDataStore : ISakasamaDataStore
{
    public const int SlotCount = 7;

    private readonly int[] ruleIds = new int[SlotCount];
    private readonly float[] ruleRates = new float[SlotCount];
    private readonly ISakasamaDataStore.RULE_STATUS[] statuses = new ISakasamaDataStore.RULE_STATUS[SlotCount];
    private readonly Dictionary<int, List<int>> enemySets = new Dictionary<int, List<int>>();
    private int friendsCpuLv = 1, enemyCpuLv = 1;

    public bool IsSakasamaMode { get; private set; }
    public int JoinPlayer { get; set; } = ChaseGame.GameConstants.MaxPlayerNum;
    public Action<int, float, ISakasamaDataStore.RULE_STATUS> OnChangeRuleStatus { get; set; }


    // Sets the floor's rules; slots without a rule keep id 0.
    public void SetFloor(IReadOnlyList<(int id, float rate)> rules, int friendsLevel, int enemyLevel, IReadOnlyDictionary<int, List<int>> enemies)
    {
        IsSakasamaMode = true;
        for (int i = 0; i < SlotCount; i++)
        {
            ruleIds[i] = i < rules.Count ? rules[i].id : 0;
            ruleRates[i] = i < rules.Count ? rules[i].rate : 0f;
            statuses[i] = ruleIds[i] == 0 ? ISakasamaDataStore.RULE_STATUS.INVALID : ISakasamaDataStore.RULE_STATUS.ACTIVATE;
        }
        friendsCpuLv = friendsLevel;
        enemyCpuLv = enemyLevel;
        enemySets.Clear();
        if (enemies != null) foreach (var kv in enemies) enemySets[kv.Key] = kv.Value;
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
    public List<int> GetEnemySet(int entryNumber) => enemySets.TryGetValue(entryNumber, out var set) ? set : null;
    public byte ServerCollectWorldSnapShot(int index) => (byte)statuses[index];
    public void ClientApplyWorldSnapShot(int index, byte status) => SetRuleStatus(index, (ISakasamaDataStore.RULE_STATUS)status);
}
