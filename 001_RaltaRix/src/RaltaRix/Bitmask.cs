/*
 * Bit-set helpers for ints, uints and enums: testing, setting, clearing and combining flags. The
 * enum overloads reinterpret values through UnsafeUtility or boxing, so they need four-byte enums
 * and throw for others. Set, Build and Toggle reuse those checks.
 */
using UnityEngine;
using System;
using Unity.Collections.LowLevel.Unsafe;

namespace RaltaRix
{
    public static class Bitmask
    {
        public const int NONE = 0;
        public const int ALL = ~0;

        /// <summary>
        /// True when any bit of flag is in mask, not all of them: IsSet(0b0101, 0b0110) is true
        /// through 0b0100. An empty flag counts as set.
        /// </summary>
        public static bool IsSet(int mask, int flag)
        {
            return flag == NONE || (mask & flag) != 0;
        }

        public static bool IsSet(uint mask, uint flag)
        {
            return flag == 0 || (mask & flag) != 0;
        }

        public static bool IsSet<T>(this T mask, T flag) where T : struct, Enum
        {
            // Only four-byte enums pass, uint-backed ones included.
            if (UnsafeUtility.SizeOf<T>() != UnsafeUtility.SizeOf<int>())
            {
                throw new Exception("Enum type mismatch: Bitmask.IsSet<> can only handle int enums");
            }

            var m = UnsafeUtility.EnumToInt(mask);
            var f = UnsafeUtility.EnumToInt(flag);
            return f == NONE || (m & f) != 0;
        }

        public static long AsLong<TEnum>(this TEnum enumValue) where TEnum : unmanaged, Enum
        {
            long value;
            // A byte-sized enum reads as unsigned, so an sbyte value of -1 returns 255; wider
            // enums read as signed.
            if (UnsafeUtility.SizeOf<TEnum>() == UnsafeUtility.SizeOf<byte>())
            {
                value = UnsafeUtility.As<TEnum, byte>(ref enumValue);
            }
            else if (UnsafeUtility.SizeOf<TEnum>() == UnsafeUtility.SizeOf<short>())
            {
                value = UnsafeUtility.As<TEnum, short>(ref enumValue);
            }
            else if (UnsafeUtility.SizeOf<TEnum>() == UnsafeUtility.SizeOf<int>())
            {
                value = UnsafeUtility.As<TEnum, int>(ref enumValue);
            }
            else if (UnsafeUtility.SizeOf<TEnum>() == UnsafeUtility.SizeOf<long>())
            {
                value = UnsafeUtility.As<TEnum, long>(ref enumValue);
            }
            else
            {
                throw new Exception("type mismatch");
            }

            return value;
        }

        public static void Toggle<T>(this ref T mask, T flag, bool state) where T : struct, Enum
        {
            if (state)
            {
                mask.Set(flag);
            }
            else
            {
                mask.Unset(flag);
            }
        }

        public static void Set<T>(this ref T mask, T flag) where T : struct, Enum
        {
            if (UnsafeUtility.SizeOf<T>() != UnsafeUtility.SizeOf<int>())
            {
                throw new Exception("type mismatch");
            }

            // The ref receiver writes the OR back into the caller's variable, so mask must be a
            // variable, not a property.
            var m = UnsafeUtility.EnumToInt(mask);
            var f = UnsafeUtility.EnumToInt(flag);
            var n = m | f;
            mask = UnsafeUtility.As<int, T>(ref n);
        }

        public static int Set(int mask, int flag)
        {
            return mask | flag;
        }

        public static void Unset<T>(this ref T mask, T flag) where T : struct
        {
            // These unboxing casts need T to be int or an int-backed enum and throw
            // InvalidCastException otherwise. Example: 0b0110 with 0b0011 cleared gives 0b0100.
            var m = (int) (object) mask;
            var f = (int) (object) flag;
            mask = (T) (object) (m & ~f);
        }

        public static int Unset(int mask, int flag)
        {
            return mask & ~flag;
        }

        public static T Build<T>(params T[] flags) where T : struct, Enum
        {
            // Starts from zero, so an empty argument list yields no flags.
            T mask = default;
            foreach (var flag in flags)
            {
                mask.Set(flag);
            }

            return mask;
        }

        public static int Build(params int[] flags)
        {
            var mask = NONE;
            foreach (var flag in flags)
            {
                mask |= flag;
            }

            return mask;
        }

        public static T AllFlags<T>() where T : struct
        {
            // Unboxing ALL needs T to be int or an int-backed enum.
            return (T) (object) ALL;
        }

        public static int IndexOf<TEnum>(TEnum state) where TEnum : Enum
        {
            // Position within Enum.GetValues, which sorts by binary value rather than declaration
            // order; -1 when nothing matches.
            var values = Enum.GetValues(typeof(TEnum));

            var count = 0;
            foreach (var val in values)
            {
                if (Equals(state, val))
                {
                    return count;
                }

                count++;
            }

            return -1;
        }
    }
}
