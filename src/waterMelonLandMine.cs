/*
 * Places a mine at a position for an owner and hides its solid and breakable colliders until every
 * player who entered its trigger has left. After that, hitting the breakable part calls
 * OnTriggerAttacked. With immediate explosion, the mine damages itself after one second to set
 * that off. While the mine has life, players entering or staying in the trigger are reported to
 * listeners.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WaterMelonLandMine : MonoBehaviour, IWaterMelonLandMine
{
    public int Id { get { return id; } }
    private int id = int.MinValue;
    public int ActEntryNumber { get { return actEntryNumber; } private set { actEntryNumber = value; } }
    private int actEntryNumber = -1;

    /// <summary>
    /// True until the breakable collider takes its hit. After that, enter and stay events are
    /// ignored.
    /// </summary>
    private bool IsEnable => attackableCol.LifePoint > 0;


    public Action<IWaterMelonLandMine, Collider> OnTriggerEnteredPlayer { get; set; }
    public Action<IWaterMelonLandMine> OnTriggerAttacked { get; set; }
    public Action<IWaterMelonLandMine, Collider> OnStay { get; set; }

    [SerializeField]
    private WaterMelonAttackableCollider attackableCol;
    [SerializeField]
    private Collider objCol;
    private List<Collider> enteringPlayerList;
    private Coroutine explodeCoroutine;

    /// <summary>
    /// Init clears older listeners before the new one is added, so a reused mine reports each break
    /// once. The SetActive(true) first also runs OnEnable, which resets the entering-player list.
    /// </summary>
    public void Activate(int id, int actEntryNum, Vector3 position, bool isImmediateExplosion)
    {
        gameObject.SetActive(true);

        attackableCol.gameObject?.SetActive(false);
        objCol.gameObject.SetActive(false);

        this.id = id;

        gameObject.transform.position = position;

        ActEntryNumber = actEntryNum;

        attackableCol.Init();
        attackableCol.OnTriggerDistoract += () =>
        {
            OnTriggerAttacked(this);
        };

        if (explodeCoroutine != null)
        {
            StopCoroutine(explodeCoroutine);
        }

        // Any earlier wait was stopped above, so at most one self-explosion timer runs.
        if (isImmediateExplosion)
        {
            explodeCoroutine = StartCoroutine(CoWaitExplode());
        }
    }

    public void Deativate()
    {
        id = -1;
        actEntryNumber = -1;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// This goes through Damage, so it raises OnTriggerAttacked the same way a player's touch
    /// would.
    /// </summary>
    private IEnumerator CoWaitExplode()
    {
        yield return new WaitForSeconds(1.0f);
        attackableCol?.Damage(999);
        explodeCoroutine = null;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!IsEnable)
        {
            return;
        }

        Debug.Log($"{GetType()} OTE:cId{id} {other.name} {other.tag}");

        if (other.tag == "Player")
        {
            Debug.Log($"{GetType()} is Player");
            OnTriggerEnteredPlayer?.Invoke(this, other);
            enteringPlayerList.Add(other);
        }
    }

    /// <summary>
    /// The colliders turn on only when the last recorded player leaves. A mine nobody entered keeps
    /// them off.
    /// </summary>
    private void OnTriggerExit(Collider other)
    {
        Debug.Log($"{GetType()} OTE:cId{id} {other.name} {other.tag}");

        if (other.tag == "Player")
        {
            Debug.Log($"{GetType()} is Player");
            if (enteringPlayerList.Contains(other))
            {
                enteringPlayerList.Remove(other);
                if (enteringPlayerList.Count <= 0)
                {
                    objCol.gameObject.SetActive(true);
                    attackableCol.gameObject?.SetActive(true);
                }
            }
        }
    }

    private void OnTriggerStay(Collider other)
    {
        if (!IsEnable)
        {
            return;
        }

        if (other.tag == "Player")
        {
            OnStay?.Invoke(this, other);
        }
    }

    /// <summary>
    /// Each activation starts with an empty list and both colliders hidden.
    /// </summary>
    private void OnEnable()
    {
        enteringPlayerList = new List<Collider>();

        objCol.gameObject.SetActive(false);
        attackableCol.gameObject?.SetActive(false);
    }

    private void OnDestroy()
    {
        enteringPlayerList = null;
    }
}
