/*
 * Measures the time between consecutive Update calls in tenths of a millisecond. Each sample goes
 * into a StatisticsValue until Stop freezes sampling and copies the summary into logValue.
 */
using System;
using UnityEngine;

public class FrameTimer : MonoBehaviour
{
    private StatisticsValue counter;
    private DateTime timestamp;
    private bool stop;
    public int current;
    public LogValue logValue;
    public void Clear()
    {
        counter?.Clear();
    }
    public void Stop()
    {
        stop = true;
        logValue.ave = counter.ave;
        logValue.max = counter.max;
        logValue.mod = counter.mod;
        logValue.med = counter.med;
    }
    public void OnEnable()
    {
        counter = new StatisticsValue(100, 5);
        timestamp = DateTime.UtcNow;
    }
    public void OnDisable()
    {
        counter = null;
    }
    private void Update()
    {
        if (stop) { return; }
        var now = DateTime.UtcNow;
        var span = now - timestamp;
        // Ticks are 100 ns, so a 16.7 ms frame is 167,000 ticks; multiplied by 10 and divided by
        // 10,000, that gives 167.
        current = (int)(span.Ticks * 10 / TimeSpan.TicksPerMillisecond);
        counter.Add(current);
        timestamp = now;
    }

}
