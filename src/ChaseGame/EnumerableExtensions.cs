/*
 * Small LINQ-style helpers: a two-item sequence from a tuple, pairing items with their index, and
 * finding the index of the first match.
 */
using System;
using System.Collections.Generic;

namespace ChaseGame
{
    public static class EnumerableExtensions
    {
        public static IEnumerable<T> Generate<T>(this (T, T) pair)
        {
            yield return pair.Item1;
            yield return pair.Item2;
        }

        /// <summary>
        /// Indexes start at 0 and are produced lazily while the caller iterates.
        /// </summary>
        public static IEnumerable<(int, T)> Enumerate<T>(this IEnumerable<T> source)
        {
            int index = 0;
            foreach (var item in source)
            {
                yield return (index++, item);
            }
        }

        /// <summary>
        /// Gives null rather than -1 when nothing matches, including for an empty source. Example:
        /// {5,8,9} with x &gt; 6 gives 1.
        /// </summary>
        public static int? FindFirstIndex<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            int index = 0;
            foreach (var item in source)
            {
                if (predicate(item))
                {
                    return index;
                }
                index++;
            }
            return null;
        }
    }
}
