/*
 * Shows one wing area at a caster's position for a set time and reports players who enter and
 * leave it. Activate finds the caster's unit by entry number and plays the launch effect there.
 * ActivateArea then moves the area, turns on emission and the hit collider, and restarts a timer
 * coroutine that ends in Deactivate. While the area is live, Player-tagged colliders are sent to
 * the enter and exit callbacks and kept in a list, so Deactivate can send an exit for each one
 * still inside. Init must run before any trigger fires, because it creates that list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static ChaseGame.GameConstants;
using UnityEngine;

public class ChiamoHeavenWingsEffectArea : MonoBehaviour, ISkillEffectArea
{
    /// <summary>
    /// This value is only carried in EffectValues.x for listeners; this class never applies it
    /// itself.
    /// </summary>
    private const float ConsumeDashGaugeValue = 133.2f;
    private const int NonPlayerEntryNumber = -1;

    public Action<ISkillEffectArea, Collider> OnTriggerEnterPlayer { get; set; }

    public Action<ISkillEffectArea, Collider> OnTriggerExitPlayer { get; set; }

    public int Id { get; private set; }
    
    /// <summary>
    /// NonPlayerEntryNumber (-1) means no owner; the data store's Deactivate matches against this
    /// value.
    /// </summary>
    public int ActivatePlayerEntryNumber { get; private set; } = -1;

    public SkillType SkillType { get; } = SkillType.PlayerManual;

    public AreaEffectType EffectType { get; } = AreaEffectType.Skill_Player4;

    public Transform Transform { get { return transform; } }

    public Vector3 EffectValues { get; } = new Vector3(ConsumeDashGaugeValue, 0, 0);

    IGameMainDataStores gameMainDataStores;

    [SerializeField]
    ParticleSystem activateEffect;

    [SerializeField]
    ParticleSystem areaEffect;

    [SerializeField]
    ParticleSystem landingEffect;

    [SerializeField]
    Collider hitCollider;

    /// <summary>
    /// Holds the colliders that entered during the current activation, so Deactivate can send a
    /// matching exit for each.
    /// </summary>
    List<Collider> touchPlayerColliderList;
    /// <summary>
    /// This handle to the running timer lets a new activation cancel the previous one.
    /// </summary>
    Coroutine finish;

    public void Init(IGameMainDataStores iGMDS)
    {
        gameMainDataStores = iGMDS;
        ActivatePlayerEntryNumber = NonPlayerEntryNumber;
        touchPlayerColliderList = new List<Collider>();
    }

    /// <summary>
    /// areaEffect and landingEffect are used here without null checks, so the prefab must assign
    /// both.
    /// </summary>
    public void OnEnable()
    {
        activateEffect?.gameObject.SetActive(false);
        hitCollider?.gameObject.SetActive(false);
        ChangeAreaEffectEmissionState(false);
    }

    public void Activate(int actEntryNumber, float duration)
    {
        var battlePlayerUnitRoot = gameMainDataStores.BattlePlayerUnitRoot;
        // With no unit root, or an entry number out of range below, nothing is shown and no timer
        // starts.
        if (battlePlayerUnitRoot == null)
        {
            return;
        }

        var battlePlayerUnits = battlePlayerUnitRoot.BattlePlayerUnits;
        var battlePlayerUnit = (0 <= actEntryNumber && actEntryNumber < battlePlayerUnits.Length) ? battlePlayerUnits[actEntryNumber] : null;
        if (battlePlayerUnit == null)
        {
            return;
        }

        activateEffect.transform.position = battlePlayerUnit.Rigidbody.position;
        // An effect that is already active is replayed; otherwise it is switched on.
        if (activateEffect.gameObject.activeSelf)
        {
            activateEffect?.Play();
        }
        else
        {
            activateEffect?.gameObject.SetActive(true);
        }
        // ActivateArea turns the landing effect back on within this same call.
        if (landingEffect.gameObject.activeSelf)
        {
            landingEffect?.gameObject.SetActive(false);
        }
        ActivateArea(actEntryNumber, duration, battlePlayerUnit.Rigidbody.position);
    }

    void ActivateArea(int actEntryNumber, float duration, Vector3 spawnPosition)
    {
        // Colliders left in the list from an earlier activation are dropped here without exit
        // callbacks.
        touchPlayerColliderList.Clear();
        ActivatePlayerEntryNumber = actEntryNumber;
        transform.position = spawnPosition;
        ChangeAreaEffectEmissionState(true);
        hitCollider?.gameObject.SetActive(true);
        // A new activation during a live one cancels the old timer, so the area lasts the full new
        // duration from now.
        if (finish != null) StopCoroutine(finish);
        finish = StartCoroutine(coFinish(duration));
    }

    public void Deactivate()
    {
        ChangeAreaEffectEmissionState(false);
        hitCollider?.gameObject.SetActive(false);

        // The list is null when Deactivate runs before Init, as the data store does during setup.
        if (touchPlayerColliderList != null)
        {
            // Each collider still inside gets an exit callback, so listeners can undo what its
            // entry started.
            foreach (var touchPlayer in touchPlayerColliderList)
            {
                OnTriggerExitPlayer?.Invoke(this, touchPlayer);
            }
            touchPlayerColliderList.Clear();
        }
        ActivatePlayerEntryNumber = NonPlayerEntryNumber;
    }

    IEnumerator coFinish(float duration)
    {
        yield return new WaitForSeconds(duration);
        // The handle is cleared first, so it never refers to a finished coroutine.
        finish = null;
        Deactivate();
    }

    public void OnTriggerEnter(Collider other)
    {
        Debug.Log(string.Format("{0} OTE {1} {2}", GetType(), other.name, other.tag));

        // List.Add allows duplicates: a collider that enters twice is listed twice, and each exit
        // removes one copy.
        if (other.tag == "Player")
        {
            Debug.Log(string.Format("{0} is Player", GetType()));
            OnTriggerEnterPlayer?.Invoke(this, other);
            touchPlayerColliderList.Add(other);
        }
    }

    public void OnTriggerExit(Collider other)
    {
        Debug.Log(string.Format("{0} OTE {1} {2}", GetType(), other.name, other.tag));

        // Only colliders recorded on entry produce an exit callback.
        if (other.tag == "Player" && touchPlayerColliderList.Exists(x => x == other))
        {
            Debug.Log(string.Format("{0} is Player", GetType()));
            OnTriggerExitPlayer?.Invoke(this, other);
            touchPlayerColliderList.Remove(other);
        }
    }

    /// <summary>
    /// Area emission and the landing effect are always switched together.
    /// </summary>
    void ChangeAreaEffectEmissionState(bool enable)
    {
        changeEmission(areaEffect, enable);
        landingEffect.gameObject.SetActive(enable);
    }

    /// <summary>
    /// Setting enabled on the emission module changes the particle system itself; only direct
    /// children are updated, not deeper descendants.
    /// </summary>
    void changeEmission(ParticleSystem particle, bool enable)
    {
        var tempModue = particle.emission;
        tempModue.enabled = enable;

        foreach (Transform child in particle.gameObject.transform)
        {
            var childParticle = child.gameObject.GetComponent<ParticleSystem>();
            if (childParticle != null)
            {
                var emission = childParticle.emission;
                emission.enabled = enable;
            }
        }
    }
}
