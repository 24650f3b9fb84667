/*
 * Collects one player's input for the network. Button states are ORed in across InputUpdate calls
 * until InputClear, so a press seen in any update is kept. The stick is turned into
 * camera-relative world x/z values. The flag arrays are packed into bytes and unpacked from bytes
 * for sending.
 */
using UnityEngine;
using ChaseGame;

public class NetworkingPlayerInput : IInputBattleUI
{
    /// <summary>
    /// Slots 0 to 4 are jump, slide, action, special and dash; slot 5 is the skill flag.
    /// </summary>
    public const int ButtonCount = 6;
    /// <summary>
    /// The press array has no skill slot.
    /// </summary>
    public const int PressButtonCount = 5;
    public const int SkillIndexButton = 5;

    public bool[] IsButtonOn = new bool[ButtonCount];
    public bool[] IsButtonPress = new bool[PressButtonCount];
    /// <summary>
    /// Eight chat flags fill one byte when packed.
    /// </summary>
    public bool[] IsChat = new bool[8];
    public float H { get; set; }
    public float V { get; set; }

    private GameConstants.Skill currentSkill = GameConstants.Skill.Normal;

    public void InputUpdate(IChaseBattleInput input, Vector3 cameraDirect)
    {
        // ORed so a button seen in any update since the last clear is still reported.
        IsButtonOn[0] |= input.IsJumpButtonOn();
        IsButtonOn[1] |= input.IsSlideButtonOn();
        IsButtonOn[2] |= input.IsActionButtonOn();
        IsButtonOn[3] |= input.IsSpecialButtonOn();
        IsButtonOn[4] |= input.IsDashButtonOn();
        // The skill slot follows the chosen skill, not a button.
        IsButtonOn[SkillIndexButton] = currentSkill != GameConstants.Skill.Normal;
        IsButtonPress[0] |= input.IsJumpButtonPress();
        IsButtonPress[1] |= input.IsSlideButtonPress();
        IsButtonPress[2] |= input.IsActionButtonPress();
        IsButtonPress[3] |= input.IsSpecialButtonPress();
        IsButtonPress[4] |= input.IsDashButtonPress();

        // The camera direction is flattened onto the ground.
        Vector3 forward = new Vector3(cameraDirect.x, 0f, cameraDirect.z);
        // A camera looking straight up or down falls back to world forward.
        if (forward.sqrMagnitude < float.Epsilon) forward = Vector3.forward;
        forward.Normalize();
        // Up crossed with forward gives right: forward (0,0,1) gives (1,0,0).
        Vector3 right = Vector3.Cross(Vector3.up, forward);
        Vector3 move = forward * input.GetVertical() + right * input.GetHorizontal();
        // Each axis is clamped on its own, so a full diagonal can give x = 1 and z = 1 together.
        H = Mathf.Clamp(move.x, -1f, 1f);
        V = Mathf.Clamp(move.z, -1f, 1f);
    }

    public void InputClear()
    {
        for (int i = 0; i < ButtonCount; i++) IsButtonOn[i] = false;
        for (int i = 0; i < PressButtonCount; i++) IsButtonPress[i] = false;
        for (int i = 0; i < IsChat.Length; i++) IsChat[i] = false;
        // The skill flag survives a clear because the skill stays chosen.
        IsButtonOn[SkillIndexButton] = currentSkill != GameConstants.Skill.Normal;
    }

    public void ChatButtonPressed(int index)
    {
        // Indexes outside 0 to 7 are ignored.
        if (0 <= index && index < IsChat.Length) IsChat[index] = true;
    }

    public void SkillChangeButtonPressed(GameConstants.Skill skill)
    {
        currentSkill = skill;
        IsButtonOn[SkillIndexButton] = skill != GameConstants.Skill.Normal;
    }

    public byte ButtonMask() => toMask(IsButtonOn);
    public byte PressButtonMask() => toMask(IsButtonPress);
    public byte ChatMask() => toMask(IsChat);
    public void ButtonUnMask(byte mask) => fromMask(IsButtonOn, mask);
    public void PressButtonUnMask(byte mask) => fromMask(IsButtonPress, mask);
    public void ChatUnMask(byte mask) => fromMask(IsChat, mask);

    private static byte toMask(bool[] flags)
    {
        int mask = 0;
        // Flag i becomes bit i: flags 0 and 2 set give mask 5.
        for (int i = 0; i < flags.Length; i++) if (flags[i]) mask |= 1 << i;
        return (byte)mask;
    }

    private static void fromMask(bool[] flags, byte mask)
    {
        for (int i = 0; i < flags.Length; i++) flags[i] = (mask & (1 << i)) != 0;
    }
}
