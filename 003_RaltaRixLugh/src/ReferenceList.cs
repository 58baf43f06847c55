/*
 * The same forwarding wrapper over a List<T> as SubAssetsList, but its field is serialized by
 * managed reference. So T may be any class or interface, and each element is saved with its
 * concrete type rather than as an object reference.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace RaltaRix.Lugh
{
    /// <summary>
    /// Serializable list of references of any type implementing T, each element keeping its own
    /// concrete type.
    /// </summary>
    [Serializable]
    public class ReferenceList<T> : IList<T>, IReadOnlyList<T> where T : class
    {
        /// <summary>
        /// Unity's SerializeReference does not take UnityEngine.Object instances, and one instance
        /// placed in two slots stays shared after loading.
        /// </summary>
        [SerializeReference] List<T> items = new List<T>();

        public T this[int index] { get => items[index]; set => items[index] = value; }
        public int Count => items.Count;
        public bool IsReadOnly => false;
        public void Add(T item) => items.Add(item);
        public void Clear() => items.Clear();
        public bool Contains(T item) => items.Contains(item);
        public void CopyTo(T[] array, int arrayIndex) => items.CopyTo(array, arrayIndex);
        public int IndexOf(T item) => items.IndexOf(item);
        public void Insert(int index, T item) => items.Insert(index, item);
        public bool Remove(T item) => items.Remove(item);
        public void RemoveAt(int index) => items.RemoveAt(index);
        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
