/*
 * Entry records the down and adds a chain to the killer's team, then queues the target with a
 * countdown. Each server change of the battle timer's time left ticks every queued countdown once.
 * At zero the player's down is reset, invincibility starts and the respawn store is told. Reset
 * respawns everyone queued without waiting.
 */
using System.Collections.Generic;

// A downed player is recorded as down and comes back RespawnSeconds later, briefly invincible.
public class ServerRespawnJudgement : IRespawnJudgement
{
    public const int RespawnSeconds = 3;
    private readonly IGameMainDataStores stores;
    private readonly Dictionary<int, int> waiting = new Dictionary<int, int>();

    public ServerRespawnJudgement(IGameMainDataStores iGMDS)
    {
        stores = iGMDS;
        stores.BattleTimerStore.OnServerChangeTimeLeft += onSecond;
    }

    public void Entry(int killerEntryNumber, int targetEntryNumber)
    {
        (stores.BattleTeamStore as BattleTeamStore)?.ServerDown(killerEntryNumber, targetEntryNumber);
        (stores.ChainScoreStore as ChainScoreStore)?.ServerAddChain(stores.BattleTeamStore.Member(killerEntryNumber).Team);
        // A second down before the respawn restarts the countdown instead of queuing the player
        // twice.
        waiting[targetEntryNumber] = RespawnSeconds;
    }

    private void onSecond(int time)
    {
        // The keys are copied because entries are removed while looping.
        foreach (var entry in new List<int>(waiting.Keys))
        {
            // Pre-decrement: from 3, the third tick reaches 0 and respawns.
            if (--waiting[entry] > 0) continue;
            waiting.Remove(entry);
            respawn(entry);
        }
    }

    private void respawn(int entryNumber)
    {
        stores.BattleTeamStore.Member(entryNumber).ResetDown();
        (stores.InvincibleTimeStore as InvincibleTimeStore)?.ServerStart(entryNumber);
        stores.RespawnStore.ServerOnRespawn?.Invoke(entryNumber);
    }

    // Everyone waiting comes back at once (role change).
    public void Reset()
    {
        foreach (var entry in new List<int>(waiting.Keys)) respawn(entry);
        // The dictionary is cleared after the loop because respawn does not remove entries itself.
        waiting.Clear();
    }
}
