/*
 * Snapshots every IOCounter kind on Awake, so getIOCount reports how far a counter has moved since
 * this component woke. EndAndSave stamps EndTime and logs the start-to-end span.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UJKIOCount : MonoBehaviour
{
    readonly Dictionary<IOCounter.Kind, int> m_StartCounts = new Dictionary<IOCounter.Kind, int>();

    public DateTime StartTime { get; private set; }
    public DateTime EndTime { get; private set; }

    void Awake()
    {
        StartTime = DateTime.Now;
        foreach (IOCounter.Kind kind in Enum.GetValues(typeof(IOCounter.Kind)))
        {
            m_StartCounts[kind] = IOCounter.Get(kind);
        }
    }

    /// <summary>
    /// A kind missing from the snapshot counts from zero. For example, a start of 40 and a current
    /// count of 55 give 15.
    /// </summary>
    public int getIOCount(IOCounter.Kind kind) => IOCounter.Get(kind) - (m_StartCounts.TryGetValue(kind, out var start) ? start : 0);

    public void EndAndSave()
    {
        EndTime = DateTime.Now;
        Debug.Log($"UJKIOCount {StartTime:yyyy-MM-dd HH:mm:ss} - {EndTime:yyyy-MM-dd HH:mm:ss}");
    }
}
