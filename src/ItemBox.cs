using System;
using UnityEngine;

// An item box of the stage: a player's body touching it is reported to the battle's item rule.
public class ItemBox : MonoBehaviour, IItemBox
{
    public int BoxId { get; set; }
    public Transform Transform => transform;
    public Action<IItemBox, Collider> OnEnter { get; set; }

    void OnTriggerEnter(Collider other) => OnEnter?.Invoke(this, other);
}
