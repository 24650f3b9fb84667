/*
 * Runs one pooled warning-then-strike area on a timed sequence. Activate places and orients it,
 * hides its parts and restarts CoSpawn. CoSpawn shows the warning and calls the start callback,
 * then turns on the CPU collider, then calls the end callback and turns on the damaging collider
 * and particles. Shortly after that it deactivates and later hides the visuals. Player colliders
 * entering and leaving the trigger are reported to listeners and tracked in a list.
 */
using ChaseGame;
using ChaseGame.Datas.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class TsubakiInvide : MonoBehaviour, ISkillEffectArea
{
    private const int NonPlayerEntryNumber = -1;

    public Action<ISkillEffectArea, Collider> OnTriggerEnterPlayer { get; set; }
    public Action<ISkillEffectArea, Collider> OnTriggerExitPlayer { get; set; }
    /// <summary>
    /// Holds -1 when idle. The data store uses this to find which slot an actor started.
    /// </summary>
    public int ActivatePlayerEntryNumber { get; private set; } = NonPlayerEntryNumber;
    public int TargetPlayerEntryNumber { get; private set; } = NonPlayerEntryNumber;
    public int Id { get; private set; }

    public GameConstants.SkillType SkillType { get; } = GameConstants.SkillType.Mei_Skill_2;

    public GameConstants.AreaEffectType EffectType { get; } = GameConstants.AreaEffectType.Attack;

    /// <summary>
    /// The first component is the effect amount handed to listeners through ISkillEffectArea.
    /// </summary>
    public Vector3 EffectValues { get; } = new Vector3(1.5f, 0f, 0f);

    public Transform Transform => transform;
    
    Coroutine flowCoroutine;
    List<Collider> touchPlayerColliderList;


    [SerializeField]
    private GameObject OmenObj;
    [SerializeField]
    private ParticleSystem actParticle;
    [SerializeField]
    private Collider CpuControl;
    [SerializeField]
    private Collider ColObj;

    /// <summary>
    /// With zero, the first wait ends on the next frame, so the warning appears almost at once.
    /// </summary>
    private const float ACTIVE_OMEN_AREA_TIME = 0;
    private const float ACTIVE_EFFECT_AREA_TIME = 0.8f;
    private const float DURATION_TIME = 0.15f;
    private const float CPU_JUMP_TIMING = 0.3f;

    /// <summary>
    /// Kept so Deactivate can close a warning that started but whose end callback has not run yet.
    /// </summary>
    Action<int> endOmenEvent;


    public void Init(IGameMainDataStores iGMDS)
    {
        ActivatePlayerEntryNumber = NonPlayerEntryNumber;
        touchPlayerColliderList = new List<Collider>();
    }

    public void OnEnable()
    {
        OmenObj?.gameObject.SetActive(false);

        CpuControl?.gameObject.SetActive(false);
        ColObj?.gameObject.SetActive(false);

        actParticle?.gameObject.SetActive(false);
    }

    /// <summary>
    /// A running sequence is stopped before the new one starts, so reusing a slot restarts its
    /// timeline. An unfinished warning's end callback is not called on that path.
    /// </summary>
    public void Activate(int id, int actEntryNumber, int targetEntryNumber, Vector3 spawnPosition, Vector3 spawnDirection, Action<int> startOmen = null, Action<int> endOmen = null)
    {
        Id = id;
        ActivatePlayerEntryNumber = actEntryNumber;
        TargetPlayerEntryNumber = targetEntryNumber;


        transform.position = spawnPosition;
        transform.localEulerAngles = spawnDirection;

        OmenObj?.gameObject.SetActive(false);
        CpuControl?.gameObject.SetActive(false);
        ColObj?.gameObject.SetActive(false);
        actParticle?.gameObject.SetActive(false);

        if (flowCoroutine != null)
        {
            StopCoroutine(flowCoroutine);
        }

        UJKAudio.Play3DSfx("SFX_BTL_012_SKILL2", gameObject);
        flowCoroutine = StartCoroutine(CoSpawn(startOmen, endOmen));
    }

    /// <summary>
    /// The end-warning callback fires only while a sequence is running and the callback is still
    /// stored. The warning object and particles are not hidden here.
    /// </summary>
    public void Deactivate()
    {
        if (flowCoroutine != null)
        {
            endOmenEvent?.Invoke(TargetPlayerEntryNumber);
            StopCoroutine(flowCoroutine);
            flowCoroutine = null;
        }
        CpuControl?.gameObject.SetActive(false);
        ColObj?.gameObject.SetActive(false);

        ActivatePlayerEntryNumber = NonPlayerEntryNumber;
        TargetPlayerEntryNumber = NonPlayerEntryNumber;
    }

    private void ActivateArea()
    {
        CpuControl?.gameObject.SetActive(false);
        ColObj?.gameObject.SetActive(true);

        actParticle?.gameObject.SetActive(true);
    }

    /// <summary>
    /// The timeline from activation runs as follows. The warning shows at about 0 s, the CPU
    /// collider at 0.5 s, and the warning ends and the strike area opens at 0.8 s. The area closes
    /// at 0.95 s and the visuals hide at 2.05 s.
    /// </summary>
    private IEnumerator CoSpawn(Action<int> startOmen, Action<int> endOmen)
    {
        yield return new WaitForSeconds(ACTIVE_OMEN_AREA_TIME);
        OmenObj?.gameObject.SetActive(true);

        startOmen?.Invoke(TargetPlayerEntryNumber);
        endOmenEvent = endOmen;

        yield return new WaitForSeconds(0.5f);
        CpuControl?.gameObject.SetActive(true);
        yield return new WaitForSeconds(CPU_JUMP_TIMING);

        // The callback is cleared after use, so a later Deactivate cannot report the same warning
        // end twice.
        endOmenEvent?.Invoke(TargetPlayerEntryNumber);
        endOmenEvent = null;

        ActivateArea();

        yield return new WaitForSeconds(DURATION_TIME);
        // flowCoroutine is cleared first, so Deactivate does not stop this coroutine and a later
        // Activate cannot stop this tail; it hides the warning and particles 1.1 s later.
        flowCoroutine = null;
        Deactivate();

        yield return new WaitForSeconds(1.1f);
        OmenObj?.gameObject.SetActive(false);
        actParticle?.gameObject.SetActive(false);
        flowCoroutine = null;
    }

    /// <summary>
    /// Players are recorded so that OnTriggerExit reports only players that entered.
    /// </summary>
    public void OnTriggerEnter(Collider other)
    {
        Debug.Log($"{GetType()} OTE {other.name} {other.tag}");

        if (other.tag == "Player")
        {
            Debug.Log($"{GetType()} is Player");
            OnTriggerEnterPlayer?.Invoke(this, other);
            touchPlayerColliderList.Add(other);
        }
    }

    /// <summary>
    /// An exit is passed on only for a collider seen entering, and one matching entry is removed.
    /// </summary>
    public void OnTriggerExit(Collider other)
    {
        Debug.Log($"{GetType()} OTE {other.name} {other.tag}");

        if (other.tag == "Player" &&
                touchPlayerColliderList.Exists(x => x == other))
        {
            Debug.Log($"{GetType()} is Player");
            OnTriggerExitPlayer?.Invoke(this, other);
            touchPlayerColliderList.Remove(other);
        }
    }
}
