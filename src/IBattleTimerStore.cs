/*
 * Remaining time as an int, advanced by a server tick, exported as one int and applied on clients.
 * Separate callbacks cover server and client changes. Setters switch to overtime, sudden death or
 * a given sakasama time.
 */
using System;

public interface IBattleTimerStore
{
    int TimeLeft { get; }
    Action<int> OnServerChangeTimeLeft { get; set; }
    Action<int> OnClientChangeTimeLeft { get; set; }
    void BattleStart();
    void SetOverTimeTimer();
    void SetSuddenDeathTimer();
    void SetSakasamaTimer(int time);
    void ServerDebugInfinit(bool enabled);
    void ServerDebugSetTimeLeft(int time);
    void OnServerFixedUpdate();
    int ServerCollectWorldSnapshot();
    void ClientApply(int timeRemain);
}
