/*
 * Stores delegates under an owner and a string key so the same instance can be fetched again
 * later. Each owner's inner dictionary is taken from Unity's CollectionPool and released back once
 * its last key is removed.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Pool;

namespace RaltaRix.Lugh
{
    public static class LambdaCache
    {
        private static readonly Dictionary<object, Dictionary<string, object>> cache
            = new Dictionary<object, Dictionary<string, object>>();
        
        public static Action<T> Record<T>(object owner, string key, Action<T> lambda) where T: class
        {
            cache.InitKey(owner, CreateCache);
            // A key already recorded for this owner makes Add throw.
            cache[owner].Add(key, lambda);
            return lambda;
        }

        private static Dictionary<string, object> CreateCache()
        {
            return CollectionPool<Dictionary<string, object>, KeyValuePair<string, object>>.Get();
        }

        public static Action<T> Remove<T>(object owner, string key) where T: class
        {
            // An unknown owner or key throws; a stored delegate of another type gives null but is
            // still removed.
            var action = cache[owner][key] as Action<T>;
            cache[owner].Remove(key);
            if (cache[owner].Count == 0)
            {
                var c = cache[owner];
                cache.Remove(owner);
                CollectionPool<Dictionary<string, object>, KeyValuePair<string, object>>.Release(c);
            }

            return action;
        }
    }
}
