/*
 * Runs a callback only when state first changes: lazy setup guarded by a bool flag, assignment
 * that is skipped when the value is unchanged, and run-once markers.
 */
using System;

namespace RaltaRix
{
    /// <summary>
    /// Utility class for lazy initialisation and change-checked assignment.
    /// </summary>
    public static class UDP
    {
        public static T Get<T> (Func<T> getter,  ref bool condition, Action init)
        {
            if (!condition)
            {
                // The flag is set before init runs, so init runs once per flag. The getter runs on
                // every call, after init.
                condition = true;
                init?.Invoke();
            }
            return getter();
        }

        public static void Set<T> (ref T variable, T value, Action update)
        {
            if(Equals(variable, value))
                return;
            variable = value;
            update?.Invoke();
        }

        public static void Set (ref float variable, float value, Action update)
        {
            // With ==, NaN never equals NaN, so writing NaN over NaN still assigns and calls
            // update.
            if (variable == value)
                return;
            variable = value;
            update?.Invoke();
        }

        public static void Set<T> (Internal.IProxyDirect<T> proxy, T value, Action<T, T> update) where T: class
        {
            // This compares references, not Equals. Update receives the old value and then the new
            // one.
            if (ReferenceEquals(proxy.value, value))
                return;
            var wasValue = proxy.value;
            proxy.value = value;
            update?.Invoke(wasValue, value);
        }

        public static bool Set<T> (ref T variable, T value)
        {
            if(Equals(variable, value))
                return false;
            variable = value;
            return true;
        }

        public static void RunOnce (ref bool marker, Action init)
        {
            if (marker)
                return;
            marker = true;
            init?.Invoke();
        }

        /// <summary>
        /// Returns true only on the first call for a given marker and sets it, so the caller can
        /// guard its own block.
        /// </summary>
        public static bool RunOnce (this ref bool marker)
        {
            if (marker)
                return false;
            marker = true;
            return true;
        }
    }
}
