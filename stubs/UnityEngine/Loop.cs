// Stands in for the engine's core loop: the object registry, the reflection-driven life cycle (Awake, OnEnable,
// Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy), frames on simulated time, end-of-frame
// destruction, Invoke timers, coroutine scheduling and SendMessage.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<KeyValuePair<float, Object>> pendingDestroy = new List<KeyValuePair<float, Object>>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static int suspendWake;        // > 0 while a scene builder runs: objects wake when it ends
        internal static float fixedTime;

        internal sealed class Invocation { internal MonoBehaviour owner; internal string method; internal float at; }

        // Every object in hierarchy order (roots in creation order, children depth first).
        internal static IEnumerable<GameObject> Tree(GameObject top)
        {
            yield return top;
            foreach (Transform c in top.transform.children.ToArray())
                foreach (GameObject g in Tree(c.gameObject)) yield return g;
        }
        internal static List<GameObject> AllObjects()
        {
            var all = new List<GameObject>();
            foreach (GameObject r in roots.ToArray()) all.AddRange(Tree(r));
            return all;
        }
        // The objects the game can see: alive and active in the hierarchy (prefab templates sit under an inactive holder).
        internal static List<GameObject> LiveObjects() => AllObjects().Where(g => !g.destroyed && g.activeInHierarchy).ToList();

        internal static bool EndsWithPath(Transform t, string[] path, bool fromRoot)
        {
            for (int i = path.Length - 1; i >= 0; i--, t = t.parent)
                if (t == null || t.name != path[i]) return false;
            return !fromRoot || t == null;
        }

        // ---- types and reflection ----
        static readonly Dictionary<string, Type> typeByName = new Dictionary<string, Type>();
        static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();
        internal static bool IsNamed(Type t, string name) => t.Name == name || t.FullName == name;
        internal static Type TypeByName(string name)
        {
            lock (typeByName)
            {
                if (typeByName.TryGetValue(name, out Type found)) return found;
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
                    found = types.FirstOrDefault(t => typeof(Component).IsAssignableFrom(t) && IsNamed(t, name));
                    if (found != null) break;
                }
                return typeByName[name] = found;
            }
        }
        // Methods of that name, most derived first, private ones of base classes included.
        static MethodInfo[] Methods(Type type, string name)
        {
            lock (methods)
            {
                if (methods.TryGetValue((type, name), out var ms)) return ms;
                var list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1
                            && !list.Any(x => x.GetBaseDefinition() == m.GetBaseDefinition() && x.GetParameters().Length == m.GetParameters().Length))
                            list.Add(m);
                return methods[(type, name)] = list.ToArray();
            }
        }
        internal static MethodInfo FindMethod(Type type, string name, object arg)
        {
            MethodInfo none = null, one = null;
            foreach (MethodInfo m in Methods(type, name))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0) none ??= m;
                else if (arg == null ? !ps[0].ParameterType.IsValueType || ps[0].HasDefaultValue : ps[0].ParameterType.IsInstanceOfType(arg)) one ??= m;
            }
            return arg == null ? none ?? one : one ?? none;
        }

        // Calls a method by name with 0 or 1 arguments; false when the component has none that fits.
        internal static bool Send(Component c, string name, object arg, bool noArgument = false)
        {
            MethodInfo m = FindMethod(c.GetType(), name, arg);
            if (m == null || noArgument && m.GetParameters().Length > 0) return false;
            ParameterInfo[] ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new[] { arg ?? (ps[0].HasDefaultValue ? ps[0].DefaultValue : null) };
            object result = null;
            try { result = m.Invoke(c, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            if (result is IEnumerator routine && c is MonoBehaviour mb && !mb.destroyed) mb.StartCoroutine(routine, null);
            return true;
        }
        // A life-cycle message: only a method without parameters takes it.
        internal static void Message(Component c, string name) { if (!c.destroyed) Send(c, name, null, true); }

        // ---- life cycle ----
        internal static void Sync(Component c)
        {
            if (suspendWake > 0 || c.destroyed || c.go == null) return;
            bool live = c.go.activeInHierarchy;
            if (live && !c.awoken)
            {
                c.awoken = true;
                Message(c, "Awake");
                if (c.destroyed) return;
                live = c.go.activeInHierarchy;
            }
            bool on = live && c.IsEnabled;
            if (on == c.isOn) return;
            c.isOn = on;
            Message(c, on ? "OnEnable" : "OnDisable");
            if (!live && c is MonoBehaviour mb) StopCoroutines(mb);   // deactivating the object stops its coroutines
        }
        internal static void SyncTree(GameObject top)
        {
            if (suspendWake > 0) return;
            foreach (GameObject g in Tree(top).ToList())
                foreach (Component c in g.components.ToArray()) Sync(c);
        }
        internal static void WakeAll()
        {
            foreach (GameObject r in roots.ToArray()) SyncTree(r);
        }
        internal static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (Coroutine co in coroutines) if (co.owner == mb) co.done = true;
        }

        internal static void AddInvoke(MonoBehaviour mb, string method, float time)
        {
            invokes.Add(new Invocation { owner = mb, method = method, at = Time.time + time });
        }

        // ---- destruction ----
        internal static void DestroyNow(Object obj)
        {
            if (Object.Dead(obj)) return;
            if (obj is GameObject go) DestroyObject(go);
            else if (obj is Transform t) DestroyObject(t.gameObject);
            else if (obj is Component c) DestroyComponent(c);
            else obj.destroyed = true;
        }
        static void DestroyComponent(Component c)
        {
            if (c.isOn) { c.isOn = false; Message(c, "OnDisable"); }
            if (c.awoken) Message(c, "OnDestroy");
            c.destroyed = true;
            c.go.components.Remove(c);
            if (c is MonoBehaviour mb) { StopCoroutines(mb); invokes.RemoveAll(i => i.owner == mb); }
        }
        static void DestroyObject(GameObject go)
        {
            List<GameObject> tree = Tree(go).ToList();
            foreach (GameObject g in tree)
                foreach (Component c in g.components.ToArray())
                    if (c.isOn && !c.destroyed) { c.isOn = false; Message(c, "OnDisable"); }
            foreach (GameObject g in tree)
                foreach (Component c in g.components.ToArray())
                    if (c.awoken && !c.destroyed && !(c is Transform)) Message(c, "OnDestroy");
            if (go.destroyed) return;
            Transform t = go.transform;
            if (t._parent != null) t._parent.children.Remove(t); else roots.Remove(go);
            foreach (GameObject g in tree)
            {
                g.destroyed = true;
                foreach (Component c in g.components)
                {
                    c.destroyed = true;
                    if (c is MonoBehaviour mb) { StopCoroutines(mb); invokes.RemoveAll(i => i.owner == mb); }
                }
            }
        }

        // ---- the engine's serializer rule: list, array and [Serializable] class fields are never null ----
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType)
                        && (f.IsPublic || f.IsDefined(typeof(SerializeField), false) || IsStub(t)))
                        yield return f;
        }
        // Stand-ins (this assembly) keep their state in fields: a clone copies all of them.
        static bool IsStub(Type t) => t.Assembly == typeof(Engine).Assembly;

        internal static void FillSerialized(object o, int depth = 0)
        {
            // Filling stops once nesting passes depth 5, so list, array and class fields deeper
            // than that stay null, while Unity's serializer goes down to a depth of ten.
            if (depth > 5) return;
            IEnumerable<FieldInfo> fields = o is Component ? SerializedFields(o.GetType())
                : o.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField), false));
            foreach (FieldInfo f in fields)
            {
                if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                if (f.GetValue(o) != null) continue;
                object v = EmptyValue(f.FieldType, depth);
                if (v != null) f.SetValue(o, v);
            }
        }
        static object EmptyValue(Type t, int depth)
        {
            if (t.IsArray && t.GetArrayRank() == 1) return Array.CreateInstance(t.GetElementType(), 0);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
            if (IsSerializableClass(t))
            {
                object v = Activator.CreateInstance(t, true);
                FillSerialized(v, depth + 1);
                return v;
            }
            return null;
        }
        internal static bool IsSerializableClass(Type t) =>
            t.IsClass && !t.IsAbstract && t.IsSerializable && !typeof(Object).IsAssignableFrom(t) && t != typeof(string)
            && !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System") && !t.IsGenericType
            && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
    }
}
