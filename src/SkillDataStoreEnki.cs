using System;
using UnityEngine;

// Enki's curse: the caster curses, the cursed player's screen darkens by a rate that the snapshot carries.
public class SkillDataStoreEnki
{
    private readonly float[] rates = new float[NetworkingModulesDataAccess.MaxEntry];
    private bool curseMeMode;

    public Action<int, bool> OnCurse { get; set; }
    public Action<int, int, bool> OnCursed { get; set; }

    public float GetRate(int entryNumber) => entryNumber >= 0 && entryNumber < rates.Length ? rates[entryNumber] : 0f;
    public void SetRate(int entryNumber, float rate) => rates[entryNumber] = Mathf.Clamp01(rate);

    // Debug: the curse also hits the caster's own team.
    public void DebugCurseMeMode() => curseMeMode = !curseMeMode;
    public bool IsCurseMeMode => curseMeMode;
}
