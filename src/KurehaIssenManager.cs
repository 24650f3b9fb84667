/*
 * One pooled slash. Activate places and turns it and starts a 0.5 second life, and each PastTime
 * call shortens that life and slides the effect outward. Hits from the effect are relayed with
 * this slash given as the source.
 */
using System;
using UnityEngine;

using static ChaseGame.GameConstants;
using Win10actLog;

// クレハの一閃
public class KurehaIssenManager : MonoBehaviour, IKurehaIssenManager
{
    private const float EFFECT_DISTANCE = 25f;
    private const float LIFE_TIME = 0.5f;
    [SerializeField]
    private KurehaIssenEffect kurehaIssenEffect = default;
    private float LeftTime;
    public int Id { get; private set; }
    public int ActEntryNumber { get; private set; }

    public Action<IKurehaIssenManager, Collider, SkillEffectType> OnTriggerEnteredPlayer { get; set; }

    public void Init() {
        this.kurehaIssenEffect.OnTriggerEnteredPlayer += (col, effect) => {
            this.OnTriggerEnteredPlayer?.Invoke(this, col, effect);
        };
        this.gameObject.SetActive(true);
    }

    public float PastTime(float deltaTime) {
        // Clamps at zero instead of going negative. For example, 0.4 left with deltaTime 0.1 gives
        // 0.3, and the effect moves to 25 * (1 - 0.3 / 0.5) = 10.
        this.LeftTime = this.LeftTime < deltaTime ? 0f : this.LeftTime - deltaTime;
        // The slash travels EFFECT_DISTANCE ahead over its life.
        this.kurehaIssenEffect.Move(EFFECT_DISTANCE * (1f - this.LeftTime / LIFE_TIME));
        return this.LeftTime;
    }

    public void Activate(int id, int actEntryNumber, Vector3 position, Vector3 direction)
    {
        this.Id = id;
        this.gameObject.transform.position = position;

        // Yaw from world forward to the given direction about the up axis; only the y Euler angle
        // is replaced.
        float angle = Vector3.SignedAngle(Vector3.forward, direction, Vector3.up);
        Vector3 rot = this.gameObject.transform.localEulerAngles;
        rot.y = angle;
        this.gameObject.transform.localEulerAngles = rot;
        this.LeftTime = LIFE_TIME;
        this.ActEntryNumber = actEntryNumber;
        this.kurehaIssenEffect.Activate();
    }

    public void Deactivate()
    {
        this.kurehaIssenEffect.Deactivate();
    }

    private void Awake()
    {

    }
}
