/*
 * Reports no buttons, a zero stick and the Normal skill for every query.
 */
using ChaseGame;

// An input that never presses anything: used for players nobody controls.
public class NopPlayerInput : IChaseBattleInput
{
    public bool IsJumpButtonOn() => false;
    public bool IsSlideButtonOn() => false;
    public bool IsActionButtonOn() => false;
    public bool IsDashButtonOn() => false;
    public bool IsSpecialButtonOn() => false;
    public bool IsSkillChangeButtonOn() => false;
    public bool IsJumpButtonPress() => false;
    public bool IsSlideButtonPress() => false;
    public bool IsDashButtonPress() => false;
    public bool IsActionButtonPress() => false;
    public bool IsSpecialButtonPress() => false;
    public float GetHorizontal() => 0f;
    public float GetVertical() => 0f;
    public GameConstants.Skill CurrentSkill() => GameConstants.Skill.Normal;
    /// <summary>
    /// The flag is ignored, so IsEnable stays false whatever a caller sets.
    /// </summary>
    public void SetEnable(bool isEnable) { }
    public bool IsEnable => false;
}
