using System;
using System.Reflection;

namespace RaltaRix
{
    public static class Extensions
    {
        /// <summary>
        /// Find all static methods marked with the given attribute, and pass them to the callback
        /// </summary>
        /// <param name="filter">Type to filter by. This type must be or inherit Attribute</param>
        /// <param name="callback">The callback to run for every found method.</param>
        /// <param name="assemblies">
        /// Any assemblies to specifically search. If this is omitted, or empty, the search space defaults to all loaded assemblies.
        /// </param>
        public static void ByAttribute(Type filter, Action<MethodInfo, Attribute> callback, params Assembly[] assemblies)
        {
            // Validate rejects null and any non-attribute or generic type before the search
            // starts.
            ReflectionUtils.Validate(filter, TypePatterns.ATTRIBUTE, false, $"Not an attribute");
            RunOnWithAttribute(filter, callback, assemblies);
        }

        public static void ByAttribute<TMethodAttribute>(Action<MethodInfo, TMethodAttribute> callback, params Assembly[] assemblies) where TMethodAttribute : Attribute
        {
            // The cast is safe by construction because only attributes of the filter type are
            // passed through.
            ByAttribute(typeof(TMethodAttribute), (t, a) => callback(t, a as TMethodAttribute), assemblies);
        }

        private static void RunOnWithAttribute(Type methodFilter, Action<MethodInfo, Attribute> callback, params Assembly[] assemblies)
        {
            foreach (var t in ReflectionUtils.GetAllLoadableTypes(assemblies))
            {
                // Only static methods are searched, public or not; instance methods are never
                // reported.
                foreach (var m in t.GetMethods(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static))
                {
                    // Inherited attributes are ignored, and when several are present only the
                    // first is passed to the callback.
                    if (m.IsDefined(methodFilter, false))
                        callback.Invoke(m, (Attribute)m.GetCustomAttributes(methodFilter, false)[0]);
                }
            }
        }
    }
}
