// Stands in for the engine's Instantiate: a deep copy of a hierarchy, every component made new (its field
// initialisers run) with its serialized fields copied and references into the copied hierarchy remapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static GameObject Clone(GameObject original, Dictionary<Object, Object> map)
        {
            map = map ?? new Dictionary<Object, Object>();
            Engine.suspendWake++;
            GameObject copy;
            try
            {
                copy = CopyTree(original, null, map);
                foreach (var pair in map.ToList())
                    if (pair.Key is Component src && !(src is Transform))
                    {
                        var dst = (Component)pair.Value;
                        foreach (FieldInfo f in Engine.SerializedFields(src.GetType()))
                            f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
                        Engine.FillSerialized(dst);
                    }
                copy.name = original.name + "(Clone)";
                Transform t = original.transform, c = copy.transform;
                c.localPosition = t.position; c.localRotation = t.rotation; c.localScale = t.lossyScale;
            }
            finally { Engine.suspendWake--; }
            Engine.SyncTree(copy);
            return copy;
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            if (!src.activeSelf) go.SetActive(false);
            map[src] = go;
            map[src.transform] = go.transform;
            if (parent != null) go.transform.SetParent(parent, false);
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            foreach (Component c in src.components)
                if (!(c is Transform) && !c.destroyed)
                {
                    Component n = go.Attach(c.GetType());
                    if (c is Behaviour b) ((Behaviour)n).enabled = b.enabled;
                    map[c] = n;
                }
            foreach (Transform child in src.transform.children)
                CopyTree(child.gameObject, go.transform, map);
            return go;
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object m) ? m : o;
                case string _: return v;
                case Array a:
                    {
                        Array n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                        for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                        return n;
                    }
            }
            Type t = v.GetType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var n = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) n.Add(CopyValue(e, map, depth + 1));
                return n;
            }
            if (depth < 6 && Engine.IsSerializableClass(t))
            {
                object n = Activator.CreateInstance(t, true);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.IsNotSerialized) f.SetValue(n, CopyValue(f.GetValue(v), map, depth + 1));
                return n;
            }
            return v;
        }
    }
}
