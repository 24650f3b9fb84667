/*
 * Tutorial battle input that forwards chat and skill-change button presses to their subscribers
 * while input is active. SetActiveInput(false) makes both press methods ignore presses.
 */
using System;
using ChaseGame;
using ChaseGame.Tutorial;
using UnityEngine;

public class TutorialInputUI : IInputBattleUI
{
    public event Action<int> chatbuttonPressed;

    public void ChatButtonPressed(int index)
    {
        if (isActive)
        {
            Debug.Log($"ChatButtonPressed {index}");
            CallbackUtil.InvokeSafety(this.chatbuttonPressed, index);
        }
    }

    public event Action<GameConstants.Skill> OnSkillChangeButtonPressed;

    public void SkillChangeButtonPressed(GameConstants.Skill skill)
    {
        if (isActive)
        {
            Debug.Log($"SkillChangeButtonPressed {skill}");
            CallbackUtil.InvokeSafety(this.OnSkillChangeButtonPressed, skill);
        }
    }

    public void ResetChangeSkillEvent()
    {
        // Drops every skill-change subscriber at once, rather than removing a single handler.
        this.OnSkillChangeButtonPressed = null;
    }

    /// <summary>
    /// Starts true, so presses are forwarded until SetActiveInput(false) is called.
    /// </summary>
    bool isActive = true;

    public void SetActiveInput(bool active)
    {
        isActive = active;
    }
}
