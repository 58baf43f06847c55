using System;
using System.Reflection;

namespace RaltaRix
{
    public static class Plugins
    {
        private enum Constraints
        {
            CLASS, STATIC, INTERFACE, ATTRIBUTE
        }

        /// <summary>
        /// Route to ByInterface or ByParent depending on the entered contract type.
        /// </summary>
        /// <param name="filter">Contract to test for.</param>
        /// <param name="callback">Callback per type found.</param>
        /// <param name="assemblies">Assemblies to search in.</param>

        public static void ByContract(Type filter, Action<Type> callback, params Assembly[] assemblies)
        {
            if (filter == null)
                throw new ArgumentNullException(nameof(filter));

            // Interfaces go to ByInterface; everything else, including attributes, goes to
            // ByParent, whose Validate rejects attributes and static classes.
            if (filter.IsInterface)
                ByInterface(filter, callback, assemblies);
            else
                ByParent(filter, callback, assemblies);
        }

        /// <summary>
        /// Find all non-abstract classes type deriving from a non-interface, non-generic type.
        /// </summary>
        /// <param name="filter">The class to filter derivation by.</param>
        /// <param name="callback">The callback to run for every found type.</param>
        /// <param name="assemblies">
        /// Any assemblies to specifically search. If this is omitted, or empty, the search space defaults to all loaded assemblies.
        /// </param>
        /// <exception cref="ArgumentNullException">Thrown if filter is null.</exception>
        public static void ByParent(Type filter, Action<Type> callback, params Assembly[] assemblies)
        {
            // The filter must be a non-generic class; generic definitions belong to
            // ByGenericParent.
            ReflectionUtils.Validate(filter, TypePatterns.CLASS, false, $"Not a non-generic class");
            RunOnDerivedFrom(filter, callback, assemblies);
        }

        /// <summary>
        /// Find all non-abstract classes type deriving from a non-interface, generic type.
        /// </summary>
        /// <param name="filter">The class to filter derivation by.</param>
        /// <param name="callback">The callback to run for every found type.</param>
        /// <param name="assemblies">
        /// Any assemblies to specifically search. If this is omitted, or empty, the search space defaults to all loaded assemblies.
        /// </param>
        /// <exception cref="ArgumentNullException">Thrown if filter is null.</exception>
        public static void ByGenericParent(Type filter, Action<Type/*Subject*/, Type/*TArg1*/, Type/*TArg2*/, Type/*TArg3*/> callback, params Assembly[] assemblies)
        {
            ReflectionUtils.Validate(filter, TypePatterns.CLASS, true, $"Not a generic class");
            // The derived-type search already matched the raw generic; this second check recovers
            // its type arguments for the callback.
            RunOnDerivedFrom(filter, (type) =>
            {
                // Only the first three type arguments are forwarded; missing ones arrive as null,
                // extra ones are dropped.
                if(ReflectionUtils.IsChildOfRawGeneric(type, filter, out _, out var genericArgs))
                    callback.Invoke(type, genericArgs[0], genericArgs.Count > 1 ? genericArgs[1] : null, genericArgs.Count > 2 ? genericArgs[2] : null);
            }, assemblies);
        }

        /// <summary>
        /// Find all non-abstract classes type deriving from an interface.
        /// </summary>
        /// <param name="filter">The interface to filter derivation by.</param>
        /// <param name="callback">The callback to run for every found type.</param>
        /// <param name="assemblies">
        /// Any assemblies to specifically search. If this is omitted, or empty, the search space defaults to all loaded assemblies.
        /// </param>
        /// <exception cref="ArgumentNullException">Thrown if filter is null.</exception>
        public static void ByInterface(Type filter, Action<Type> callback, params Assembly[] assemblies)
        {
            ReflectionUtils.Validate(filter, TypePatterns.INTERFACE, false, $"Not a non-generic interface");
            RunOnDerivedFrom(filter, callback, assemblies);
        }

