/*
 * Declares an obsolete lock handle interface whose active property replaces its obsolete Lock and
 * Unlock methods, plus Release.
 */
using RaltaRix.Editors;
using System;
using UnityEngine;

namespace RaltaRix
{
    [Obsolete("Use MultiLock.Handle directly to avoid GC allocations.")]
    public interface ILockHandle
    {
        bool active { get; set; }
        [Obsolete("Use the 'active' property")]
        public void Lock ();
        [Obsolete("Use the 'active' property")]
        public void Unlock ();
        public void Release ();
    }
}
