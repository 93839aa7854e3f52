// Stand-in for the maker's collection helpers.
using System;
using System.Collections.Generic;

namespace Oblatix.ManicTime.Shared.Helpers
{
    public static class EnumerableHelper
    {
        public static IEnumerable<T> Repeat<T>(T item)
        {
            yield return item;
        }

        public static void Each<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items)
                action(item);
        }

        // Lazily splits the sequence into arrays of at most size items.
        public static IEnumerable<T[]> Batch<T>(this IEnumerable<T> items, int size)
        {
            var batch = new List<T>(size);
            foreach (var item in items)
            {
                batch.Add(item);
                if (batch.Count == size)
                {
                    yield return batch.ToArray();
                    batch.Clear();
                }
            }

            if (batch.Count > 0)
                yield return batch.ToArray();
        }

        public static TValue GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
        {
            return dictionary.TryGetValue(key, out var value) ? value : default(TValue);
        }
    }
}
