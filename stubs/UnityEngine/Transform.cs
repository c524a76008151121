// Stands in for the engine's Transform: the hierarchy (parent keeps the world pose, children, FindChild,
// enumeration) and local/world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 _lp = Vector3.zero, _ls = Vector3.one;
        Quaternion _lr = Quaternion.identity;

        internal Transform() { }

        public Vector3 localPosition { get => _lp; set => _lp = value; }
        public Quaternion localRotation { get => _lr; set => _lr = value; }
        public Vector3 localScale { get => _ls; set => _ls = value; }

        public Vector3 position
        {
            get => _parent == null ? _lp : _parent.TransformPoint(_lp);
            set => _lp = _parent == null ? value : _parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => _parent == null ? _lr : _parent.rotation * _lr;
            set => _lr = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }
        public Vector3 lossyScale => _parent == null ? _ls : Vector3.Scale(_parent.lossyScale, _ls);


        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 q = _lr * Vector3.Scale(_ls, p) + _lp;
            return _parent == null ? q : _parent.TransformPoint(q);
        }
        public Vector3 InverseTransformPoint(Vector3 w)
        {
            Vector3 q = (_parent == null ? w : _parent.InverseTransformPoint(w)) - _lp;
            q = Quaternion.Inverse(_lr) * q;
            return new Vector3(Div(q.x, _ls.x), Div(q.y, _ls.y), Div(q.z, _ls.z));
        }
        static float Div(float a, float b) => b == 0 ? 0 : a / b;

        public void Rotate(Vector3 euler) => _lr = _lr * Quaternion.Euler(euler);

        public Transform parent { get => _parent; set => SetParent(value, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == _parent || destroyed) return;
            Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
            if (_parent != null) _parent.children.Remove(this); else Engine.roots.Remove(go);
            _parent = p;
            if (p != null) p.children.Add(this); else Engine.roots.Add(go);
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                _ls = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            Engine.SyncTree(go);
        }
        public Transform root { get { Transform t = this; while (t._parent != null) t = t._parent; return t; } }
        public int childCount => children.Count;
        /// <summary>
        /// An index out of range throws the List's ArgumentOutOfRangeException, whereas the engine
        /// throws its own exception type.
        /// </summary>
        public Transform GetChild(int index) => children[index];

        // A direct child by name, or a path "a/b" below this transform.
        public Transform FindChild(string name)
        {
            Transform t = this;
            foreach (string part in name.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in t.children) if (c.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        /// <summary>
        /// Enumerates a copy of the child list, so reparenting or destroying children inside a
        /// foreach still visits every child present at the start. The engine's enumerator reads
        /// children by index as it goes, so such changes can skip some.
        /// </summary>
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }
}
