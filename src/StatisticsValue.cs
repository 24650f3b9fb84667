/*
 * Keeps a sliding window of the last capacity integers and reports their mean, maximum, median and
 * a binned mode; each of these is 0 when the window is empty.
 */
using System.Collections.Generic;
using System.Linq;

public class StatisticsValue
{
    readonly int m_Capacity;
    readonly int m_Bin;
    readonly Queue<int> m_Values = new Queue<int>();

    public StatisticsValue(int capacity, int bin)
    {
        m_Capacity = capacity;
        m_Bin = bin;
    }

    public void Add(int value)
    {
        m_Values.Enqueue(value);
        // Add drops the oldest values until the count fits, so with capacity 3, adding 1, 2, 3, 4
        // leaves 2, 3, 4.
        while (m_Values.Count > m_Capacity)
        {
            m_Values.Dequeue();
        }
    }

    public void Clear() => m_Values.Clear();

    public int ave => m_Values.Count == 0 ? 0 : (int)m_Values.Average();
    public int max => m_Values.Count == 0 ? 0 : m_Values.Max();
    /// <summary>
    /// Values are grouped into bins of width m_Bin and the fullest bin wins, with ties going to the
    /// lowest bin; with bin 10, the values 12, 15, 27 give 10.
    /// </summary>
    public int mod => m_Values.Count == 0 ? 0 : m_Values.GroupBy(v => v / m_Bin).OrderByDescending(g => g.Count()).ThenBy(g => g.Key).First().Key * m_Bin;
    public int med => m_Values.Count == 0 ? 0 : m_Values.OrderBy(v => v).ElementAt(m_Values.Count / 2);
}
