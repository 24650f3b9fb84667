/*
 * Times one wipe. WipeIn sets an end time WipeManager.WipeTime ahead, or now when instant, and
 * IsEnd compares it with Time.time.
 */
using UnityEngine;

public class WipeBehaviour : MonoBehaviour
{
    float m_EndTime;

    public void WipeIn(string animationName, bool instant)
    {
        m_EndTime = instant ? Time.time : Time.time + WipeManager.WipeTime;
    }

    public bool IsEnd() => Time.time >= m_EndTime;
}
