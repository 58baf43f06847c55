/*
 * Stores a list of interface-typed items as a Unity-serialized list of container objects, one per
 * item, and exposes it through IList and IReadOnlyList by reading and writing each container's
 * value. Adding or inserting creates a fresh container with new and sets its value; removal drops
 * the container at the matched index. Enumeration returns INonAllocEnumerator, a struct that walks
 * the same container list and unwraps each value as it advances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RaltaRix.Internal
{
    public interface IProxyDirect<T> where T : class
    {
        public T value
        {
            get;
            set;
        }
    }

    [Serializable]
    public abstract class IProxyInternal
    {
        [SerializeField]
        protected UnityEngine.Object unityBackend;
        protected bool isPocoBacked = false;
    }

    [Serializable]
    public class IProxyInnerList<TInterface, TContainer> :
        IList<TInterface>, IReadOnlyList<TInterface>
        where TInterface : class
        where TContainer : IProxy<TInterface, TContainer>, new()
    {
        [SerializeField]
        protected List<TContainer> iProxyInnerContainer = new List<TContainer>();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            => this.GetEnumerator();

        public IEnumerator<TInterface> GetEnumerator()
        {
            // The struct is boxed here because the return type is an interface; it reads the live
            // container list at each step.
            return new INonAllocEnumerator<TInterface, TContainer>(iProxyInnerContainer);
        }

        public void Add(TInterface item)
        {
            iProxyInnerContainer.Add(new TContainer { value = item});
        }

        public void Clear()
        {
            iProxyInnerContainer.Clear();
        }

        public bool Contains(TInterface item)
        {
            // Matching is by reference, since IndexOf compares with ==, which for a
            // class-constrained type parameter is reference equality.
            return IndexOf(item) != -1;
        }

        public void CopyTo(TInterface[] array, int arrayIndex)
        {
            if (array == null)
                throw new ArgumentNullException(nameof(array), "array is null");

            if (arrayIndex < 0)
                throw new ArgumentOutOfRangeException(nameof(arrayIndex), "arrayIndex is less than 0");
            
            // Example: 3 items into an array of length 5 from index 3 leave room for 2, so this
            // throws.
            if (this.iProxyInnerContainer.Count > array.Length - arrayIndex)
                throw new ArgumentException("The number of elements in the source ICollection<T> is greater than the available space from arrayIndex to the end of the destination array");
 
            for (var i = 0; i < this.iProxyInnerContainer.Count; ++i)
            {
                array[arrayIndex + i] = this.iProxyInnerContainer[i].value;
            }
        }

        public bool Remove(TInterface item)
        {
            // Only the first container holding the item is removed; later duplicates stay.
            var index = IndexOf(item);
            if (index < 0)
                return false;

            iProxyInnerContainer.RemoveAt(index);

            return true;
        }

        public int Count => iProxyInnerContainer.Count;

        public bool IsReadOnly => false;

        public int IndexOf(TInterface item)
        {
            for (var i = 0; i < iProxyInnerContainer.Count; ++i)
            {
                // Returns the first match; a null item matches the first container whose value is
                // null.
                if (iProxyInnerContainer[i].value == item)
                    return i;
            }

            return -1;
        }

        public void Insert(int index, TInterface item)
        {
            iProxyInnerContainer.Insert(index, new TContainer { value = item});
        }

        public void RemoveAt(int index)
        {
            iProxyInnerContainer.RemoveAt(index);
        }

        public TInterface this[int index]
        {
            get => iProxyInnerContainer[index].value;
            // Replaces the value inside the existing container rather than the container itself.
            set => iProxyInnerContainer[index].value = value;
        }

        int IReadOnlyCollection<TInterface>.Count => this.iProxyInnerContainer.Count;

        TInterface IReadOnlyList<TInterface>.this[int index] => this.iProxyInnerContainer[index].value;
    }

    /// <summary>
    /// Walks an IList of containers without the allocation of a yield iterator, unwrapping each
    /// container's value; index runs from 0 to Count, and Count + 1 marks that the end was reached.
    /// </summary>
    public struct INonAllocEnumerator<TInner, TOuter>
        : IEnumerator<TInner>
        where TInner : class
        where TOuter : IProxy<TInner, TOuter>, new()
    {
        private readonly IList<TOuter> list;

        // Index of next item.
        private int index;

        // Current item.
        private TInner current;

        // Cannot be instantiated outside this assembly.
        internal INonAllocEnumerator(IList<TOuter> list)
        {
            this.list = list;

            index = 0;

            current = default;
        }

        // Dispose of the INonAllocEnumerator.
        public void Dispose()
        {
            // nothing to do, just allows switch over to structs easier
        }

        // Advance to the next item.
        public bool MoveNext()
        {
            // use it directly, fast and easy.
            if ((uint)index < (uint)list.Count)
            {
                current = list[index].value;
                index = index + 1;
                return true;
            }
            else
            {
                // move last to end, and clear current.
                return MoveNextRare();
            }
        }

        // Rare slow path.
        private bool MoveNextRare()
        {
            // Count + 1 is what the non-generic Current checks in order to throw after enumeration
            // ended.
            index = list.Count + 1;
            current = default;
            return false;
        }

        // Get the current item.
        public TInner Current => current;

        object System.Collections.IEnumerator.Current
        {
            get
            {
                // Only the past-end state throws; before the first MoveNext this returns the
                // default value.
                if (index == list.Count + 1)
                    throw new InvalidOperationException();

                return Current;
            }
        }

        // Reset the INonAllocEnumerator.
        void System.Collections.IEnumerator.Reset()
        {
            index = 0;
            current = default;
        }
    }
}
