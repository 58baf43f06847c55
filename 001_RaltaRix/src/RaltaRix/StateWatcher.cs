/*
 * Polls a getter and keeps its last two values; each Check shifts current into previous, reads
 * anew and records whether they differ.
 */
using System;
using System.Collections.Generic;

namespace RaltaRix
{
    [Obsolete("StateWatcher<T> is deprecated, please use the static Watcher class instead.")]
    public struct StateWatcher<T>
    {
        public T current { get; private set; }
        public T previous { get; private set; }
        public bool changed { get; private set; }
        
        private readonly Func<T> getter;

        public StateWatcher(Func<T> getter)
        {
            this.getter = getter;
            current = default;
            previous = default;
            changed = false;
        }

        /// <summary>
        /// The first Check compares against default(T): a getter returning 0 for an int reports no
        /// change, while 5 reports changed.
        /// </summary>
        public bool Check()
        {
            previous = current;
            current = getter();
            return changed = !EqualityComparer<T>.Default.Equals(current, previous);
        }
    }
}
