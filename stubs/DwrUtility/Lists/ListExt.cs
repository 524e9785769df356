// Stand-in for the DwrUtility library (list helpers), written from its callers in this project.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DwrUtility.Lists
{
    internal static class ListExt
    {
        internal static Dictionary<TKey, TValue> ToDict<T, TKey, TValue>(this IEnumerable<T> source, Func<T, TKey> key, Func<T, TValue> value, bool keepFirst = true, IEqualityComparer<TKey> comparer = null)
        {
            var dict = new Dictionary<TKey, TValue>(comparer);
            foreach (var item in source)
            {
                var k = key(item);
                if (!keepFirst || !dict.ContainsKey(k)) { dict[k] = value(item); }
            }

            return dict;
        }

        internal static List<T> ToDist<T>(this IEnumerable<T> source, Func<T, T, bool> equals)
        {
            var list = new List<T>();
            foreach (var item in source)
            {
                if (!list.Exists(p => equals(p, item))) { list.Add(item); }
            }

            return list;
        }

        internal static void ForBatch<T>(this List<T> source, int size, Action<List<T>, int, int> action)
        {
            for (var start = 0; start < source.Count; start += size)
            {
                var batch = source.Skip(start).Take(size).ToList();
                action(batch, start, start + batch.Count);
            }
        }

        internal static IEnumerable<T> Except<T, TOther, TKey>(this IEnumerable<T> source, IEnumerable<TOther> other, Func<T, TKey> key, Func<TOther, TKey> otherKey)
        {
            var keys = new HashSet<TKey>(other.Select(otherKey));
            return source.Where(p => !keys.Contains(key(p)));
        }

        internal static List<T> Clone<T>(this List<T> source) => new List<T>(source);
    }
}
