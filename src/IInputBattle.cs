/*
 * Declares battle input: awaited UI loading and battle start, plus client-disconnect and
 * single-mode notifications.
 */
using System;
using System.Threading.Tasks;

public interface IInputBattle : IDisposable
{
    Task LoadedUI(ChaseGame.GameUIEventReceiver guiER, BattleConditionVoiceEventReceiver bcvER);
    Task BattleStart();
    void OnClientDisconnected(ulong id, int entryNumber);
    void OnSingleChanged();
}
