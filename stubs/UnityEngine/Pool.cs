// Stand-in for UnityEngine.Pool: pools that hand out and take back instances.
using System;
using System.Collections.Generic;

namespace UnityEngine.Pool
{
    public class ObjectPool<T> where T : class
    {
        private readonly Stack<T> stack = new();
        private readonly Func<T> createFunc;
        private readonly Action<T> actionOnGet, actionOnRelease, actionOnDestroy;

        /// <summary>
        /// collectionCheck, defaultCapacity and maxSize are ignored. Unlike Unity, Release always
        /// checks for a double release, and the pool never destroys items once it holds maxSize.
        /// </summary>
        public ObjectPool(Func<T> createFunc, Action<T> actionOnGet = null, Action<T> actionOnRelease = null, Action<T> actionOnDestroy = null,
            bool collectionCheck = true, int defaultCapacity = 10, int maxSize = 10000)
        {
            this.createFunc = createFunc;
            this.actionOnGet = actionOnGet;
            this.actionOnRelease = actionOnRelease;
            this.actionOnDestroy = actionOnDestroy;
        }

        public T Get()
        {
            var item = stack.Count == 0 ? createFunc() : stack.Pop();
            actionOnGet?.Invoke(item);
            return item;
        }

        public void Release(T element)
        {
            if (stack.Contains(element)) throw new InvalidOperationException("Trying to release an object that has already been released to the pool.");
            actionOnRelease?.Invoke(element);
            stack.Push(element);
        }

        public void Clear()
        {
            foreach (var item in stack) actionOnDestroy?.Invoke(item);
            stack.Clear();
        }
    }

    public static class GenericPool<T> where T : class, new()
    {
        private static readonly ObjectPool<T> pool = new(() => new T());
        public static T Get() => pool.Get();
        public static void Release(T toRelease) => pool.Release(toRelease);
    }

    public static class CollectionPool<TCollection, TItem> where TCollection : class, ICollection<TItem>, new()
    {
        private static readonly ObjectPool<TCollection> pool = new(() => new TCollection(), actionOnRelease: c => c.Clear());
        public static TCollection Get() => pool.Get();
        public static void Release(TCollection toRelease) => pool.Release(toRelease);
    }
}