        /// <summary>
        /// Find all non-abstract classes type deriving from a generic interface.
        /// </summary>
        /// <param name="filter">The interface to filter derivation by.</param>
        /// <param name="callback">The callback to run for every found type.</param>
        /// <param name="assemblies">
        /// Any assemblies to specifically search. If this is omitted, or empty, the search space defaults to all loaded assemblies.
        /// </param>
        /// <exception cref="ArgumentNullException">Thrown if filter is null.</exception>
        public static void ByGenericInterface(Type filter, Action<Type/*Subject*/, Type/*TArg1*/, Type/*TArg2*/, Type/*TArg3*/> callback, params Assembly[] assemblies)
        {
            ReflectionUtils.Validate(filter, TypePatterns.INTERFACE, true, $"Not a generic interface");
            RunOnDerivedFrom(filter, (type) =>
            {
                // Arguments come from the first matching generic interface found, so a type
                // implementing it twice reports only one set.
                if(ReflectionUtils.ImplementsRawGeneric(type, filter, out  _, out var genericArgs))
                    callback.Invoke(type, genericArgs[0], genericArgs.Count > 1 ? genericArgs[1] : null, genericArgs.Count > 2 ? genericArgs[2] : null);
            }, assemblies);
        }

        /// <summary>
        /// Find all non-abstract, non-generic classes marked with a given attribute.
        /// </summary>
        /// <param name="filter">The attribute to filter by.</param>
        /// <param name="callback">The callback to run for every found type.</param>
        /// <param name="assemblies">
        /// Any assemblies to specifically search. If this is omitted, or empty, the search space defaults to all loaded assemblies.
        /// </param>
        /// <exception cref="ArgumentNullException">Thrown if filter is null.</exception>
        public static void ByAttribute(Type filter, Action<Type, Attribute> callback, params Assembly[] assemblies)
        {
            // Unlike the method search, type attributes here are looked up with inherit set to
            // true.
            ReflectionUtils.Validate(filter, TypePatterns.ATTRIBUTE, false, $"Not a non-generic attribute");
            RunOnWithAttribute(filter, callback, assemblies);
        }

        public static void ByAttribute<TAttribute>(Action<Type, TAttribute> callback, params Assembly[] assemblies) where TAttribute: Attribute
        {
            ByAttribute(typeof(TAttribute), (t ,a) => callback(t, a as TAttribute), assemblies);
        }
    #region Internal Filters

        /// <summary>
        /// Types that cannot be instantiated directly (abstract, interfaces, open or closed
        /// generics) are never reported.
        /// </summary>
        private static bool StdFilter(Type type)
            => type.IsAbstract == false && type.IsInterface == false && type.IsGenericType == false;

        private static void RunOnDerivedFrom(Type from, Action<Type> callback, params Assembly[] assemblies)
        {
            // The filter type itself is reported when concrete, because HasContract is false for T
            // == T.
            if (StdFilter(from))
                callback.Invoke(from);

            foreach (var t in ReflectionUtils.GetAllLoadableTypes(assemblies))
            {
                // Generic definitions compare by raw definition; closed types use ordinary
                // subclass or interface checks.
                var derives = from.IsGenericTypeDefinition
                    ? ReflectionUtils.HasRawGenericContract(t, from, out _, out _)
                    : ReflectionUtils.HasContract(t, from);
                if (derives && StdFilter(t))
                    callback.Invoke(t);
            }
        }

        private static void RunOnWithAttribute(Type from, Action<Type, Attribute> callback, params Assembly[] assemblies)
        {
            foreach (var t in ReflectionUtils.GetAllLoadableTypes(assemblies))
            {
                // When several are present only the first is passed to the callback.
                if (t.IsDefined(from, true) && StdFilter(t))
                    callback.Invoke(t, (Attribute)t.GetCustomAttributes(from, true)[0]);
            }
        }
    #endregion
    }
}
