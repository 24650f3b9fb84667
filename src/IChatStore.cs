/*
 * Each entry sets chaser and getter chat ids per index. The snapshot pair copies one entry's state
 * to and from a ChatPlayer, and OnBattleChat reports two ints.
 */
using System;

public interface IChatStore
{
    Action<int, int> OnBattleChat { get; set; }
    void SetChatId(int entryNumber, int index, int chaserChatId, int getterChatId);
    bool IsFinishSettingChatId(int entryNumber);
    void ServerCollectWorldSnapshot(int entryNumber, ChatPlayer chatPlayer);
    void ClientApply(int entryNumber, ChatPlayer chatPlayer);
}
