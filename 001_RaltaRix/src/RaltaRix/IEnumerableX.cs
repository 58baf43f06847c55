/*
 * Runs an action on each item of a sequence; a null action still enumerates the sequence but does
 * nothing with the items.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace RaltaRix
{
    public static class IEnumerableX
    {
        public static void ForEach<TValue>(this IEnumerable<TValue> list, Action<TValue> functor)
        {
            foreach (var item in list)
            {
                functor?.Invoke(item);
            }
        }
    }
}
