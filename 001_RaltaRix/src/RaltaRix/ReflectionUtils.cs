using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;


namespace RaltaRix
{
    public static class ReflectionUtils
    {
    #region Runtime Utils

        private const BindingFlags ALL_FLAGS =
            BindingFlags.FlattenHierarchy |
            BindingFlags.Static |
            BindingFlags.Public |
            BindingFlags.Instance;

        public static IEnumerable<Type> GetAllLoadableTypes(params Assembly[] assemblies)
        {
            // An empty assembly list means all assemblies in the current AppDomain.
            if(assemblies.Length == 0)
                assemblies = AppDomain.CurrentDomain.GetAssemblies();

            return assemblies.SelectMany(GetAssemblyTypes);
        }

        private static IEnumerable<Type> GetAssemblyTypes(Assembly assembly)
        {
            if (assembly == null)
                throw new ArgumentNullException(nameof(assembly));

            try {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                // Types that failed to load come back as null entries in e.Types and are dropped
                // so the remaining types stay usable.
                return e.Types.Where(t => t != null);
            }
        }
    #endregion
    #region Type Framework

        /// <summary>
        /// Validate a type, whether it's a filter or subject of comparison.
        /// </summary>
        /// <param name="type">The given type.</param>
        /// <param name="pattern">The expected pattern.</param>
        /// <param name="generic">Whether the type must be generic.</param>
        /// <param name="msg">Message to pass to the exception thrown if given type is incorrect.</param>
        /// <exception cref="ArgumentException">Thrown if the given does not match the given pattern and generic flag.</exception>
        public static void Validate(Type type, TypePatterns pattern, bool generic, string msg)
        {
            if (type == null)
                throw new ArgumentNullException(nameof(type));

            if (!Is(type, pattern, generic))
                throw new ArgumentException(msg, nameof(type));
        }

        /// <summary>
        /// Test whether the given filter matches the given pattern.
        /// </summary>
        public static bool Is(Type type, TypePatterns pattern, bool generic)
        {
            if (type == null)
                return false;

            // Attribute types are excluded from CLASS and the other class patterns and form their
            // own pattern.
            var isRuntime = typeof(Attribute).IsAssignableFrom(type);
            // A C# static class is compiled as both abstract and sealed.
            var isStatic = type.IsAbstract && type.IsSealed;

            var match = true;

            switch (pattern)
            {
                case TypePatterns.CLASS: match = !(type.IsInterface || isRuntime || isStatic); break;
                case TypePatterns.CONCRETE: match = !(type.IsInterface || isRuntime || isStatic || type.IsAbstract); break;
                case TypePatterns.ABSTRACT: match = !(type.IsInterface || isRuntime || isStatic) && type.IsAbstract; break;
                case TypePatterns.STATIC: match = !(type.IsInterface || isRuntime) && isStatic; break;
                case TypePatterns.INTERFACE: match = type.IsInterface && !isRuntime; break;
                case TypePatterns.ATTRIBUTE: match = !type.IsInterface && isRuntime; break;
            }
            // Every pattern also requires the generic flag to match, so a generic interface fails
            // INTERFACE with generic false.
            match &= generic == type.IsGenericType;
            return match;
        }

        /// <summary>
        /// Check whether the type is either a child OR implementation of the given contract type.
        /// </summary>
        public static bool HasContract (Type type, Type contract)
            => contract.IsInterface ? Implements(type, contract) : IsChildOf(type, contract);

        /// <summary>
        /// Check whether the type is either a child OR implementation of the given contract type.
        /// </summary>
        /// <returns>True if type is valid child or implementation. If true, returns the type's typeArguments for the given generic.</returns>
        [Obsolete("Use HasRawGenericContract (Type type, Type rawContract, out Type implementation, out List<Type> genericArgs)")]
        public static bool HasRawGenericContract(Type type, Type rawContract, out List<Type> genericArgs)
            => HasRawGenericContract(type, rawContract, out _, out genericArgs);

