/*
 * Keeps a per-entry countdown on the server and a per-entry flag set from outside. ServerStart
 * arms the countdown, each server fixed update drains it, and IsEnabled is true if either the
 * countdown or the flag is active.
 */
using UnityEngine;

// A player who comes back from a down cannot be downed again for InvincibleTime seconds.
public class InvincibleTimeStore : IInvincibleTimeStore
{
    public const float InvincibleTime = 3f;
    /// <summary>
    /// Seconds left per entry, never below zero; any positive value means active.
    /// </summary>
    private readonly float[] timeLeft = new float[NetworkingModulesDataAccess.MaxEntry];
    /// <summary>
    /// Written only by ClientApply; ServerGetEnabled ignores it and IsEnabled includes it.
    /// </summary>
    private readonly bool[] clientEnabled = new bool[NetworkingModulesDataAccess.MaxEntry];

    /// <summary>
    /// Restarts at the full time even if time is still left.
    /// </summary>
    public void ServerStart(int entryNumber) => timeLeft[entryNumber] = InvincibleTime;

    public void OnServerFixedUpdate()
    {
        // The clamp stops at zero: with 0.01 left and a 0.02 step the result is 0, not -0.01.
        for (int i = 0; i < timeLeft.Length; i++) timeLeft[i] = Mathf.Max(0f, timeLeft[i] - Time.fixedDeltaTime);
    }

    public bool ServerGetEnabled(int entryNumber) => timeLeft[entryNumber] > 0f;
    public bool IsEnabled(int entryNumber) => timeLeft[entryNumber] > 0f || clientEnabled[entryNumber];
    public void ClientApply(int entryNumber, bool enabled) => clientEnabled[entryNumber] = enabled;
}
