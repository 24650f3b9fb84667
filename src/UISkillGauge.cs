/*
 * Holds the skill gauge's display state for the special and general skills: their names, enabled
 * and enough flags, gauge values, the NG and OK-balloon flags and the current skill, all set by
 * callers.
 */
using UnityEngine;
using ChaseGame;

public class UISkillGauge : MonoBehaviour
{
    public string SpecialName { get; private set; }
    public string GeneralName { get; private set; }
    public bool SpecialEnable { get; private set; }
    public bool GeneralEnable { get; private set; }
    public bool SpecialEnough { get; private set; }
    public bool GeneralEnough { get; private set; }
    public float SpecialGauge { get; private set; }
    public float GeneralGauge { get; private set; }
    public bool IsNG { get; private set; }
    public bool IsOkBalloon { get; private set; }
    public GameConstants.Skill Current { get; private set; }

    /// <summary>
    /// Resets only the gauges and the current skill; names and flags keep their earlier values.
    /// </summary>
    public void SkillGaugeInitialize()
    {
        SpecialGauge = GeneralGauge = 0f;
        Current = GameConstants.Skill.Normal;
    }

    public void SkillGaugeSetName(string special, string general)
    {
        SpecialName = special;
        GeneralName = general;
    }

    public void SkillGaugeNGEnable(bool enable) => IsNG = enable;
    public void SkillGaugeOkBalloonEnable(bool enable) => IsOkBalloon = enable;
    public void SkillGaugeChange(GameConstants.Skill skill) => Current = skill;
    /// <summary>
    /// Shows or hides the whole gauge object instead of changing any stored value.
    /// </summary>
    public void SkillGaugeUpdate(bool enable) => gameObject.SetActive(enable);
    public void SetSkillEnable(bool sp, bool gen) { SpecialEnable = sp; GeneralEnable = gen; }
    public void SetSkillEnough(bool sp, bool gen) { SpecialEnough = sp; GeneralEnough = gen; }
    public void SetSkillGauge(float sp, float gen) { SpecialGauge = sp; GeneralGauge = gen; }
    /// <summary>
    /// Clears only the OK balloon flag.
    /// </summary>
    public void SkillGaugeFinalize() => IsOkBalloon = false;
}
