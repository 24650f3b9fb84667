/*
 * Owns the battle's player units, creating them on first read of BattlePlayerUnits and padding the
 * serialized list up to the maximum player count. CoGameMainDataStoreSetup must hand over the game
 * data stores before movement, catching, naming and warping can act, because each of these reads
 * team, stage or rule stores from them. On each fixed update the server moves bodies from input,
 * advances skill 006, adds run length and then checks catches. Clients only update arrows. Of the
 * flags recorded by the setters, only the cut scene flag is consulted here, to stop movement and
 * catching.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ChaseGame;

// Holds the six player units of a battle and moves them as the battle's phases ask.
public class BattlePlayerUnitRoot : MonoBehaviour, IBattlePlayerUnitRoot
{
    /// <summary>
    /// Entries may be left empty; nulls are removed before padding.
    /// </summary>
    [SerializeField] private BattlePlayerUnit[] units = new BattlePlayerUnit[0];

    /// <summary>
    /// Built on first access. A unit's entry number is its position after nulls are dropped.
    /// </summary>
    private IBattlePlayerUnit[] battlePlayerUnits;
    private IGameMainDataStores gameMainDataStores;

    public IBattlePlayerUnit[] BattlePlayerUnits
    {
        get
        {
            if (battlePlayerUnits == null) createUnits();
            return battlePlayerUnits;
        }
    }

    public bool IsCutScene { get; private set; }
    public bool IsSpringBoneFree { get; private set; }
    public bool IsPlayerAlign { get; private set; }
    public bool IsMatchMakeResultShow { get; private set; }
    public Transform ClientTarget { get; private set; }

    private void createUnits()
    {
        var list = new List<BattlePlayerUnit>(units);
        list.RemoveAll(u => u == null);
        // With two serialized units and a maximum of six, this adds four children named
        // BattlePlayerUnit2 to BattlePlayerUnit5. If there are more serialized units than the
        // maximum, all of them are kept.
        for (int i = list.Count; i < GameConstants.MaxPlayerNum; i++)
        {
            var go = new GameObject($"BattlePlayerUnit{i}");
            go.transform.SetParent(transform, false);
            list.Add(go.AddComponent<BattlePlayerUnit>());
        }
        battlePlayerUnits = new IBattlePlayerUnit[list.Count];
        for (int i = 0; i < list.Count; i++)
        {
            // Init runs in list order, so each unit's entry number equals its index in the array.
            list[i].Init(i);
            battlePlayerUnits[i] = list[i];
        }
    }

    /// <summary>
    /// There is no bounds check; an entry number outside the array throws.
    /// </summary>
    public IBattlePlayerUnit BattlePlayerUnit(int entryNumber) => BattlePlayerUnits[entryNumber];

    public IBattlePlayerUnit ClientBattlePlayerUnit()
    {
        // Returns null before the stores are set, or when the client has no entry, as with a
        // client entry of -1.
        int en = gameMainDataStores?.BattleTeamStore?.ClientPlayerEntryNumber ?? -1;
        return en >= 0 && en < BattlePlayerUnits.Length ? BattlePlayerUnits[en] : null;
    }

    /// <summary>
    /// The root's own reference is set at once, but the units receive the stores one per frame.
    /// </summary>
    public IEnumerator CoGameMainDataStoreSetup(IGameMainDataStores iGMDS)
    {
        gameMainDataStores = iGMDS;
        foreach (var unit in BattlePlayerUnits)
        {
            unit.GameMainDataStores = iGMDS;
            yield return null;
        }
    }

    /// <summary>
    /// RunSpeed is in units per second. CatchDistance is compared squared against the squared
    /// distance between bodies.
    /// </summary>
    public const float RunSpeed = 6f;
    public const float CatchDistance = 1f;

    public void OnFixedUpdate(bool isServer)
    {
        foreach (var unit in BattlePlayerUnits)
        {
            unit.Player?.UpdateArrow(Time.fixedDeltaTime);
            if (isServer) move(unit);
            if (isServer) unit.PlayerSkill006?.OnServerFixedUpdate();
            // Adds the ground distance moved since the previous call to the unit's run total, on
            // the server only.
            if (isServer && unit.Rigidbody != null) unit.AddRunLength(unit.Rigidbody.position, false);
        }
        // Catches are checked only after every body has moved in this step.
        if (isServer) catchRunners();
    }

    // The server moves each body by its input's lever at the run speed, scaled by its speed rate; a downed body stands.
    private void move(IBattlePlayerUnit unit)
    {
        var input = unit.SyncUseCase?.ChaseBattleInput;
        if (unit.Rigidbody == null || input == null || unit.Player == null) return;
        var dir = new Vector3(input.GetHorizontal(), 0f, input.GetVertical());
        // Inputs longer than 1, such as (1,1), are normalized so speed never exceeds RunSpeed.
        // Shorter inputs keep their smaller length.
        if (dir.sqrMagnitude > 1f) dir.Normalize();
        // Units in a cut scene, downed units and units without a team member stand still.
        if (IsCutScene || unit.TeamMember == null || unit.TeamMember.IsDown) dir = Vector3.zero;
        // A stunned body stands for its stun time; then its character leaves the Stun state.
        if ((gameMainDataStores?.RuleJudgements?.Stun as ServerStunJudgement)?.StunTimeLeft(unit.EntryNumber) > 0f) dir = Vector3.zero;
        else if (unit.Player.StateBehaviour.CurrentHash == PlayerCharaStateKey.STATE_HASH_STUN) unit.Player.StateBehaviour.ChangeState(PlayerCharaStateKey.STATE_HASH_IDLE);
        // For example, full right with a speed rate of 1.5 gives a velocity of (9,0,0). A missing
        // speed rate counts as 1.
        unit.Rigidbody.velocity = dir * RunSpeed * (unit.SpeedRate?.Value ?? 1f);
        // Facing changes only while moving, so a standing body keeps its last rotation.
        if (dir != Vector3.zero) unit.Rigidbody.rotation = Quaternion.LookRotation(dir);
    }

    // A chaser that reaches a runner of the other team attacks it, in the battle's playing phases (the tutorial plays in Game);
    // two bodies left standing together (the tutorial's spare units wait so) do not meet.
    private void catchRunners()
    {
        // Nothing is caught unless the attack judgement is the server's.
        if (!(gameMainDataStores?.RuleJudgements?.Attack is ServerAttackJudgement attack)) return;
        var phase = gameMainDataStores.PhaseStore.Phase;
        if (IsCutScene || phase != GameMainPhaseDefine.Phase.Game && phase != GameMainPhaseDefine.Phase.Normal && phase != GameMainPhaseDefine.Phase.BattleOverTime && phase != GameMainPhaseDefine.Phase.BattleSuddenDeath) return;
        foreach (var oni in BattlePlayerUnits)
        {
            var om = oni.TeamMember;
            if (oni.Rigidbody == null || oni.Player == null || om == null || om.IsDown || om.Role != GameConstants.Role.Oni) continue;
            foreach (var hito in BattlePlayerUnits)
            {
                var hm = hito.TeamMember;
                // The target must be a standing runner on the other team.
                if (hito.Rigidbody == null || hito.Player == null || hm == null || hm.IsDown || hm.Role != GameConstants.Role.Hito || hm.Team == om.Team) continue;
                // The type pattern limits targets to the concrete unit type that ServerAttack
                // takes.
                if ((hito.Rigidbody.position - oni.Rigidbody.position).sqrMagnitude <= CatchDistance * CatchDistance && hito is BattlePlayerUnit target
                    && (oni.Rigidbody.velocity != Vector3.zero || hito.Rigidbody.velocity != Vector3.zero))
                {
                    attack.ServerAttack(oni, target);
                    // Returns after the first catch, so at most one attack happens per fixed
                    // update.
                    return;
                }
            }
        }
    }

    public void CutScene(bool enabled) => IsCutScene = enabled;
    public void SpringBoneFrees(bool enabled) => IsSpringBoneFree = enabled;
    public void PlayerAlign(bool enabled) => IsPlayerAlign = enabled;
    public void MatchMakeResultShow(bool show) => IsMatchMakeResultShow = show;

    public void CreateName(IBattlePlayerForUIDataStore battlePlayerForUIDataStore)
    {
        // The UI ids are given once the teams are made (the tutorial gives them itself, with its own names).
        if (battlePlayerForUIDataStore.Friends[0] == null) battlePlayerForUIDataStore.SetUiId(this);
        // Each taken entry shows the customize data the server handed on (the tutorial's entries stay empty: it names its own);
        // a member who hides the name shows to the others as its entry, as on the lobby's plates.
        var players = gameMainDataStores?.MatchingStore?.Players ?? new IMatchingPlayerDataStore[0];
        // Both skill names come from the master data; an unknown skill id shows an empty name.
        var skills = MasterDataManager.GetInstance().SkillData;
        for (int i = 0; i < players.Length; i++)
        {
            var data = players[i].PlayerData;
            // Entries without data, or with a character id of zero or below, are skipped.
            if (data == null || data.CharaId <= 0) continue;
            var ui = battlePlayerForUIDataStore.BattlePlayerForUI(i);
            // The client always sees its own real name. A hidden name becomes the fixed label plus
            // the one-based entry number through ConvertFullWidthChar, with title 1.
            bool hide = data.HideName && i != battlePlayerForUIDataStore.ClientEntryNumber;
            ui.SetPlayerName(hide ? "プレーヤー" + TextMeshProUtility.ConvertFullWidthChar((i + 1).ToString()) : data.Name);
            ui.SetPlayerTitle(hide ? 1 : data.TitleId);
            ui.SetCharacterId(data.CharaId);
            ui.SetSkill(skills.GetSkillData(data.USkillId)?.name ?? string.Empty, skills.GetSkillData(data.CSkillId)?.name ?? string.Empty);
        }
    }

    // Chasers start at the chaser points and runners at the runner points, in entry order.
    public void WarpToStartPoint()
    {
        var stage = gameMainDataStores?.SyncStageObjects;
        if (stage == null) return;
        // Each role has its own counter, and the index wraps by modulo. For example, with four
        // runners and three runner points, the fourth runner goes back to the first point.
        int chaser = 0, getter = 0;
        foreach (var unit in BattlePlayerUnits)
        {
            // Reads TeamMember without a null check, so the team store must be set before warping.
            var list = unit.TeamMember.Role == GameConstants.Role.Oni ? stage.ChaserRespawnTransformList : stage.GetterRespawnTransformList;
            int index = unit.TeamMember.Role == GameConstants.Role.Oni ? chaser++ : getter++;
            if (list != null && list.Count > 0) warp(unit, list[index % list.Count]);
        }
    }

    public bool CheckWarpStartPoint()
    {
        var stage = gameMainDataStores?.SyncStageObjects;
        if (stage == null) return true;
        foreach (var unit in BattlePlayerUnits)
        {
            var list = unit.TeamMember.Role == GameConstants.Role.Oni ? stage.ChaserRespawnTransformList : stage.GetterRespawnTransformList;
            if (list == null || list.Count == 0) continue;
            bool near = false;
            // A unit counts as placed when it is within one unit of any spawn point for its role.
            // Roles with no points are not checked, and a missing stage store counts as done.
            foreach (var t in list) near |= (t.position - unit.Rigidbody.position).sqrMagnitude < 1f;
            if (!near) return false;
        }
        return true;
    }

    public void WarpToMatchMakePosition(int entryNumber, Transform target) => warp(BattlePlayerUnits[entryNumber], target);

    /// <summary>
    /// Sets both the rigidbody and its transform so the move shows at once. It reports a warp to
    /// the run length so the jump adds no distance.
    /// </summary>
    private static void warp(IBattlePlayerUnit unit, Transform target)
    {
        if (target == null || unit.Rigidbody == null) return;
        unit.Rigidbody.position = target.position;
        unit.Rigidbody.rotation = target.rotation;
        unit.Rigidbody.transform.position = target.position;
        unit.Rigidbody.transform.rotation = target.rotation;
        unit.AddRunLength(target.position, true);
    }

    /// <summary>
    /// Stays null when the client has no unit.
    /// </summary>
    public void SetClientTarget() => ClientTarget = ClientBattlePlayerUnit()?.GameObject.transform;

    public void OnRoleChangeAnimation()
    {
        foreach (var unit in BattlePlayerUnits) unit.Player?.ResetState();
    }

    /// <summary>
    /// Takes each role from the given store, not from the unit's own TeamMember.
    /// </summary>
    public void ServerChangeTeamRole(BattleTeamStore bts)
    {
        foreach (var unit in BattlePlayerUnits)
        {
            var role = bts.Member(unit.EntryNumber).Role;
            // Any role other than Oni shows the runner model.
            unit.ChangeModelType(role == GameConstants.Role.Oni ? BattlePlayerUnitDefines.ModelType.Oni : BattlePlayerUnitDefines.ModelType.Hito);
        }
    }

    public void ServerChangeLobbyRole(int entryNumber, GameConstants.Role role)
    {
        BattlePlayerUnits[entryNumber].ChangeModelType(role == GameConstants.Role.Oni ? BattlePlayerUnitDefines.ModelType.Oni : BattlePlayerUnitDefines.ModelType.Hito);
    }

    /// <summary>
    /// Players and name plates are disposed and cleared, while the units and their other references
    /// stay. After this the root no longer holds the stores.
    /// </summary>
    public void Dispose()
    {
        foreach (var unit in BattlePlayerUnits)
        {
            unit.Player?.Dispose();
            unit.Player = null;
            unit.NamePlate?.Dispose();
            unit.NamePlate = null;
        }
        gameMainDataStores = null;
    }
}
