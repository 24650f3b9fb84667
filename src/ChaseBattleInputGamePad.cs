/*
 * Reads battle input through UJKIO: the held and trigger state of five buttons and the Move
 * stick's axes. All of it is gated by IsEnable, so a disabled instance reports false for every
 * button and 0 for both axes. Skill switching is pushed in through ChangeSkill, which records
 * whether the skill differed and forwards it to the OnChangeSkill handler. IsSkillChangeButtonOn
 * then reports that change once. The handler itself is stored on GamePad.Instance, not in this
 * class.
 */
using UnityEngine;
using UnityEngine.Events;
using ChaseGame;

// Battle input read from the cabinet: stick for movement, the five battle buttons, skill switch from the pad.
public class ChaseBattleInputGamePad : IChaseBattleInput, IInputBattleShortCut, IChaseBattleInputDeviceObserver
{
    private GameConstants.Skill currentSkill = GameConstants.Skill.Normal;
    /// <summary>
    /// Set by ChangeSkill and cleared by the next IsSkillChangeButtonOn read, so only the first
    /// caller after a change sees true.
    /// </summary>
    private bool skillChanged;

    public bool IsEnable { get; private set; } = true;

    /// <summary>
    /// on reads UJKIO's held state and press its trigger state; SetEnable(false) makes both give
    /// false without touching UJKIO.
    /// </summary>
    private bool on(BooleanInputType t) => IsEnable && UJKIO.GetBoolean(t);
    private bool press(BooleanInputType t) => IsEnable && UJKIO.IsTrigger(t);

    public bool IsJumpButtonOn() => on(BooleanInputType.JumpButton);
    public bool IsSlideButtonOn() => on(BooleanInputType.SlidingButton);
    public bool IsActionButtonOn() => on(BooleanInputType.AttackButton);
    public bool IsDashButtonOn() => on(BooleanInputType.BoostButton);
    public bool IsSpecialButtonOn() => on(BooleanInputType.SkillButton);
    public bool IsJumpButtonPress() => press(BooleanInputType.JumpButton);
    public bool IsSlideButtonPress() => press(BooleanInputType.SlidingButton);
    public bool IsDashButtonPress() => press(BooleanInputType.BoostButton);
    public bool IsActionButtonPress() => press(BooleanInputType.AttackButton);
    public bool IsSpecialButtonPress() => press(BooleanInputType.SkillButton);

    /// <summary>
    /// Reads and resets in one call, so polling it twice in a row gives true at most once.
    /// </summary>
    public bool IsSkillChangeButtonOn()
    {
        bool changed = skillChanged;
        skillChanged = false;
        return changed;
    }

    /// <summary>
    /// Each axis is read from the same Move vector; the y component is the vertical value.
    /// </summary>
    public float GetHorizontal() => IsEnable ? UJKIO.GetVector2(Vector2InputType.Move).x : 0f;
    public float GetVertical() => IsEnable ? UJKIO.GetVector2(Vector2InputType.Move).y : 0f;
    public GameConstants.Skill CurrentSkill() => currentSkill;
    public void SetEnable(bool isEnable) => IsEnable = isEnable;

    /// <summary>
    /// The handler lives on GamePad.Instance; with no instance the getter gives null and the setter
    /// drops the value, so ChangeSkill then invokes nothing.
    /// </summary>
    public UnityAction<GameConstants.Skill> OnChangeSkill
    {
        get => GamePad.Instance == null ? null : GamePad.Instance.OnChangeSkill;
        set { if (GamePad.Instance != null) GamePad.Instance.OnChangeSkill = value; }
    }

    public void ChangeSkill(GameConstants.Skill skill)
    {
        // Example: switching from Normal to SKILL2 sets the flag, and switching to SKILL2 again
        // clears it, but the handler is invoked both times.
        skillChanged = currentSkill != skill;
        currentSkill = skill;
        OnChangeSkill?.Invoke(skill);
    }
}
