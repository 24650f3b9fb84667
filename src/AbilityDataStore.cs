/*
 * Stores three ability ids and levels per entry in fixed slots (0 unique, 1 and 2 common) and a
 * not-allowed flag per entry. OnServerFixedUpdate turns these into one effective flag per slot.
 * The two snapshot methods copy those flags out to, or in from, a dictionary keyed by entry and
 * slot. The server has to run OnServerFixedUpdate before it collects a snapshot, or the flags will
 * not reflect the latest SetAbility and NotAllowed calls. Clients only overwrite the flags from
 * snapshots.
 */
using System.Collections.Generic;
using ChaseGame;

// Each player's three abilities (unique, common 1, common 2) with their levels, and whether abilities are allowed.
public class AbilityDataStore : IAbilityDataStore
{
    /// <summary>
    /// Every array is sized by this entry count, so an entry number outside 0 to N-1 throws in the
    /// setters and getters.
    /// </summary>
    private const int N = NetworkingModulesDataAccess.MaxEntry;
    private readonly int[,] ids = new int[N, 3];
    private readonly int[,] levels = new int[N, 3];
    private readonly bool[] notAllowed = new bool[N];
    /// <summary>
    /// The server rebuilds this from ids and notAllowed. On clients it is only written from
    /// snapshots.
    /// </summary>
    private readonly bool[,] effective = new bool[N, 3];

    public int GetAbilityId(int entryNumber, int slot) => ids[entryNumber, slot];
    /// <summary>
    /// The position enum's numeric value is used directly as the slot index.
    /// </summary>
    public int GetAbilityLevel(int entryNumber, GameConstants.AbilitySetPosition position) => levels[entryNumber, (int)position];

    public void SetAbility(int entryNumber, int uniqueAbilityId, int commonAbility1Id, int commonAbility2Id, int uniqueAbilityLevel, int commonAbility1Level, int commonAbility2Level)
    {
        ids[entryNumber, 0] = uniqueAbilityId; levels[entryNumber, 0] = uniqueAbilityLevel;
        ids[entryNumber, 1] = commonAbility1Id; levels[entryNumber, 1] = commonAbility1Level;
        ids[entryNumber, 2] = commonAbility2Id; levels[entryNumber, 2] = commonAbility2Level;
    }

    public void NotAllowed(int entryNumber, bool value) => notAllowed[entryNumber] = value;

    // An ability works while it is set and abilities are allowed for the player.
    public void OnServerFixedUpdate()
    {
        for (int e = 0; e < N; e++)
            for (int s = 0; s < 3; s++) effective[e, s] = ids[e, s] != 0 && !notAllowed[e];
    }

    public void ServerCollectWorldSnapshot(Dictionary<(int entryNum, int abilityNum), bool[]> abilityEffectives, float[] uniqueAbilityPointRates, bool[][] relativeAbilityEffectives)
    {
        foreach (var kv in abilityEffectives)
        {
            // Keys at or above the bounds and empty arrays are skipped. Only element 0 of each
            // array is filled, and the rate and relative arrays are left untouched.
            if (kv.Key.entryNum < N && kv.Key.abilityNum < 3 && kv.Value.Length > 0) kv.Value[0] = effective[kv.Key.entryNum, kv.Key.abilityNum];
        }
    }

    public void ClientApplyWorldSnapShot(Dictionary<(int entryNum, int abilityNum), bool[]> abilityEffectives, float[] uniqueAbilityPointRates, bool[][] relativeAbilityEffectives)
    {
        foreach (var kv in abilityEffectives)
        {
            // Mirrors the collect step: only element 0 is read, and out-of-range keys and empty
            // arrays are skipped.
            if (kv.Key.entryNum < N && kv.Key.abilityNum < 3 && kv.Value.Length > 0) effective[kv.Key.entryNum, kv.Key.abilityNum] = kv.Value[0];
        }
    }
}
