/*
 * Keeps the latest position of each entry. On each update it adds the step time to the danger of
 * every Role.Hito member that is not down and whose nearest Role.Oni member of another team, also
 * not down, is within DangerDistance. It then sets edge-triggered flags for the client's own
 * player: OnClientDanger when that player is a Hito near an Oni, and OnTargetNear when it has any
 * other role and is near a Hito.
 */
using System;
using UnityEngine;
using ChaseGame;

// Danger: how close the nearest chaser is to each runner. It warns the client's runner and tells the client's chaser a runner is near.
public class ClientDangerJudgement : IClientDanger
{
    public const float DangerDistance = 10f;
    private const int N = NetworkingModulesDataAccess.MaxEntry;

    private readonly IGameMainDataStores stores;
    private readonly Vector3[] positions = new Vector3[N];
    private float[] rawDanger = new float[N];
    private bool danger, near;

    public Action<bool> OnClientDanger { get; set; }
    public Action<bool> OnTargetNear { get; set; }

    public ClientDangerJudgement(IGameMainDataStores iGMDS) => stores = iGMDS;

    public float GetDangerPoint(int entryNumber) => rawDanger[entryNumber];
    public float[] GetRawDangerPoint() => rawDanger;
    /// <summary>
    /// Stores the given array itself, so later updates write into the caller's array.
    /// </summary>
    public void SetRawDangerPoint(float[] value) => rawDanger = value;

    public void ServerCollectedUpdate(int entryNumber, Vector3 position) => positions[entryNumber] = position;
    public void ClientApply(int entryNumber, Vector3 position) => positions[entryNumber] = position;
    /// <summary>
    /// The server adds one fixed step per update; clients pass 0, so their totals change only
    /// through SetRawDangerPoint.
    /// </summary>
    public void ServerCollectedUpdate() => update(Time.fixedDeltaTime);
    public void ClientApply() => update(0f);

    // A runner gathers danger points for every second a chaser is within DangerDistance.
    private void update(float dt)
    {
        var team = stores.BattleTeamStore;
        if (team == null) return;
        var members = team.Members;
        for (int i = 0; i < members.Length && i < N; i++)
        {
            if (members[i].Role != GameConstants.Role.Hito || members[i].IsDown) continue;
            if (nearest(i, GameConstants.Role.Oni) <= DangerDistance) rawDanger[i] += dt;
        }
        int me = team.ClientPlayerEntryNumber;
        // A negative client entry, or one past the team, leaves both flags as they were.
        if (me < 0 || me >= members.Length) return;
        bool isRunner = members[me].Role == GameConstants.Role.Hito;
        setFlag(ref danger, isRunner && nearest(me, GameConstants.Role.Oni) <= DangerDistance, OnClientDanger);
        setFlag(ref near, !isRunner && nearest(me, GameConstants.Role.Hito) <= DangerDistance, OnTargetNear);
    }

    private float nearest(int entryNumber, GameConstants.Role role)
    {
        var members = stores.BattleTeamStore.Members;
        // With no matching opponent it stays float.MaxValue, which is never within DangerDistance.
        float best = float.MaxValue;
        for (int j = 0; j < members.Length && j < N; j++)
        {
            if (j == entryNumber || members[j].Role != role || members[j].IsDown || members[j].Team == members[entryNumber].Team) continue;
            best = Mathf.Min(best, Vector3.Distance(positions[j], positions[entryNumber]));
        }
        return best;
    }

    private static void setFlag(ref bool flag, bool value, Action<bool> changed)
    {
        if (flag == value) return;
        flag = value;
        changed?.Invoke(value);
    }
}
