/*
 * A stage item box: a settable id, its Transform, and a settable callback that receives the box
 * and a Collider.
 */
using System;
using UnityEngine;

public interface IItemBox
{
    int BoxId { get; set; }
    Transform Transform { get; }
    Action<IItemBox, Collider> OnEnter { get; set; }
}
