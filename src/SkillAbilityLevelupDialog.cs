/*
 * A level-up popup for a skill or ability. Open stores the id and values, shows the object and
 * starts the animation clock. The popup closes once, running its finish callback, on a click after
 * the appear animation, on PassiveClose, or when a passive duration runs out.
 */
using System;
using UnityEngine;

public class SkillAbilityLevelupDialog : MonoBehaviour
{
    public const float AnimationTime = 0.3f;

    float m_StateTime;
    /// <summary>
    /// float.MaxValue means no timeout; only a positive passive duration sets one.
    /// </summary>
    float m_CloseTime = float.MaxValue;
    bool m_Opened;
    Action m_Finished;

    public bool isSkill { get; private set; }
    public int itemId { get; private set; }
    public int beforeValue { get; private set; }
    public int afterValue { get; private set; }
    public bool isFinish { get; private set; } = true;
    /// <summary>
    /// Both properties measure AnimationTime from the last open or close; for example, a dialog
    /// opened at 10.0 counts as appeared from 10.3.
    /// </summary>
    public bool IsAppeared => m_Opened && Time.time >= m_StateTime + AnimationTime;
    public bool IsDisappeared => !m_Opened && Time.time >= m_StateTime + AnimationTime;

    void Open(bool skill, int id, int before, int after, Action finished, float duration)
    {
        isSkill = skill;
        itemId = id;
        beforeValue = before;
        afterValue = after;
        m_Finished = finished;
        m_Opened = true;
        isFinish = false;
        m_StateTime = Time.time;
        m_CloseTime = duration > 0f ? Time.time + duration : float.MaxValue;
        gameObject.SetActive(true);
    }

    public void OpenSkill(int skillId, int beforeValue, int afterValue, Action finished) => Open(true, skillId, beforeValue, afterValue, finished, 0f);

    public void OpenAbility(int abilityId, int beforeValue, int afterValue, Action finished) => Open(false, abilityId, beforeValue, afterValue, finished, 0f);

    public void PassiveOpenSkill(int baseId, int beforeLevel, int afterLevel, float duration) => Open(true, baseId, beforeLevel, afterLevel, null, duration);

    public void PassiveClose() => Close();

    public void OnPointerDown()
    {
        if (IsAppeared)
        {
            Close();
        }
    }

    void Close()
    {
        // A second close does nothing and does not fire the callback again.
        if (!m_Opened)
        {
            return;
        }
        m_Opened = false;
        isFinish = true;
        m_StateTime = Time.time;
        // The callback is cleared before it runs, so a callback that reopens the dialog keeps its
        // new callback.
        var finished = m_Finished;
        m_Finished = null;
        finished?.Invoke();
    }

    void Update()
    {
        if (m_Opened && Time.time >= m_CloseTime)
        {
            Close();
        }
    }
}
