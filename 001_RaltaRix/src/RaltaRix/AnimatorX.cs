/*
 * Extension methods on Unity's Animator that read or write a parameter only when the animator's
 * controller declares it; otherwise they do nothing or return the caller's default. Each string
 * name is turned into a hash once, through a shared name-to-hash cache. Each animator's parameter
 * hashes are also cached, in static sets, the first time any Safe call queries that animator.
 * Every Safe getter and setter goes through HasParameter, which fills the cache first. The caches
 * persist until Clear runs, and a cached animator is only re-read through RefreshParameterCache.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RaltaRix
{
    public static class AnimatorX
    {
        /// <summary>
        /// Animators whose parameters have been read; membership means parameters holds a set for
        /// that animator.
        /// </summary>
        private static readonly HashSet<Animator> animators = new HashSet<Animator>();
        /// <summary>
        /// Name-to-hash cache, filled by GetHash on a miss and by CacheAnimator with each
        /// controller parameter name.
        /// </summary>
        private static readonly Dictionary<string, int> names = new Dictionary<string, int>();
        /// <summary>
        /// Per animator, the name hashes of every parameter its controller declared when last
        /// cached.
        /// </summary>
        private static readonly Dictionary<Animator, HashSet<int>> parameters = new Dictionary<Animator, HashSet<int>>();

        /// <summary>
        /// Empties all three caches, so the next query on any animator reads its parameters again.
        /// </summary>
        public static void Clear()
        {
            animators.Clear();
            names.Clear();
            parameters.Clear();
        }

        /// <summary>
        /// Re-reads the parameters even if the animator is already cached, so a controller swap is
        /// picked up; it still does nothing for a null or inactive animator.
        /// </summary>
        public static void RefreshParameterCache(this Animator animator) => CacheAnimator(animator, true);
        private static int GetHash(string name)
        {
            if (names.TryGetValue(name, out int hash)) return hash;
            hash = Animator.StringToHash(name);
            names.Add(name, hash);
            return hash;
        }

        /// <summary>
        /// Returns false for a null animator or one inactive in the hierarchy, so Safe calls skip
        /// it without caching it. Returns true at once for a cached animator unless force is set.
        /// </summary>
        private static bool CacheAnimator(Animator animator, bool force = false)
        {
            if (animator == null || !animator.gameObject.activeInHierarchy)
                return false;

            bool hasAnimator = animators.Contains(animator);
            if (hasAnimator && !force) return true;
            
            if (!hasAnimator) animators.Add(animator);

            HashSet<int> paramHashes = parameters.ForceGet(animator, () => new HashSet<int>());
            // Emptied before refilling, so a forced refresh drops parameters the controller no
            // longer has.
            paramHashes.Clear();
            for (int i = 0; i < animator.parameterCount; i++)
            {
                AnimatorControllerParameter param = animator.GetParameter(i);
                paramHashes.Add(param.nameHash);
                // Seeds the name cache with the controller's own names, so later string lookups of
                // these names skip StringToHash.
                names.ForceSet(param.name, param.nameHash);
            }

            return true;
        }
        
        public static bool HasParameter(this Animator animator, string name) => animator.HasParameter(GetHash(name));
        /// <summary>
        /// The &amp;&amp; short-circuits: when CacheAnimator returns false, the dictionary indexer
        /// is never reached for an uncached animator.
        /// </summary>
        public static bool HasParameter(this Animator animator, int hash) => CacheAnimator(animator) && parameters[animator].Contains(hash);
        
        public static void ResetTriggerSafe(this Animator animator, string name) => animator.ResetTriggerSafe(GetHash(name));
        public static void ResetTriggerSafe(this Animator animator, int hash)
        {
            if (animator.HasParameter(hash))
                animator.ResetTrigger(hash);
        }

        public static void SetTriggerSafe(this Animator animator, string name) => animator.SetTriggerSafe(GetHash(name));
        public static void SetTriggerSafe(this Animator animator, int hash)
        {
            if (animator.HasParameter(hash))
                animator.SetTrigger(hash);
        }

        public static bool GetBoolSafe(this Animator animator, string name, bool defaultValue = default) => animator.GetBoolSafe(GetHash(name), defaultValue);
        /// <summary>
        /// For example, GetBoolSafe("Run", true) on an animator without a "Run" parameter returns
        /// true without calling GetBool.
        /// </summary>
        public static bool GetBoolSafe(this Animator animator, int hash, bool defaultValue = default) => animator.HasParameter(hash) ? animator.GetBool(hash) : defaultValue;

        public static void SetBoolSafe(this Animator animator, string name, bool value) => animator.SetBoolSafe(GetHash(name), value);
        public static void SetBoolSafe(this Animator animator, int hash, bool value)
        {
            if (animator.HasParameter(hash))
                animator.SetBool(hash, value);
        }

        public static float GetFloatSafe(this Animator animator, string name, float defaultValue = default)
            => animator.GetFloatSafe(GetHash(name), defaultValue);

        public static float GetFloatSafe(this Animator animator, int hash, float defaultValue = default)
            => animator.HasParameter(hash) ? animator.GetFloat(hash) : defaultValue;

        public static void SetFloatSafe(this Animator animator, string name, float value)
            => animator.SetFloatSafe(GetHash(name), value);

        public static void SetFloatSafe(this Animator animator, int hash, float value)
        { if (animator.HasParameter(hash)) animator.SetFloat(hash, value); }

        public static int GetIntegerSafe(this Animator animator, string name, int defaultValue = default) 
            => animator.GetIntegerSafe(GetHash(name), defaultValue);
        public static int GetIntegerSafe(this Animator animator, int hash, int defaultValue = default) 
            => animator.HasParameter(hash) ? animator.GetInteger(hash) : defaultValue;
        
        public static void SetIntegerSafe(this Animator animator, string name, int value) 
            => animator.SetIntegerSafe(GetHash(name), value);
        public static void SetIntegerSafe(this Animator animator, int hash, int value)
        { if (animator.HasParameter(hash)) animator.SetInteger(hash, value); }
    }
}
