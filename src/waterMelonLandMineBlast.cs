/*
 * Runs a timed blast area at a given position. Activate shows the collider and particles, plays a
 * sound and starts a timer. When the timer ends, it resets Id and hides the blast. Players
 * entering the trigger are reported through OnTriggerEnterPlayer. Exits are not reported.
 */
using ChaseGame;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WaterMelonLandMineBlast : MonoBehaviour, ISkillEffectArea
{
    private const int NonPlayerEntryNumber = -1;

    public Action<ISkillEffectArea, Collider> OnTriggerEnterPlayer { get; set; }
    public Action<ISkillEffectArea, Collider> OnTriggerExitPlayer { get; set; }
    public int ActivatePlayerEntryNumber { get; private set; } = NonPlayerEntryNumber;
    public int Id { get; private set; }
    public GameConstants.SkillType SkillType { get; private set; } = GameConstants.SkillType.Lemon_Skill_3;

    public GameConstants.AreaEffectType EffectType { get; private set; } = GameConstants.AreaEffectType.Attack;

    /// <summary>
    /// The first component is the effect amount handed to listeners through ISkillEffectArea.
    /// </summary>
    public Vector3 EffectValues { get; private set; } = new Vector3(4f, 0f, 0);
    /// <summary>
    /// Set to the full life time on activation and not counted down by this code.
    /// </summary>
    public float LeftTime { get; private set; }

    public Transform Transform => transform;

    [SerializeField]
    private ParticleSystem actParticle;
    [SerializeField]
    private Collider ColObj;

    private Coroutine coroutine;

    public void Init(IGameMainDataStores iGMDS)
    {
        ActivatePlayerEntryNumber = NonPlayerEntryNumber;
    }

    /// <summary>
    /// Reactivating stops the old timer first, so the new lifeTime fully replaces the previous one.
    /// </summary>
    public void Activate(int id, int actEntryNum, Vector3 position, float lifeTime)
    {
        Id = id;
        gameObject.transform.position = position;
        LeftTime = lifeTime;
        ActivatePlayerEntryNumber = actEntryNum;

        if (coroutine != null)
        {
            StopCoroutine(coroutine);
        }

        ColObj?.gameObject.SetActive(true);
        actParticle?.gameObject.SetActive(true);


        coroutine = StartCoroutine(CoAutoFinish(lifeTime));
        UJKAudio.Play3DSfx("SFX_BTL_004_SKILL3", gameObject);
    }

    /// <summary>
    /// Can be called early. It stops the timer but leaves Id and the owner entry number as they
    /// were.
    /// </summary>
    public void Deactivate()
    {
        ColObj?.gameObject.SetActive(false);
        actParticle?.gameObject.SetActive(false);
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
        }
        coroutine = null;
    }

    private IEnumerator CoAutoFinish(float lifeTime)
    {
        // Id is reset when the timer ends, so it holds the id passed to Activate while active.
        yield return new WaitForSeconds(lifeTime);
        Id = -1;
        Deactivate();
    }

    /// <summary>
    /// Only entries are reported, and they are not tracked, so every Player-tagged entry raises the
    /// event.
    /// </summary>
    public void OnTriggerEnter(Collider other)
    {
        Debug.Log($"{GetType()} OTE {other.name} {other.tag}");

        if (other.tag == "Player")
        {
            Debug.Log($"{GetType()} is Player");
            OnTriggerEnterPlayer?.Invoke(this, other);
        }
    }
}
