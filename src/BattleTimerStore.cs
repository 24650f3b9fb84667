/*
 * Keeps a float countdown and publishes its whole-second ceiling as TimeLeft. Every start path
 * resets the countdown and sets it running. OnServerFixedUpdate subtracts the fixed step and stops
 * at zero. setTimeLeft raises both callbacks, but only when the whole-second value changes.
 * ServerCollectWorldSnapshot sends TimeLeft, and ClientApply takes it and raises only the client
 * callback.
 */
using System;
using UnityEngine;

// The battle clock in whole seconds. The server counts it down on the fixed step; clients take it from the snapshot.
public class BattleTimerStore : IBattleTimerStore
{
    public const int BattleTime = 180;
    public const int OverTime = 30;
    public const int SuddenDeathTime = 30;

    private float timeLeft;
    private bool running;
    private bool infinite;

    /// <summary>
    /// Starts at BattleTime, so BattleStart on a fresh store raises no callback, because the value
    /// does not change.
    /// </summary>
    public int TimeLeft { get; private set; } = BattleTime;
    public Action<int> OnServerChangeTimeLeft { get; set; }
    public Action<int> OnClientChangeTimeLeft { get; set; }

    public void BattleStart() => start(BattleTime);
    public void SetOverTimeTimer() => start(OverTime);
    public void SetSuddenDeathTimer() => start(SuddenDeathTime);
    public void SetSakasamaTimer(int time) => start(time);
    /// <summary>
    /// While enabled, the fixed step returns early, so the countdown pauses without stopping;
    /// turning it off resumes from the same value.
    /// </summary>
    public void ServerDebugInfinit(bool enabled) => infinite = enabled;
    public void ServerDebugSetTimeLeft(int time) => start(time);
    // The battle is over: the clock holds the time left.
    public void Stop() => running = false;

    private void start(int seconds)
    {
        timeLeft = seconds;
        running = true;
        setTimeLeft(seconds);
    }

    public void OnServerFixedUpdate()
    {
        if (!running || infinite) return;
        timeLeft = Mathf.Max(0f, timeLeft - Time.fixedDeltaTime);
        if (timeLeft <= 0f) running = false;
        // Rounds up, e.g. 2.3 seconds left shows 3 until the float reaches 2.0; at zero the clock
        // has stopped and shows 0.
        setTimeLeft(Mathf.CeilToInt(timeLeft));
    }

    private void setTimeLeft(int time)
    {
        if (TimeLeft == time) return;
        TimeLeft = time;
        OnServerChangeTimeLeft?.Invoke(time);
        // The server also raises the client callback, so a host sees the same change as a client.
        OnClientChangeTimeLeft?.Invoke(time);
    }

    public int ServerCollectWorldSnapshot() => TimeLeft;

    public void ClientApply(int timeRemain)
    {
        if (TimeLeft == timeRemain) return;
        TimeLeft = timeRemain;
        OnClientChangeTimeLeft?.Invoke(timeRemain);
    }
}
