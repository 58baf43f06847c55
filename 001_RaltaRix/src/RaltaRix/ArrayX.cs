/*
 * Compacts an array in place, moving non-empty elements toward the front while keeping their
 * order.
 */
using System;
using System.Collections.Generic;

namespace RaltaRix
{
    public static class ArrayX
    {
        /// <summary>
        /// Example: [a, null, b, null, c] becomes [a, b, c, null, builder()]. Slot 3 keeps its
        /// original empty value, because only vacated slots get a defaultBuilder value.
        /// </summary>
        public static void Pack<TValue>(this TValue[] array, Func<TValue, bool> emptyCheck = null, Func<TValue> defaultBuilder = null)
        {
            int head = 0;

            for (int i = 0; i < array.Length; i++)
            {
                if (emptyCheck is null && IsDefault(array[i]) || emptyCheck is not null && emptyCheck(array[i]))
                    continue;
                
                if (head != i)
                {
                    array[head] = array[i];
                    array[i] = defaultBuilder != null ? defaultBuilder() : default;
                }
                    
                head++;
            }
        }

        private static bool IsDefault<T>(T value) => EqualityComparer<T>.Default.Equals(value, default(T));
    }
}
