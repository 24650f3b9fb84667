/*
 * Holds a one-hit life count for a breakable collider and raises OnTriggerDistoract once when
 * damage brings it to zero. Any collider tagged Player that touches it deals 999 damage.
 */
using System;
using UnityEngine;

public class WaterMelonAttackableCollider : MonoBehaviour, IBreakableObject
{
    private const int LIFE_POINT_MAX = 1;

    public Action OnTriggerDistoract { get; set; }

    public int LifePoint { get; set; }


    void OnDisable()
    {
        // Listeners are dropped whenever the object is disabled, so an owner must subscribe again
        // after reactivation.
        OnTriggerDistoract = null;
    }

    public void Init()
    {
        ResetDamage();
        OnTriggerDistoract = null;
    }

    public void ResetDamage()
    {
        LifePoint = LIFE_POINT_MAX;
    }

    /// <summary>
    /// With LifePoint 1, a call with 999 gives -998, which is clamped to 0, and the event fires.
    /// Further damage is ignored while at 0.
    /// </summary>
    public void Damage(int damagePoint)
    {
        if(LifePoint > 0)
        {
            LifePoint -= damagePoint;
            if(LifePoint <= 0)
            {
                LifePoint = 0;
                OnTriggerDistoract?.Invoke();
            }
        }
    }

    public void Repair(int repairPoint)
    {
        // The result is held between 0 and 1. For example, 0 plus 5 becomes 1.
        LifePoint = Mathf.Clamp(LifePoint + repairPoint, 0, LIFE_POINT_MAX);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            Damage(999);
        }
    }
}
