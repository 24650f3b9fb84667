/*
 * Keeps every registered tips target in order, duplicates included, and remembers the last
 * transform passed to UpdateTarget.
 */
using System.Collections.Generic;
using UnityEngine;

public class BalloonTipsRoot : MonoBehaviour
{
    public List<object> TipsTargets { get; } = new List<object>();
    public Transform Target { get; private set; }

    public void RegisterTipsTarget(object store) => TipsTargets.Add(store);
    public void UpdateTarget(Transform target) => Target = target;
}
