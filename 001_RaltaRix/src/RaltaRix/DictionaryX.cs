/*
 * Get-or-add and add-or-replace helpers for IDictionary. Each one tests ContainsKey before reading
 * or adding, so it does two lookups and never throws because a key is missing.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace RaltaRix
{
    public static class DictionaryX
    {
        /// <summary>
        /// キーが存在するかチェックし、存在しない場合にcreatorで生成した値を追加する
        /// </summary>
        public static void InitKey<TKey, TValue>(
            this IDictionary<TKey, TValue> dictionary, TKey key, Func<TValue> creator
        )
        {
            // creator runs only when the key is absent, so an existing value is kept and creator
            // is not called for it.
            if (!dictionary.ContainsKey(key))
            {
                dictionary.Add(key, creator());
            }
        }
        public static TValue ForceGet<TKey, TValue>(
            this IDictionary<TKey, TValue> dictionary, TKey key
        )
        {
            if (dictionary.ContainsKey(key))
            {
                return dictionary[key];
            }
            // The missing key is stored with default(TValue), so for reference types a null entry
            // now exists and later ContainsKey checks return true.
            var result = default(TValue);
            dictionary.Add(key, result);
            return result;
        }

        public static TValue ForceGet<TKey, TValue>(
            this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue
        )
        {
            if (dictionary.ContainsKey(key))
            {
                return dictionary[key];
            }
            // defaultValue itself is stored, so a reference-type default ends up shared between
            // the dictionary and the caller.
            dictionary.Add(key, defaultValue);
            return defaultValue;
        }

        public static TValue ForceGet<TKey, TValue>(
            this IDictionary<TKey, TValue> dictionary, TKey key, Func<TValue> creator
        )
        {
            if (dictionary.ContainsKey(key))
            {
                return dictionary[key];
            }
            var value = creator();
            dictionary.Add(key, value);
            return value;
        }

        /// <summary>
        /// Adds or overwrites, then returns the value written so the call can be used inline.
        /// </summary>
        public static TValue ForceSet<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            if (!dictionary.ContainsKey(key))
            {
                dictionary.Add(key, value);
            }
            else
            {
                dictionary[key] = value;
            }

            return value;
        }
    }
}
