/*
 * Enum utilities: value and name lists with optional caller-held caches, parsing with or without a
 * fallback, lowercase and cached ToString text, and a random member. The ignoreZero filters unbox
 * or cast to int, so they assume an int-backed enum.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RaltaRix
{
    public static class EnumX
    {
        /// <summary>
        /// The ref cache is filled on the first call only; later calls return it as is, even if
        /// ignoreZero differs.
        /// </summary>
        public static List<T> EnumValues<T>(ref List<T> cache, bool ignoreZero = false)
            => (cache ??= EnumValues<T>(ignoreZero).ToList());

        public static T[] EnumValues<T>(ref T[] cache, bool ignoreZero = false)
            => (cache ??= EnumValues<T>(ignoreZero));

        /// <summary>
        /// The (int)(object)x unboxing throws InvalidCastException for enums not backed by int, but
        /// only when ignoreZero is true, because || short-circuits.
        /// </summary>
        public static T[] EnumValues<T>(bool ignoreZero = false)
            => Enum.GetValues(typeof(T)).Cast<T>().Where(x => !ignoreZero || (int)(object)x != 0).ToArray();


        public static List<string> EnumNames<T>(ref List<string> cache, bool ignoreZero = false)
            => (cache ??= EnumNames<T>(ignoreZero).ToList());

        public static string[] EnumNames<T>(ref string[] cache, bool ignoreZero = false)
            => (cache ??= EnumNames<T>(ignoreZero));

        /// <summary>
        /// Each name is parsed back to its value to test for zero, so alias names that share a
        /// value are kept or dropped together.
        /// </summary>
        public static string[] EnumNames<T>(bool ignoreZero = false)
            => Enum.GetNames(typeof(T)).Where(x => !ignoreZero || (int)Enum.Parse(typeof(T), x) != 0).ToArray();

        public static T Parse<T>(string value) where T : Enum => (T)Enum.Parse(typeof(T), value);

        /// <summary>
        /// TryParse also accepts numeric strings, so "5" yields (T)5 even when no member has that
        /// value; any string it can't parse returns defaultVal.
        /// </summary>
        public static T Parse<T>(string value, T defaultVal) where T : struct, Enum
            => Enum.TryParse(value, out T result) ? result : defaultVal;

        public static T AsEnum<T>(this string value) where T : Enum => (T)Enum.Parse(typeof(T), value);

        public static T AsEnum<T>(this string value, T defaultVal) where T : struct, Enum
            => Enum.TryParse(value, out T result) ? result : defaultVal;


        public static string ToLower<T>(this T value) where T : Enum => value.ToString().ToLowerInvariant();

        public static T Random<T>() where T : Enum
        {
            var valueArray = Enum.GetValues(typeof(T));
            // Range's int upper bound is exclusive, so each index from 0 to Length-1 can be drawn.
            var index = UnityEngine.Random.Range(0, valueArray.Length);
            return (T)valueArray.GetValue(index);
        }

        /// <summary>
        /// Keys are boxed Enum values, whose equality compares both type and value, so different
        /// enum types don't collide. Entries are never removed.
        /// </summary>
        private static readonly ConcurrentDictionary<Enum, string> enumCache = new();
        public static string ToCachedString<T>(this T value) where T : Enum
            => enumCache.GetOrAdd((Enum)value, v => v.ToString());
    }
}
