// Stands in for the engine's GameObject: name/tag/layer, activation, components (add, get, in children),
// SendMessage, Find and the shortcut properties.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keep;          // DontDestroyOnLoad (on a root)
        bool _active = true;
        Transform _transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            _transform = new Transform();
            _transform.go = this;
            components.Add(_transform);
            Engine.roots.Add(this);
            foreach (Type t in types) AddComponent(t);
        }

        public Transform transform => _transform;
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public bool activeSelf => _active;
        public bool activeInHierarchy
        {
            get
            {
                if (destroyed) return false;
                for (Transform t = _transform; t != null; t = t.parent)
                    if (!t.gameObject._active) return false;
                return true;
            }
        }
        public void SetActive(bool value)
        {
            if (_active == value || destroyed) return;
            _active = value;
            Engine.SyncTree(this);
        }

        public Animation animation => GetComponent<Animation>();
        public Collider collider => GetComponent<Collider>();
        public GUIText guiText => GetComponent<GUIText>();

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(string className)
        {
            Type t = Engine.TypeByName(className);
            if (t == null) { Debug.LogError("AddComponent: no component type named " + className); return null; }
            return AddComponent(t);
        }
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return transform;
            Component c = Attach(type);
            Engine.FillSerialized(c);
            Engine.Sync(c);
            return c;
        }
        // Creates the component without waking it (Instantiate wakes the whole clone later).
        internal Component Attach(Type type)
        {
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
                throw new ArgumentException("AddComponent: " + type + " is not a concrete component type");
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public Component[] GetComponents(Type type) => components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();

        public T GetComponentInChildren<T>() where T : Component => GetComponentsInChildren<T>(false).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() where T : Component => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component =>
            GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var found = new List<Component>();
            foreach (GameObject g in Engine.Tree(this))
                if (includeInactive || g.activeInHierarchy) found.AddRange(g.GetComponents(type));
            return found.ToArray();
        }

        public void SendMessage(string method, object value, SendMessageOptions options)
        {
            if (!activeInHierarchy) return;
            bool received = false;
            foreach (Component c in components.ToArray())
                if (!c.destroyed && Engine.Send(c, method, value)) received = true;
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + method + " has no receiver! (" + name + ")");
        }

        // The first active object with that name, or the object at the path "a/b/c".
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            string[] path = name.Trim('/').Split('/');
            foreach (GameObject go in Engine.LiveObjects())
                if (go.activeInHierarchy && Engine.EndsWithPath(go.transform, path, name.StartsWith("/"))) return go;
            return null;
        }
    }
}
