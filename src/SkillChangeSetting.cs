/*
 * Holds the auto skill change flag and raises ChangeAutoChangeSkill with the new value only when
 * the value actually changes.
 */
using System;
using UnityEngine;

public class SkillChangeSetting : MonoBehaviour
{
    bool m_AutoChangeSkill;

    public event Action<bool> ChangeAutoChangeSkill;

    public bool AutoChangeSkill
    {
        get => m_AutoChangeSkill;
        set
        {
            if (m_AutoChangeSkill == value)
            {
                return;
            }
            m_AutoChangeSkill = value;
            ChangeAutoChangeSkill?.Invoke(value);
        }
    }
}
