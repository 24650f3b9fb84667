/*
 * Represents a charge spot that reports trigger enter, stay and exit with its assigned id. It
 * spins an optional child around the Y axis each frame. It switches its Animator between the
 * charge_on and charge_off triggers only when the charging state actually changes. Until SetId is
 * called, the events carry int.MinValue as the id.
 */
using System;
using UnityEngine;

public class ChargePoint : MonoBehaviour, IChargePoint
{
    public enum ChargeSpeed
    {
        Fast,
        Middle,
        Slow,
    }

    [SerializeField]
    ChargeSpeed FChargeSpeed = ChargeSpeed.Middle;

    int id = int.MinValue;
    public int SetId
    {
        set => id = value;
    }
    public int Id => id;

    /// <summary>
    /// Maps the inspector setting to a rate: Fast gives 0.05, Middle gives 0.1, and Slow or any
    /// other value gives 0.2.
    /// </summary>
    public float Speed
    {
        get
        {
            if (this.FChargeSpeed == ChargeSpeed.Fast)
            {
                return 0.05f;
            }
            else if (this.FChargeSpeed == ChargeSpeed.Middle)
            {
                return 0.1f;
            }

            return 0.2f;
        }
    }

    public Transform Transform { get => transform; }

    public Action<int, Collider> OnEnter { get; set; }
    public Action<int, Collider> OnStay { get; set; }
    public Action<int, Collider> OnLeave { get; set; }

    [SerializeField]
    GameObject m_RotationObject = default;

    [SerializeField]
    private float m_RotationSpeed = 30.0f;

    private Animator m_Animator;
    private float m_RotY = 0.0f;

    private void Start()
    {
        m_Animator = GetComponent<Animator>();
    }

    private void Update()
    {
        if (m_RotationObject != null)
        {
            m_RotY += this.m_RotationSpeed * Time.deltaTime;
            // Wrapping keeps the angle between 0 and 360, so 350 plus 15 becomes 5 and the angle
            // never grows without bound.
            m_RotY = Mathf.Repeat(m_RotY,360.0f);
            m_RotationObject.transform.eulerAngles = new Vector3(0.0f, m_RotY, 0.0f);
        }
    }

    bool _isCharging = default;
    public bool IsCharging => _isCharging;

    public void Charging(bool isCharging)
    {
        // Only a real change reaches the animator, so repeated calls with the same value don't
        // retrigger the animation.
        if (this._isCharging != isCharging)
        {
            this._isCharging = isCharging;
            this.chargeStatus(isCharging);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        OnEnter?.Invoke(id, other);
    }

    private void OnTriggerStay(Collider other)
    {
        OnStay?.Invoke(id, other);
    }

    private void OnTriggerExit(Collider other)
    {
        OnLeave?.Invoke(id, other);
    }

    private void chargeStatus(bool isCharge)
    {
        if (isCharge)
        {
            // The opposite trigger is reset first, so a pending one from a quick toggle cannot
            // play after this one.
            m_Animator.ResetTrigger("charge_off");
            m_Animator.SetTrigger("charge_on");
        }
        else
        {
            m_Animator.ResetTrigger("charge_on");
            m_Animator.SetTrigger("charge_off");
        }
    }
}
