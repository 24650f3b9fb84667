/*
 * On the server, ServerChat advances a press counter and raises OnBattleChat, and
 * ServerCollectWorldSnapshot copies an entry's counters into a ChatPlayer. On a client,
 * ClientApply compares those counters with its own and raises the event for each one that changed.
 * The id raised is picked from the sender's role at that moment.
 */
using System;

// Battle quick chat: eight chat ids per role per player; each press is counted so the snapshot can replay it.
public class ChatStore : IChatStore
{
    private const int N = NetworkingModulesDataAccess.MaxEntry;
    private readonly int[,] chaserIds = new int[N, ChatPlayer.ChatKinds];
    private readonly int[,] getterIds = new int[N, ChatPlayer.ChatKinds];
    private readonly bool[,] idSet = new bool[N, ChatPlayer.ChatKinds];
    private readonly int[,] counts = new int[N, ChatPlayer.ChatKinds];
    private readonly IBattleTeamStore battleTeamStore;

    public Action<int, int> OnBattleChat { get; set; }

    public ChatStore(IBattleTeamStore teamStore) => battleTeamStore = teamStore;

    public void SetChatId(int entryNumber, int index, int chaserChatId, int getterChatId)
    {
        chaserIds[entryNumber, index] = chaserChatId;
        getterIds[entryNumber, index] = getterChatId;
        idSet[entryNumber, index] = true;
    }

    /// <summary>
    /// True only after all eight indexes of the entry were set, in any order.
    /// </summary>
    public bool IsFinishSettingChatId(int entryNumber)
    {
        for (int i = 0; i < ChatPlayer.ChatKinds; i++) if (!idSet[entryNumber, i]) return false;
        return true;
    }

    private int chatId(int entryNumber, int index)
    {
        // Oni members get the chaser id, every other role the getter id.
        bool chaser = battleTeamStore.Member(entryNumber).Role == ChaseGame.GameConstants.Role.Oni;
        return chaser ? chaserIds[entryNumber, index] : getterIds[entryNumber, index];
    }

    public void ServerChat(int entryNumber, int index)
    {
        // Counts wrap in four bits: 15 plus one gives 0.
        counts[entryNumber, index] = (counts[entryNumber, index] + 1) & 0xf;
        OnBattleChat?.Invoke(entryNumber, chatId(entryNumber, index));
    }

    public void ServerCollectWorldSnapshot(int entryNumber, ChatPlayer chatPlayer)
    {
        for (int i = 0; i < ChatPlayer.ChatKinds; i++) chatPlayer.InputCount[i] = counts[entryNumber, i];
    }

    // A changed count means that chat was pressed since the last snapshot.
    public void ClientApply(int entryNumber, ChatPlayer chatPlayer)
    {
        for (int i = 0; i < ChatPlayer.ChatKinds; i++)
        {
            // One event per changed kind, however far the count moved; e.g. 3 to 5 raises it once.
            if (chatPlayer.InputCount[i] == counts[entryNumber, i]) continue;
            counts[entryNumber, i] = chatPlayer.InputCount[i];
            OnBattleChat?.Invoke(entryNumber, chatId(entryNumber, i));
        }
    }
}
