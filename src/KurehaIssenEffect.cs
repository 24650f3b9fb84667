/*
 * Groups a slash's two hit boxes and its particle effects, switching them on and off together. It
 * reports which hit box a player touched as either a damage effect or a confusion effect. Move
 * slides the whole group along local z while the owner ticks it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using static ChaseGame.GameConstants;

/// <summary>
/// 常に描かれている一閃SEのグループ
/// </summary>
public class KurehaIssenEffect : MonoBehaviour
{
    [SerializeField]
    private KurehaIssenEffectHitBox hitBoxCollider = default;
    [SerializeField]
    private KurehaIssenEffectHitBox confuseHitBoxCollider = default;    //混乱コライダー
    [SerializeField]
    private KurehaIssenParticleEffect[] effectObjs = default;

    public Action<Collider, SkillEffectType> OnTriggerEnteredPlayer { get; set; }

    void Start()
    {
        // Hooked here in Start and unhooked in OnDestroy; both hit boxes start hidden until
        // Activate.
        this.hitBoxCollider.OnTriggerEnteredPlayer += this.OnEnterAtackArea;
        this.confuseHitBoxCollider.OnTriggerEnteredPlayer += this.OnEnterStunArea;

        this.hitBoxCollider.gameObject.SetActive(false);
        this.confuseHitBoxCollider.gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        this.hitBoxCollider.OnTriggerEnteredPlayer -= this.OnEnterAtackArea;
        this.confuseHitBoxCollider.OnTriggerEnteredPlayer -= this.OnEnterStunArea;
    }

    public void Activate()
    {
        // Resets the slide offset so each activation starts at the owner's origin before Move
        // pushes it out.
        this.transform.localPosition = Vector3.zero;
        this.hitBoxCollider.gameObject.SetActive(true);
        this.confuseHitBoxCollider.gameObject.SetActive(true);
        for (int i = 0; i < this.effectObjs.Length; i++)
        {
            this.effectObjs[i].gameObject.SetActive(true);
            this.effectObjs[i].Activate();
        }

		UJKAudio.Play3DSfx("SFX_BTL_006_SKILL2", gameObject);
    }

    public void Deactivate()
    {
        this.transform.localPosition = Vector3.zero;
        this.hitBoxCollider.gameObject.SetActive(false);
        this.confuseHitBoxCollider.gameObject.SetActive(false);
        for (int i = 0; i < this.effectObjs.Length; i++)
        {
            // The particle objects stay active; only their emission and their placement coroutine
            // are stopped.
            this.effectObjs[i].Deactivate();
        }
    }

    public void Move(float distance)
    {
        Vector3 pos = this.transform.localPosition;
        // Only z is replaced, so x and y keep their values.
        pos.z = distance;

        this.transform.localPosition = pos;
    }

    private void OnEnterAtackArea(Collider col)
    {
        this.OnTriggerEnteredPlayer?.Invoke(col, SkillEffectType.AddDamege);
    }

    private void OnEnterStunArea(Collider col)
    {
        this.OnTriggerEnteredPlayer?.Invoke(col
         , SkillEffectType.Confusion);
    }
}