        /// <summary>
        /// Check whether the type is either a child OR implementation of the given contract type.
        /// </summary>
        /// <returns>True if type is valid child or implementation. If true, returns the type's typeArguments for the given generic.</returns>
        public static bool HasRawGenericContract (Type type, Type rawContract, out Type implementation, out List<Type> genericArgs)
            => rawContract.IsInterface ? ImplementsRawGeneric(type, rawContract, out implementation, out genericArgs) : IsChildOfRawGeneric(type, rawContract, out implementation, out genericArgs);

        /// <summary>
        /// Check whether the type is a valid child of the given parent type.
        /// </summary>
        /// <remarks>
        /// Is false for T == T.
        /// </remarks>
        public static bool IsChildOf (Type type, Type parent)
            => type == parent ? false : type.IsSubclassOf(parent);

        /// <summary>
        /// Check whether the type is a valid child of the given parent type, and return the typeArguments for that generic.
        /// </summary>
        /// <remarks>
        /// Is false for T == T.
        /// </remarks>
        [Obsolete("Use IsChildOfRawGeneric (Type type, Type rawParent, out Type implementation, out List<Type> genericArgs)")]
        public static bool IsChildOfRawGeneric(Type type, Type rawParent, out List<Type> genericArgs)
            => IsChildOfRawGeneric(type, rawParent, out _, out genericArgs);

        /// <summary>
        /// Check whether the type is a valid child of the given parent type, and return the typeArguments for that generic.
        /// </summary>
        /// <remarks>
        /// Is false for T == T.
        /// </remarks>
        public static bool IsChildOfRawGeneric(Type type, Type rawParent, out Type implementation, out List<Type> genericArgs)
        {
            genericArgs = null;
            implementation = null;
            
            // A closed form of the raw parent itself is not its own child, matching the T == T
            // rule.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == rawParent)
                return false;

            // The walk stops at object, so object can never be a raw parent match.
            while (type != null && type != typeof(object))
            {
                var typeToTest = type.IsGenericType ? type.GetGenericTypeDefinition() : type;
                if (rawParent == typeToTest)
                {
                    // The arguments are those of the matching ancestor, e.g. Foo : Base<int>
                    // yields [int] with implementation Base<int>.
                    genericArgs = type.GetGenericArguments().ToList();
                    implementation = type;
                    return true;
                }
                type = type.BaseType;
            }
            return false;
        }


        /// <summary>
        /// Check whether the type is a valid implementation of the given interface type.
        /// </summary>
        /// <remarks>
        /// Is false for T == T.
        /// </remarks>
        public static bool Implements(Type type, Type @interface)
            => type == @interface ? false : @interface.IsInterface && @interface.IsAssignableFrom(type);


        /// <summary>
        /// Check whether the type is a valid implementation of the given interface type.
        /// </summary>
        /// <remarks>
        /// Is false for T == T.
        /// </remarks>
        [Obsolete("Use ImplementsRawGeneric (Type type, Type rawInterface, out Type implementation, out List<Type> genericArgs)")]
        public static bool ImplementsRawGeneric(Type type, Type rawInterface, out List<Type> genericArgs)
            => ImplementsRawGeneric(type, rawInterface, out _, out genericArgs);

