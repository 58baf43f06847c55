// Stand-in for the Unity host: the player loop, MonoBehaviour messages, coroutines, the serializer's fill of
// serialized fields, Instantiate's clone, Destroy, and the hooks through which a host (the example, the tests)
// plays the editor: setting a serialized field, invoking a [ContextMenu] item, registering a Resources asset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public static class EngineHost
    {
        private static readonly List<GameObject> roots = new();
        private static readonly List<Component> allComponents = new();
        private static readonly List<Object> destroyQueue = new();
        private static readonly List<ScriptableObject> assets = new();
        private static readonly List<Coroutine> coroutines = new();
        internal static readonly Dictionary<string, Object> resources = new();
        private static readonly Dictionary<(Type, string), MethodInfo> messageCache = new();

        internal static event Action nextFrame;
        internal static event Action endOfFrame;

        internal static IEnumerable<GameObject> Roots() => roots.Where(g => !g.destroyed).ToList();

        internal static void Register(GameObject go)
        {
            roots.Add(go);
        }

        internal static void RootChanged(GameObject go, bool isRoot)
        {
            if (isRoot) roots.Add(go);
            else roots.Remove(go);
        }

        // ----- Host calls

        /// Runs one frame: Start, Update, next-frame awaitables and coroutines, LateUpdate, end-of-frame awaitables, destroys.
        public static void Frame(float deltaTime = 1f / 60f)
        {
            Time.Advance(deltaTime);
            Application.DeliverFocusEvent();
            foreach (var b in LiveBehaviours())
                if (!b.started && b.live)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            // This host sends no FixedUpdate, unlike Unity, which runs it at a fixed step before
            // Update.
            foreach (var b in LiveBehaviours())
                if (b.started && b.live) Send(b, "Update");
            var next = nextFrame;
            nextFrame = null;
            next?.Invoke();
            foreach (var routine in coroutines.ToList()) routine.Tick();
            foreach (var b in LiveBehaviours())
                if (b.started && b.live) Send(b, "LateUpdate");
            var end = endOfFrame;
            endOfFrame = null;
            end?.Invoke();
            // Objects queued by Destroy are removed only after the end-of-frame callbacks here.
            // Unity removes them after the current Update loop, before rendering, so in Unity an
            // end-of-frame callback no longer finds them.
            foreach (var obj in destroyQueue.ToList()) DestroyNow(obj);
            destroyQueue.Clear();
        }

        public static void Frames(int count, float deltaTime = 1f / 60f)
        {
            for (var i = 0; i < count; i++) Frame(deltaTime);
        }

        /// Unloads the scene and resets the engine's state, as a new play session would.
        public static void Reset()
        {
            foreach (var root in Roots()) DestroyNow(root);
            foreach (var asset in assets.ToList()) DestroyNow(asset);
            roots.Clear();
            allComponents.Clear();
            assets.Clear();
            destroyQueue.Clear();
            coroutines.Clear();
            resources.Clear();
            nextFrame = null;
            endOfFrame = null;
            Time.Reset();
            Application.Reset();
            Input.Reset();
            Graphics.renderedMeshes.Clear();
            foreach (var method in RuntimeInitializeMethods()) method.Invoke(null, null);
        }

        private static readonly Dictionary<Assembly, List<MethodInfo>> initializeMethods = new();

        /// The [RuntimeInitializeOnLoadMethod] methods of the loaded assemblies that use the engine.
        private static IEnumerable<MethodInfo> RuntimeInitializeMethods()
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (!initializeMethods.TryGetValue(assembly, out var methods))
                {
                    methods = assembly.GetReferencedAssemblies().Any(a => a.Name == "UnityEngine")
                        ? assembly.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                            .Where(m => m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute))).ToList()
                        : new List<MethodInfo>();
                    initializeMethods[assembly] = methods;
                }
                foreach (var method in methods) yield return method;
            }
        }

        /// Registers an asset that Resources.Load finds under the path.
        public static void AddResource(string path, Object asset) => resources[path] = asset;

        /// Sets a field or property by name as the inspector would; a string value is converted to the member's type.
        public static void Set(object target, string member, object value)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                var field = t.GetField(member, flags);
                if (field != null)
                {
                    field.SetValue(target, Convert(value, field.FieldType));
                    return;
                }
                var property = t.GetProperty(member, flags);
                if (property != null && property.CanWrite)
                {
                    property.SetValue(target, Convert(value, property.PropertyType));
                    return;
                }
            }
            throw new MissingMemberException(target.GetType().Name, member);
        }

        public static object Convert(object value, Type type)
        {
            if (value is not string text || type == typeof(string)) return value;
            if (type.IsEnum) return Enum.Parse(type, text, true);
            if (type == typeof(bool)) return text is "on" or "1" or "true" or "True";
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        /// Invokes the [ContextMenu(item)] method of the first component of the object that has one, as the inspector does.
        public static bool ContextMenu(GameObject go, string item)
        {
            foreach (var component in go.components.ToList())
                for (var t = component.GetType(); t != null; t = t.BaseType)
                    foreach (var method in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (method.GetCustomAttributes<ContextMenu>().Any(a => a.menuItem == item))
                        {
                            method.Invoke(component, null);
                            return true;
                        }
            return false;
        }

        /// Sends a message (e.g. the editor-only Reset or OnValidate) to a component or asset, if it has the method.
        public static void Send(Object target, string message)
        {
            var method = FindMessage(target.GetType(), message);
            if (method == null) return;
            try
            {
                method.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        // ----- Messages and activation

        private static MethodInfo FindMessage(Type type, string message)
        {
            if (messageCache.TryGetValue((type, message), out var found)) return found;
            for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                found = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (found != null) break;
            }
            return messageCache[(type, message)] = found;
        }

        /// <summary>
        /// Behaviours get Start, Update and LateUpdate in the order their components were created,
        /// with none of the script execution order that Unity's project settings can impose.
        /// </summary>
        private static List<Behaviour> LiveBehaviours() => allComponents.OfType<Behaviour>().Where(b => !b.destroyed).ToList();

        private static void Awake(Component c)
        {
            if (c.awoken || c.destroyed) return;
            c.awoken = true;
            Send(c, "Awake");
        }

        /// Sends OnEnable or OnDisable when the behaviour's effective state (enabled, awake, active in hierarchy) changed.
        internal static void Refresh(Behaviour b)
        {
            var target = !b.destroyed && b.m_Enabled && b.awoken && b.gameObject.activeInHierarchy;
            if (target == b.live) return;
            b.live = target;
            Send(b, target ? "OnEnable" : "OnDisable");
        }

        /// After the object's activeInHierarchy changed: wakes and enables, or disables, its hierarchy.
        internal static void Propagate(GameObject go)
        {
            var active = go.activeInHierarchy;
            foreach (var c in go.components.ToList())
            {
                if (active) Awake(c);
                if (c is Behaviour b) Refresh(b);
            }
            if (!active) StopCoroutinesOf(go);
            foreach (Transform child in go.transform)
                if (child.gameObject.activeSelf) Propagate(child.gameObject);
        }

        internal static void ParentChanged(Transform t)
        {
            foreach (var c in t.gameObject.components.ToList()) Send(c, "OnTransformParentChanged");
            foreach (Transform child in t) ParentChanged(child);
        }

        /// Sends a message to every component of the hierarchy (e.g. OnCanvasGroupChanged).
        internal static void Broadcast(GameObject go, string message)
        {
            foreach (var c in go.components.ToList())
                if (c.awoken) Send(c, message);
            foreach (Transform child in go.transform) Broadcast(child.gameObject, message);
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var needed in new[] { require.m_Type0, require.m_Type1 })
                    if (needed != null && go.GetComponent(needed) == null) AddComponent(go, needed);
            if (typeof(Transform).IsAssignableFrom(type))
            {
                var old = go.transform;
                if (type.IsInstanceOfType(old)) return old;
                var replacement = (Transform)Activator.CreateInstance(type, true);
                replacement.go = go;
                replacement.AdoptFrom(old);
                go.components[go.components.IndexOf(old)] = replacement;
                go.ReplaceTransform(replacement);
                old.destroyed = true;
                return replacement;
            }
            var c = Create(go, type);
            Serializer.Fill(c);
            Wake(c);
            return c;
        }

        private static Component Create(GameObject go, Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = go;
            go.components.Add(c);
            allComponents.Add(c);
            return c;
        }

        private static void Wake(Component c)
        {
            if (!c.gameObject.activeInHierarchy) return;
            Awake(c);
            if (c is Behaviour b) Refresh(b);
        }

        internal static ScriptableObject CreateScriptableObject(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Serializer.Fill(so);
            assets.Add(so);
            Send(so, "Awake");
            Send(so, "OnEnable");
            return so;
        }

        // ----- Destroy

        internal static void QueueDestroy(Object obj)
        {
            if (obj != null && !destroyQueue.Contains(obj)) destroyQueue.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            switch (obj)
            {
                case GameObject go:
                    var all = go.GetComponentsInChildren<Component>(true);
                    foreach (var b in all.OfType<Behaviour>())
                    {
                        if (b.live)
                        {
                            b.live = false;
                            Send(b, "OnDisable");
                        }
                    }
                    foreach (var c in all) Dispose(c);
                    go.transform.parent?.children.Remove(go.transform);
                    foreach (var t in go.GetComponentsInChildren<Transform>(true).Append(go.transform))
                    {
                        t.gameObject.destroyed = true;
                        t.destroyed = true;
                        roots.Remove(t.gameObject);
                    }
                    break;
                case Transform:
                    Debug.LogError("Destroying the transform component is not permitted.");
                    break;
                case Component component:
                    if (component is Behaviour behaviour)
                    {
                        behaviour.m_Enabled = false;
                        Refresh(behaviour);
                    }
                    Dispose(component);
                    component.gameObject.components.Remove(component);
                    break;
                case ScriptableObject so:
                    Send(so, "OnDisable");
                    Send(so, "OnDestroy");
                    so.destroyed = true;
                    break;
                default:
                    obj.destroyed = true;
                    break;
            }
        }

        private static void Dispose(Component c)
        {
            // As in the player, the component is still alive during its OnDestroy.
            if (c.awoken) Send(c, "OnDestroy");
            c.destroyed = true;
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb);
                mb.CancelDestroyToken();
            }
            allComponents.Remove(c);
        }

        // ----- Instantiate

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                Serializer.Copy(so, copy, o => o == so ? copy : o);
                copy.name = so.name + "(Clone)";
                assets.Add(copy);
                Send(copy, "Awake");
                Send(copy, "OnEnable");
                return copy;
            }
            var sourceGo = original is Component oc ? oc.gameObject : (GameObject)original;
            var map = new Dictionary<Object, Object>();
            var cloneRoot = CloneHierarchy(sourceGo, map);
            cloneRoot.name = sourceGo.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component src && src is not Transform)
                    Serializer.Copy(src, pair.Value, o => o != null && map.TryGetValue(o, out var m) ? m : o);
            if (parent != null) cloneRoot.transform.SetParent(parent, worldPositionStays);
            if (cloneRoot.activeInHierarchy)
            {
                foreach (var t in cloneRoot.GetComponentsInChildren<Transform>(false))
                    foreach (var c in t.gameObject.components.ToList())
                        Awake(c);
                Propagate(cloneRoot);
            }
            return original is Component ? map[original] : cloneRoot;
        }

        private static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            var types = source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes;
            var clone = new GameObject(source.name, types) { tag = source.tag };
            clone.SetActive(source.activeSelf);
            map[source] = clone;
            map[source.transform] = clone.transform;
            Serializer.Copy(source.transform, clone.transform, o => o);
            foreach (var c in source.components)
                if (c is not Transform && !c.destroyed) map[c] = Create(clone, c.GetType());
            foreach (Transform child in source.transform)
            {
                var childClone = CloneHierarchy(child.gameObject, map);
                childClone.transform.SetParent(clone.transform, false);
            }
            return clone;
        }

        // ----- Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(owner, routine);
            coroutines.Add(coroutine);
            coroutine.Tick();
            return coroutine;
        }

        internal static void StopCoroutine(Coroutine routine)
        {
            if (routine == null) return;
            routine.done = true;
            coroutines.Remove(routine);
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var c in coroutines.Where(c => c.owner == owner).ToList()) StopCoroutine(c);
        }

        private static void StopCoroutinesOf(GameObject go)
        {
            foreach (var c in coroutines.Where(c => c.owner.gameObject == go).ToList()) StopCoroutine(c);
        }
    }

    /// The serializer: fills what Unity's deserializer would create, and copies serialized data for Instantiate.
    internal static class Serializer
    {
        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true) || f.IsDefined(typeof(SerializeReference), true)))
                        yield return f;
        }

        private static bool IsSerializableClass(Type t)
            => t.IsClass && !t.IsAbstract && t.IsSerializable && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
               && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;

        private static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        public static void Fill(object target) => Fill(target, new HashSet<Type> { target.GetType() });

        private static void Fill(object target, HashSet<Type> path)
        {
            foreach (var f in SerializedFields(target.GetType()))
            {
                if (f.IsDefined(typeof(SerializeReference), true)) continue;
                var type = f.FieldType;
                var value = f.GetValue(target);
                if (value == null)
                {
                    if (type == typeof(string)) value = "";
                    else if (type.IsArray) value = Array.CreateInstance(type.GetElementType(), 0);
                    else if (IsList(type) || typeof(UnityEventBase).IsAssignableFrom(type) && !type.IsAbstract) value = Activator.CreateInstance(type);
                    else if (IsSerializableClass(type) && !path.Contains(type)) value = Activator.CreateInstance(type, true);
                    else continue;
                    f.SetValue(target, value);
                }
                if (type.IsValueType && !type.IsPrimitive && !type.IsEnum && type.IsSerializable && !path.Contains(type))
                {
                    path.Add(type);
                    Fill(value, path);
                    path.Remove(type);
                    f.SetValue(target, value);
                }
                else if (IsSerializableClass(value.GetType()) && !path.Contains(value.GetType()))
                {
                    path.Add(value.GetType());
                    Fill(value, path);
                    path.Remove(value.GetType());
                }
            }
        }

        /// Copies serialized fields from source to target; references to Unity objects go through remap.
        public static void Copy(object source, object target, Func<Object, Object> remap)
        {
            foreach (var f in SerializedFields(source.GetType()))
                f.SetValue(target, CopyValue(f.GetValue(source), remap));
        }

        private static object CopyValue(object value, Func<Object, Object> remap)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return remap(o);
                case string: return value;
                case UnityEventBase e: return e.CloneFor(remap);
                case Array array:
                    var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (var i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), remap), i);
                    return copy;
            }
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum) return value;
            if (IsList(type))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value) list.Add(CopyValue(item, remap));
                return list;
            }
            if (type.IsValueType || IsSerializableClass(type))
            {
                var copy = type.IsValueType ? value : Activator.CreateInstance(type, true);
                Copy(value, copy, remap);
                return copy;
            }
            // Unity does not serialize some types, such as a dictionary in a public field. Their
            // values pass through here by reference, so the original and the clone share them,
            // whereas in Unity the clone's field keeps whatever its own initializer set.
            return value;
        }
    }
}
