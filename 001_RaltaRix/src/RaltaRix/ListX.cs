/*
 * Extension helpers for editing lists in place: removing by predicate, replacing contents, adding
 * without duplicates, toggling membership, padding, and iterating with an index. Each method reads
 * or changes the caller's list directly through IList or IReadOnlyList, so every holder of that
 * list sees the result.
 */
using System;
using System.Collections.Generic;

namespace RaltaRix
{
    public static class ListX
    {
        #region iterators
        public static void ForEach<TValue>(this IReadOnlyList<TValue> list, Action<TValue, int> filter)
        {
            for (var i = 0; i < list.Count; i++)
                filter(list[i], i);
        }
        #endregion

        #region IList
        /// <summary>
        /// Walks from the end so that RemoveAt only shifts elements already visited; a forward walk
        /// would skip the element after each removal. Returns true if at least one element was
        /// removed.
        /// </summary>
        public static bool Purge<TValue>(this IList<TValue> list, Func<TValue, bool> filter)
        {
            var changed = false;

            for (var i = list.Count - 1; i >= 0; i--)
            {
                if (filter(list[i]))
                {
                    changed = true;
                    list.RemoveAt(i);
                }
            }
                

            return changed;
        }

        public static void ForceFill<TValue>(this IList<TValue> list, IEnumerable<TValue> values)
        {
            list.Clear();

            foreach (var value in values)
                list.Add(value);
        }

        public static bool AddUnique<TValue>(this IList<TValue> list, TValue value)
        {
            if (list.Contains(value)) return false;

            list.Add(value);
            return true;
        }

        public static void AddRangeUnique<TValue>(this IList<TValue> list, IEnumerable<TValue> values) => values.ForEach(v => list.AddUnique(v));

        /// <summary>
        /// Makes the value's membership match present and reports whether the list changed. Remove
        /// drops only the first equal element, so duplicates already in the list survive a removal.
        /// </summary>
        public static bool Set<TValue>(this IList<TValue> list, TValue value, bool present)
        {
            if (!present && list.Contains(value))
            {
                list.Remove(value);
                return true;
            }

            if (present && !list.Contains(value))
            {
                list.Add(value);
                return true;
            }

            return false;
        }

        public static int IndexOf<T>(this IReadOnlyList<T> list, T element)
        {
            for (var i = 0; i < list.Count; i++)
                if (Equals(list[i], element))
                    return i;

            return -1;
        }

        /// <summary>
        /// Pads with value until Count equals size; a list already at or above size is left
        /// unchanged, never truncated.
        /// </summary>
        public static void Extend<TValue>(this IList<TValue> list, int size, TValue value)
        {
            for (var i = list.Count; i < size; i++)
                list.Add(value);
        }

        public static bool RemoveFirst<TValue>(this IList<TValue> list, Func<TValue, bool> condition)
        {
            for (var i = 0; i < list.Count; i++)
            {
                if (!condition(list[i])) continue;

                list.RemoveAt(i);
                return true;
            }
            return false;
        }
        #endregion
    }
}
