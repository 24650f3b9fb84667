/*
 * Steers one CPU player. DecideTargetAction picks a world point from its role and the stores, and
 * SetCorners takes a path as a list of corners. UpdateInput, called each step, heads for the next
 * corner and adds any requested buttons before passing the input on through CpuInput. The think
 * level begins at the personality's level and can be raised by turn time or forced. Dispose
 * disables the agent and drops its references.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using ChaseGame;

public class CpuAgentBrain : IDisposable
{
    public enum InputAction
    {
        Jump,
        Sliding,
        Breaking,
    }

    private const float RefreshThinkTime = 0.5f;
    private const float CornerReachDistance = 0.5f;
    private const int LevelUpSeconds = 30;

    private IGameMainDataStores gameMainDataStores;
    private ICpuSituationData situation;
    private readonly CpuPersonalityData personality;
    private readonly NetworkingPlayerInput input = new NetworkingPlayerInput();
    private readonly NetworkingSyncPlayerInput cpuInput = new NetworkingSyncPlayerInput();
    private readonly List<Vector3> corners = new List<Vector3>();
    private readonly bool[] requested = new bool[Enum.GetValues(typeof(InputAction)).Length];
    private int cornerIndex;

    public IBattlePlayerUnit PlayerUnit { get; private set; }
    public IChaseBattleNetInput CpuInput => cpuInput;
    public bool IsEnable { get; set; }
    public int ThinkLevel { get; private set; }
    public Action OnMoveFinish { get; set; }

    public CpuAgentBrain(IGameMainDataStores iGMDS, IBattlePlayerUnit iBPU, ICpuSituationData situationData, CpuPersonalityData cpuPersonality)
    {
        gameMainDataStores = iGMDS;
        PlayerUnit = iBPU;
        situation = situationData;
        personality = cpuPersonality;
        ThinkLevel = cpuPersonality.ThinkLevel;
    }

    public static float GetRefreashThinkTime() => RefreshThinkTime;

    public bool IsPathCalcEnable() => PlayerUnit != null && !PlayerUnit.TeamMember.IsDown;

    // A chaser runs for the nearest visible runner; a runner heads for the open escape gate or an
    // unchecked check point, and otherwise keeps away from the nearest chaser.
    public Vector3 DecideTargetAction()
    {
        Vector3 myPos = PlayerUnit.Rigidbody.position;
        var me = PlayerUnit.TeamMember;
        // A Role.Oni player goes for the nearest opponent not marked Lost, or stays where it is
        // when there is none.
        if (me.Role == GameConstants.Role.Oni)
        {
            var target = nearestOpponent(myPos, true);
            return target.HasValue ? target.Value : myPos;
        }
        var escape = gameMainDataStores.EscapeButtonStore?.EscapeButton;
        // Every other role first makes for the escape button once the master key store reports its
        // team full.
        if (escape != null && escape.Transform != null && gameMainDataStores.MasterKeyStore.IsFull(me.Team))
        {
            return escape.Transform.position;
        }
        var checkPoints = gameMainDataStores.CheckPointStore?.CheckPoints;
        // Integer division: at ThinkLevel 5 the bar is 2, so a HitoCollectKeyLevel of 2 or more
        // sends it to the nearest unchecked check point.
        if (checkPoints != null && personality.HitoCollectKeyLevel >= ThinkLevel / 2)
        {
            float best = float.MaxValue;
            Vector3? goal = null;
            foreach (var cp in checkPoints)
            {
                // Only check points that are Components have a position to compare.
                if (cp.Checked || !(cp is Component c)) continue;
                float d = (c.transform.position - myPos).sqrMagnitude;
                if (d < best) { best = d; goal = c.transform.position; }
            }
            if (goal.HasValue) return goal.Value;
        }
        var chaser = nearestOpponent(myPos, false);
        // Flee point 10 units straight away from the nearest opponent, seen or not: me at (0,0,0)
        // and an opponent at (3,0,4) give (-6,0,-8).
        return chaser.HasValue ? myPos + (myPos - chaser.Value).normalized * 10f : myPos;
    }

    private Vector3? nearestOpponent(Vector3 myPos, bool onlyVisible)
    {
        var root = gameMainDataStores.BattlePlayerUnitRoot;
        var units = root?.BattlePlayerUnits;
        if (units == null) return null;
        float best = float.MaxValue;
        Vector3? found = null;
        foreach (var unit in units)
        {
            if (unit == null || unit == PlayerUnit) continue;
            var member = unit.TeamMember;
            // Opponents are units of any other team, whatever their role.
            if (member.Team == PlayerUnit.TeamMember.Team || member.IsDown) continue;
            if (onlyVisible && situation.GetSightState(unit.EntryNumber) == ICpuSituationData.PlayerSightState.Lost) continue;
            float d = (unit.Rigidbody.position - myPos).sqrMagnitude;
            if (d < best) { best = d; found = unit.Rigidbody.position; }
        }
        return found;
    }

    public void SetCorners(Vector3 position, Vector3[] pathCorners, OffMeshLinkData offMeshLinkData)
    {
        corners.Clear();
        cornerIndex = 0;
        if (pathCorners == null) return;
        corners.AddRange(pathCorners);
        // A first corner within 0.5 (compared squared, 0.25) is already reached and skipped.
        if (corners.Count > 0 && (corners[0] - position).sqrMagnitude < CornerReachDistance * CornerReachDistance) cornerIndex = 1;
    }

    public void RequestAction(InputAction action) => requested[(int)action] = true;

    // Steers toward the current path corner; reaching the last corner raises OnMoveFinish.
    public void UpdateInput(Vector3 position, Quaternion rotation)
    {
        input.InputClear();
        if (IsEnable && cornerIndex < corners.Count)
        {
            Vector3 diff = corners[cornerIndex] - position;
            diff.y = 0f;
            if (diff.magnitude < CornerReachDistance)
            {
                // The step that reaches a corner gives no stick input, and OnMoveFinish fires
                // once, when the last corner is passed.
                cornerIndex++;
                if (cornerIndex >= corners.Count) OnMoveFinish?.Invoke();
            }
            else
            {
                diff.Normalize();
                input.H = diff.x;
                input.V = diff.z;
            }
        }
        if (IsEnable)
        {
            input.IsButtonOn[0] = input.IsButtonPress[0] = requested[(int)InputAction.Jump];
            input.IsButtonOn[1] = input.IsButtonPress[1] = requested[(int)InputAction.Sliding];
            input.IsButtonOn[2] = input.IsButtonPress[2] = requested[(int)InputAction.Breaking];
        }
        // Requests last one update and are cleared even while disabled, so any made then are
        // dropped.
        Array.Clear(requested, 0, requested.Length);
        var phase = gameMainDataStores?.PhaseStore?.Phase ?? GameMainPhaseDefine.Phase.None;
        // A disabled agent passes null input; with no phase store the phase is None.
        cpuInput.netInputUpdate(IsEnable ? input : null, phase);
    }

    // The think level grows by one for every LevelUpSeconds of play, up to the maximum.
    public void RenewThinkLevel(int currentTurnTime)
    {
        // Personality 3 at turn time 75: 75 / 30 = 2, giving 5, kept within 1 to 9. This also
        // replaces a level set by ForceChangeThinkLevel, which is not clamped.
        ThinkLevel = Mathf.Clamp(personality.ThinkLevel + currentTurnTime / LevelUpSeconds, CpuPersonalityData.LevelMin, CpuPersonalityData.LevelMax);
    }

    // A negative level releases a forced one: the personality's level comes back.
    public void ForceChangeThinkLevel(int level) => ThinkLevel = level < 0 ? personality.ThinkLevel : level;

    public void Dispose()
    {
        // After this, UpdateInput still runs and sends null input, and IsPathCalcEnable returns
        // false since PlayerUnit is cleared.
        IsEnable = false;
        corners.Clear();
        OnMoveFinish = null;
        gameMainDataStores = null;
        situation = null;
        PlayerUnit = null;
    }
}
