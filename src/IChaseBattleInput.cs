/*
 * Player input with On and Press queries per button (skill change has only On), two stick axes,
 * the current skill, and an enable switch.
 */
using ChaseGame;

public interface IChaseBattleInput
{
    bool IsJumpButtonOn();
    bool IsSlideButtonOn();
    bool IsActionButtonOn();
    bool IsDashButtonOn();
    bool IsSpecialButtonOn();
    bool IsSkillChangeButtonOn();
    bool IsJumpButtonPress();
    bool IsSlideButtonPress();
    bool IsDashButtonPress();
    bool IsActionButtonPress();
    bool IsSpecialButtonPress();
    float GetHorizontal();
    float GetVertical();
    GameConstants.Skill CurrentSkill();
    void SetEnable(bool isEnable);
    bool IsEnable { get; }
}
