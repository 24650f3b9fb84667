/*
 * Tracks a battle player's character around an IBattlePlayerUnit: Setup supplies the character id,
 * models, effect and item and puts the state machine in idle, and Dispose drops those references
 * again. The role is read from the unit's team member on every access, so the active and inactive
 * models swap as soon as the role changes. Request methods record their name in LastRequest and
 * switch the animation state; the arrow fields hold a target arrow whose countdown UpdateArrow
 * advances.
 */
using System;
using UnityEngine;
using ChaseGame;

// One player's character: its models for both roles, its animation state and the requests the battle makes of it.
public class ChasePlayer : IDisposable
{
    private readonly IBattlePlayerUnit unit;
    private IBattlePlayerUnitUseCase useCase;
    private IChasePlayerEffect effect;
    private Transform item;
    /// <summary>
    /// Seconds until the arrow hides; float.MaxValue keeps it up until DisableArrow, and 0 or less
    /// means no countdown runs.
    /// </summary>
    private float arrowTimeLeft;

    public ChasePlayer(IBattlePlayerUnit battlePlayerUnit)
    {
        unit = battlePlayerUnit;
    }

    public int CharaId { get; private set; }
    public CharacterModels CharacterModels { get; private set; }
    public PlayerStateBehaviour StateBehaviour { get; } = new PlayerStateBehaviour();
    public GameConstants.Role CurrentRole => unit.TeamMember.Role;
    /// <summary>
    /// Null before Setup and after Dispose; an Oni uses OniModel, any other role HitoModel.
    /// </summary>
    public GameObject ActiveModel => CharacterModels == null ? null : CurrentRole == GameConstants.Role.Oni ? CharacterModels.OniModel : CharacterModels.HitoModel;
    public GameObject DeactiveModel => CharacterModels == null ? null : CurrentRole == GameConstants.Role.Oni ? CharacterModels.HitoModel : CharacterModels.OniModel;
    public GameObject ActivePetModel { get; private set; }
    public bool IsMetamorphKeyPower { get; private set; }
    public Transform ArrowTarget { get; private set; }
    public PlayerCharaEffects.ArrowDisplayType ArrowType { get; private set; }
    public bool IsCustomizeVisible { get; private set; } = true;
    public int EmoteId { get; private set; }
    public string LastRequest { get; private set; }

    public void Setup(int charaId, IBattlePlayerUnitUseCase battleUseCase, IChasePlayerEffect playerEffect, CharacterModels models, Transform itemTransform)
    {
        CharaId = charaId;
        useCase = battleUseCase;
        effect = playerEffect;
        CharacterModels = models;
        item = itemTransform;
        StateBehaviour.ChangeState(PlayerCharaStateKey.STATE_HASH_IDLE);
    }

    public void ShowArrow(Transform target, PlayerCharaEffects.ArrowDisplayType type)
    {
        ArrowTarget = target;
        ArrowType = type;
        arrowTimeLeft = float.MaxValue;
    }

    public void ShowTargetArrow(float time)
    {
        // Keeps the current target and changes only the type and duration.
        ArrowType = PlayerCharaEffects.ArrowDisplayType.ENEMY;
        arrowTimeLeft = time;
    }

    public void DisableArrow()
    {
        ArrowTarget = null;
        arrowTimeLeft = 0f;
    }

    public void UpdateArrow(float deltaTime)
    {
        if (arrowTimeLeft <= 0f) return;
        // Each call subtracts the frame time; e.g. 1 second with frames of 0.25 disables the arrow
        // on the fourth call. Once at 0, later calls do nothing.
        arrowTimeLeft -= deltaTime;
        if (arrowTimeLeft <= 0f) DisableArrow();
    }

    public void RequestDown() => request("Down", PlayerCharaStateKey.STATE_HASH_DOWN);
    public void RequestStun() => request("Stun", PlayerCharaStateKey.STATE_HASH_STUN);
    public void RequestStart() => request("Start", PlayerCharaStateKey.STATE_HASH_IDLE);
    public void RequestReady() => request("Ready", PlayerCharaStateKey.STATE_HASH_IDLE);
    public void RequestGo() => request("Go", PlayerCharaStateKey.STATE_HASH_IDLE);
    public void RequestRoleGo() => request("RoleGo", PlayerCharaStateKey.STATE_HASH_IDLE);
    public void RequestBigJump()
    {
        // Set before the state change, and it stays BigJump until ResetState clears it.
        StateBehaviour.ShareData.gimmickMotion = GameConstants.GimmickMotionType.BigJump;
        request("BigJump", PlayerCharaStateKey.STATE_HASH_BIGJUMP);
    }

    private void request(string name, int stateHash)
    {
        // Every request records its name, even where several map to the same idle state.
        LastRequest = name;
        StateBehaviour.ChangeState(stateHash);
    }

    public void ResetState()
    {
        // Clears request, gimmick motion and arrow, and returns the state machine to idle.
        LastRequest = null;
        StateBehaviour.ShareData.gimmickMotion = GameConstants.GimmickMotionType.None;
        StateBehaviour.ChangeState(PlayerCharaStateKey.STATE_HASH_IDLE);
        DisableArrow();
    }

    public void PlayEmote(int emoteId) => EmoteId = emoteId;

    public void OnCustomize(bool visible)
    {
        IsCustomizeVisible = visible;
        // Only the current role's model renderers turn on, and neither does while hidden; without
        // models only the flag changes.
        CharacterModels?.SetHitoRendererEnabled(visible && CurrentRole != GameConstants.Role.Oni);
        CharacterModels?.SetOniRendererEnabled(visible && CurrentRole == GameConstants.Role.Oni);
    }

    // Key power held in the body: a down while holding it cancels the transformation.
    public void MetamorphKeyPower(bool enable, bool immediate) => IsMetamorphKeyPower = enable;

    /// <summary>
    /// A true flag records the event name as the last request; false clears it.
    /// </summary>
    public void DemoAction(bool flag, string eventName) => LastRequest = flag ? eventName : null;

    public void Dispose()
    {
        // The unit and state machine are kept; only Setup's references and the arrow are cleared.
        DisableArrow();
        CharacterModels = null;
        useCase = null;
        effect = null;
        item = null;
    }
}
