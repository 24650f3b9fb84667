/*
 * Collects latency and received-length samples into two StatisticsValue sets. Fix turns the
 * current samples into the LogValue properties, which stay null until Fix is first called.
 */
using System;

public class NetworkingStatisticsEntity : IDisposable
{
    private readonly StatisticsValue latency = new StatisticsValue(1000, 5);
    private readonly StatisticsValue recvLength = new StatisticsValue(1000, 64);

    public LogValue Trafic { get; private set; }
    public LogValue Latency { get; private set; }

    /// <summary>
    /// Ticks become whole milliseconds by integer division: 25000 ticks give 2.
    /// </summary>
    public void AddLatency(long tickTime) => latency.Add((int)(tickTime / TimeSpan.TicksPerMillisecond));
    public void AddRecvLength(int length) => recvLength.Add(length);
    /// <summary>
    /// Clears the length samples as well as the latency ones.
    /// </summary>
    public void ClearLatency() { latency.Clear(); recvLength.Clear(); }

    public void Dispose() => ClearLatency();

    public void Fix()
    {
        Trafic = LogValue.From(recvLength);
        Latency = LogValue.From(latency);
    }
}