        /// <summary>
        /// Check whether the type is a valid implementation of the given interface type.
        /// </summary>
        /// <remarks>
        /// Is false for T == T.
        /// </remarks>
        public static bool ImplementsRawGeneric(Type type, Type rawInterface, out Type implementation, out List<Type> genericArgs)
        {
            {
                genericArgs = null;
                implementation = null;
                foreach (var i in type.GetInterfaces())
                {
                    if (i.IsGenericType && i.GetGenericTypeDefinition() == rawInterface)
                    {
                        genericArgs = i.GetGenericArguments().ToList();
                        // Here implementation is the subject type, not the matched interface,
                        // unlike IsChildOfRawGeneric.
                        implementation = type;
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Compile a list of all ancestors a type has, including interfaces.
        /// </summary>
        public static List<Type> BuildInheritanceChain(Type type)
        {
            var chain = new List<Type>();

            var lastType = type;
            chain.Clear();

            // The counter bounds the base-type walk at 100 steps.
            var gaurd = 100u;
            while (lastType != null && lastType != typeof(object) && (gaurd--) > 0)
            {
                chain.Add(lastType);
                lastType = lastType.BaseType;
            }
            // Interfaces follow the class chain, and object is always last even when the walk hit
            // the limit.
            chain.AddRange(type.GetInterfaces());
            chain.Add(typeof(object));
            return chain;
        }
        public static Dictionary<string, FieldInfo> BuildTypeMap(Type type, TypeMaps pattern)
        {
            switch (pattern)
            {
                case TypeMaps.UNITY:
                    return BuildTypeMap(type, UnitySerializationFilter);
                default:
                    return BuildTypeMap(type, _ => true);
            }
        }

        public static Dictionary<string, FieldInfo> BuildTypeMap(Type type, Func<FieldInfo, bool> filter)
        {
            // BindingFlags.Instance without Static means static fields are never mapped.
            var fieldInfo = type.GetFields(BindingFlags.FlattenHierarchy | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);

            Dictionary<string, FieldInfo> info = new Dictionary<string, FieldInfo>();
            foreach (var field in fieldInfo)
            {
                if (filter(field))
                    info.Add(field.Name, field);
            }
            return info;
        }

        private static bool UnitySerializationFilter(FieldInfo fieldInfo) {
            return true;
        }

        public static IList CreateGenericList(Type inner)
            => (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(inner));

        public static IDictionary CreateGenericDict(Type innerKey, Type innerValue)
            => (IDictionary)Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(innerKey, innerValue));

    #endregion
    #region Runtime Utils

        public static T GetAttribute<T> (this Type type) where T: Attribute
            => type.IsDefined(typeof(T), false) ? (T)type.GetCustomAttributes(typeof(T), false)[0] : default;

        public static bool HasAttribute<T>(this Type type) where T : Attribute
            => type.IsDefined(typeof(T), false);

        public static T GetAttribute<T> (this FieldInfo info) where T: Attribute
            => info.IsDefined(typeof(T), false) ? (T)info.GetCustomAttributes(typeof(T), false)[0] : default;

        public static bool HasAttribute<T>(this FieldInfo info) where T : Attribute
            => info.IsDefined(typeof(T), false);

        public static bool IsSubclassOfRaw(this Type subject, Type rawGeneric)
            => subject.CastToRaw(rawGeneric) != null;

        public static Type CastToRaw(this Type subject, Type rawGeneric)
        {
            while (subject != null && subject != typeof(object))
            {
                var typeToTest = subject.IsGenericType ? subject.GetGenericTypeDefinition() : subject;
                if (rawGeneric == typeToTest)
                    return subject;
                subject = subject.BaseType;
            }
            return null;
        }

        public static Type GetRawArg(this Type subject, Type rawGeneric, int index)
        {
            var args = subject.CastToRaw(rawGeneric);
            // index must be within the matched type's argument count, or the array access throws.
            return args == null ? null : args.GenericTypeArguments[index];
        }

        private static readonly List<FieldInfo> fieldBuffer = new();
        private static readonly List<PropertyInfo> propertyBuffer = new();

        private static readonly Dictionary<(Type, BindingFlags), List<FieldInfo>> fieldCache = new();
        private static readonly Dictionary<(Type, BindingFlags), List<PropertyInfo>> propertyCache = new();

        public static MemberInfo GetInheritedMember(this Type type, string fieldName, MemberTypes types, BindingFlags bindingFlags)
        {
            while (type != null)
            {
                var s = type.GetMember(fieldName, types, bindingFlags).FirstOrDefault();
                if (s != null)
                    return s;
                type = type.BaseType;
            }
            return null;
        }

        public static IReadOnlyList<FieldInfo> GetAllFields(this Type type, BindingFlags bindingFlags, bool cache = true)
        {
            // The cache is keyed by type and binding flags.
            if(fieldCache.TryGetValue((type, bindingFlags), out var start))
                return start;

            // The shared buffer makes this method unsafe to call from several threads at once.
            fieldBuffer.Clear();
            // Note that GetFields(DeclaredOnly) does not return fields from parents.
            for (var it = type; it != null; it = it.BaseType)
            {
                var f = it.GetFields(bindingFlags | BindingFlags.DeclaredOnly);
                fieldBuffer.AddRange(f);
            }
            // A copy is taken so the cached list is not changed when the buffer is next cleared.
            var q = fieldBuffer.ToList();
            
            // With cache true a type already cached never reaches here, so Add cannot hit a
            // duplicate key.
            if(cache)
                fieldCache.Add((type, bindingFlags), q);
            
            return q;
        }

        public static IReadOnlyList<PropertyInfo> GetAllProperties(this Type type, BindingFlags bindingFlags, bool cache = true)
        {
            if(propertyCache.TryGetValue((type, bindingFlags), out var start))
                return start;
            
            propertyBuffer.Clear();
            // Note that GetProperties(DeclaredOnly) does not return properties from parents.
            for (var it = type; it != null; it = it.BaseType)
            {
                var f = it.GetProperties(bindingFlags | BindingFlags.DeclaredOnly);
                // An overridden property is listed once, at its most derived level.
                propertyBuffer.AddRange(f.Where(p => !propertyBuffer.Exists(q => q.Name == p.Name)).ToArray());
            }
            var q = propertyBuffer.ToList();
            
            if(cache)
                propertyCache.Add((type, bindingFlags), q);
            
            return q;
        }

        public static bool HasDataMember(Type type, string varName, out bool canRead, out bool canWrite)
        {
            var field = type.GetAllFields(BindingFlags.FlattenHierarchy | BindingFlags.Static | BindingFlags.Public | BindingFlags.Instance, true).FirstOrDefault(
                i1 => i1.Name == varName
            );
            var prop = type.GetAllProperties(BindingFlags.FlattenHierarchy | BindingFlags.Static | BindingFlags.Public | BindingFlags.Instance, true).FirstOrDefault(
                i1 => i1.Name == varName
            );
            canRead = field != null || (prop != null && prop.CanRead);
            canWrite = field != null || (prop != null && prop.CanWrite);
            // A field counts as both readable and writable regardless of readonly.
            return field != null | prop != null;
        }

        public static T GetValue<T>(this object owner, string varName)
        {
            // Passing a Type reads static members; passing an instance reads from that object.
            var t = owner as Type ?? owner.GetType();
            var field = t.GetAllFields(BindingFlags.FlattenHierarchy | BindingFlags.Static | BindingFlags.Public | BindingFlags.Instance, true).FirstOrDefault(
                i1 => i1.Name == varName
            );
            var prop = t.GetAllProperties(BindingFlags.FlattenHierarchy | BindingFlags.Static | BindingFlags.Public | BindingFlags.Instance, true).FirstOrDefault(
                i1 => i1.Name == varName
            );
            if (field != null)
                return (T) field.GetValue(owner == t ? null : owner);
            if (prop != null)
                return (T) prop.GetValue(owner == t ? null : owner);
            // An unknown member name throws rather than returning a default.
            throw new NotImplementedException();
        }

        public static void SetValue<T>(this object owner, string varName, T value)
        {
            var t = owner as Type ?? owner.GetType();
            var field = t.GetAllFields(BindingFlags.FlattenHierarchy | BindingFlags.Static | BindingFlags.Public | BindingFlags.Instance, true).FirstOrDefault(
                i1 => i1.Name == varName
            );
            var prop = t.GetAllProperties(BindingFlags.FlattenHierarchy | BindingFlags.Static | BindingFlags.Public | BindingFlags.Instance, true).FirstOrDefault(
                i1 => i1.Name == varName
            );
            if (field != null)
                field.SetValue(owner == t ? null : owner, value);
            // If a field and a property share the name, both are written.
            if (prop != null)
                prop.SetValue(owner == t ? null : owner, value);

            if (field == null && prop == null)
                throw new NotImplementedException();
        }
    #endregion
    }
}
