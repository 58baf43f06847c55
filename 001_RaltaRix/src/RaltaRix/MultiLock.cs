/*
 * Reference-counted lock: callers hold Handle values, each an identifier registered in handles,
 * and the lock counts as locked while any identifier sits in locks. onValueChanged fires only when
 * the active set goes from empty to non-empty or back, not on every handle change. Names map to
 * identifiers so separate callers can share one handle. Releasing a handle unregisters it and
 * frees its name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RaltaRix
{
    public class MultiLock
    {
        /// <summary>
        /// A copyable value whose copies all share one identifier and owner, so releasing through
        /// one invalidates the rest.
        /// </summary>
        public readonly struct Handle : ILockHandle
        {
            internal readonly MultiLock multiLock;
            public uint identifier { get; }

            public Handle(MultiLock multiLock, uint identifier)
            {
                this.multiLock = multiLock;
                this.identifier = identifier;
            }

            public bool isValid => multiLock != null && multiLock.handles.Contains(identifier);

            public bool active
            {
                // A default Handle has no owner and reads as inactive; setting it does nothing.
                get => multiLock?.GetHandleState(identifier) ?? false;
                set => Set(value);
            }

            public void Set(bool locked)
            {
                if (locked)
                {
                    multiLock?.ActivateHandle(identifier);
                }
                else
                {
                    multiLock?.DeactivateHandle(identifier);
                }
            }


            [Obsolete("Use the 'active' property")]
            public void Lock() => active = true;
            [Obsolete("Use the 'active' property")]
            public void Unlock() => active = false;
            /// <summary>
            /// As a nested type it can reach the owner's private release; a default Handle does
            /// nothing.
            /// </summary>
            public void Release() => multiLock?.ReleaseHandle(identifier);
        }

        public MultiLock()
        {
        }

        public MultiLock(params Action<bool>[] callbacks)
        {
            foreach (var callback in callbacks)
            {
                onValueChanged += callback;
            }
        }

        private uint next = 0;
        private readonly HashSet<uint> locks = new HashSet<uint>();
        private readonly HashSet<uint> handles = new HashSet<uint>();
        private readonly Dictionary<string, uint> named = new Dictionary<string, uint>();
        public System.Action<bool> onValueChanged;

        public bool locked => locks.Count > 0;

        /// <summary>
        /// Returns the same handle while it is still registered with this lock; otherwise it hands
        /// out a new unnamed handle with a new identifier.
        /// </summary>
        public Handle Reacquire(Handle existing)
        {
            // A default Handle fails the owner test and gets a fresh one.
            return existing.multiLock == this && existing.isValid ? existing : GetLock();
        }

        public Handle GetLock(bool startState = false)
        {
            // Post-increment: the first handle gets 0 and the next gets 1. Identifiers are not
            // reused after release.
            var identifier = next++;
            if (startState)
            {
                locks.Add(identifier);
                // A count of 1 means this handle made the lock go from free to held, the only case
                // that notifies.
                if (locks.Count == 1)
                {
                    onValueChanged?.Invoke(true);
                }
            }
            handles.Add(identifier);
            return new Handle(this, identifier);
        }

        public Handle GetLock(string name, bool startState = false)
        {
            // An existing name returns a handle to the same identifier and ignores startState, so
            // GetLock("a", true) after GetLock("a") leaves it inactive.
            if (named.TryGetValue(name, out var identifier))
            {
                return new Handle(this, identifier);
            }

            var newHandle = GetLock(startState);
            named.Add(name, newHandle.identifier);
            return newHandle;
        }

        public Handle this[string name] => GetLock(name);

        /// <summary>
        /// Empties locks without invoking onValueChanged, even when it was locked; handles stay
        /// registered and can be activated again.
        /// </summary>
        public void ForceRelease()
        {
            locks.Clear();
        }

        private void ActivateHandle(uint identifier)
        {
            // Unknown or already active identifiers are ignored, so activating twice still needs
            // only one deactivation.
            if (!handles.Contains(identifier) || locks.Contains(identifier)) return;
            locks.Add(identifier);
            if (locks.Count == 1)
            {
                onValueChanged?.Invoke(true);
            }
        }

        private void DeactivateHandle(uint identifier)
        {
            if (!handles.Contains(identifier) || !locks.Contains(identifier)) return;
            locks.Remove(identifier);
            if (locks.Count == 0)
            {
                onValueChanged?.Invoke(false);
            }
        }

        private bool GetHandleState(uint identifier)
        {
            return handles.Contains(identifier) && locks.Contains(identifier);
        }

        private void ReleaseHandle(string name)
        {
            if (!named.TryGetValue(name, out var identifier)) return;

            ReleaseHandle(identifier);
            named.Remove(name);
        }

        private void ReleaseHandle(uint identifier)
        {
            if (!handles.Contains(identifier)) return;

            handles.Remove(identifier);
            // A released named handle frees its name, so the next GetLock(name) makes a new one.
            foreach (var pair in named)
            {
                if (pair.Value != identifier) continue;
                named.Remove(pair.Key);
                break;
            }

            // A released handle that was active also leaves locks, and false fires when it was the
            // last one.
            if (!locks.Contains(identifier)) return;

            locks.Remove(identifier);

            if (locks.Count == 0)
            {
                onValueChanged?.Invoke(false);
            }
        }

        /// <summary>
        /// A null MultiLock throws NullReferenceException here rather than converting to false.
        /// </summary>
        public static implicit operator bool(MultiLock multiLock)
        {
            return multiLock.locked;
        }
    }
}
