// Stands in for the engine's physics: Collider, SphereCollider, BoxCollider, Rigidbody, Physics
// (fixed-step integration, trigger messages, Raycast/SphereCast), RaycastHit and LayerMask.
// Shapes are axis-aligned and scaled by their transform's lossyScale (rotation is not taken into account).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        /// <summary>
        /// The layer names are a fixed table here, so any name not in it gives -1; the engine reads
        /// them from the project's layer settings.
        /// </summary>
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
                                           "Walls", "Roof", "Bubble", "MovingBubble", "Floor" };
        public static int NameToLayer(string layerName) => layerName == null ? -1 : Array.IndexOf(names, layerName);
    }

    /// <summary>
    /// Only point and collider are filled in this stub; the engine's RaycastHit also carries
    /// distance, normal and more.
    /// </summary>
    public struct RaycastHit
    {
        public Vector3 point;
        public Collider collider;
    }

    public abstract class Collider : Component
    {
        static int nextId;
        internal readonly int id = ++nextId;
        public bool enabled { get; set; } = true;
        public bool isTrigger;
        /// <summary>
        /// Only the collider's own object is searched here; the engine's attachedRigidbody also
        /// finds a Rigidbody on a parent object.
        /// </summary>
        internal Rigidbody attachedRigidbody => GetComponent<Rigidbody>();

        internal bool Live => enabled && this != null && gameObject.activeInHierarchy;
        internal Vector3 Scale(Vector3 v)
        {
            Vector3 s = transform.lossyScale;
            return new Vector3(v.x * Math.Abs(s.x), v.y * Math.Abs(s.y), v.z * Math.Abs(s.z));
        }
        internal abstract Vector3 WorldCenter { get; }
        // Closest point of the shape to p (p itself when inside).
        internal abstract Vector3 Closest(Vector3 p);
        // Distance along dir (unit) at which a sphere of radius r from origin first touches the shape; <0 if never or already touching.
        internal abstract float Cast(Vector3 origin, Vector3 dir, float r);

        public Vector3 ClosestPointOnBounds(Vector3 position)
        {
            Vector3 c = WorldCenter, h = Extents;
            return new Vector3(Clamp(position.x, c.x - h.x, c.x + h.x), Clamp(position.y, c.y - h.y, c.y + h.y), Clamp(position.z, c.z - h.z, c.z + h.z));
        }
        internal abstract Vector3 Extents { get; }
        internal static float Clamp(float v, float a, float b) => v < a ? a : v > b ? b : v;

        internal bool Overlaps(Collider o)
        {
            var s = o as SphereCollider;
            if (s != null) return Physics.Dist(Closest(s.WorldCenter), s.WorldCenter) < s.WorldRadius;
            s = this as SphereCollider;
            if (s != null) return Physics.Dist(o.Closest(s.WorldCenter), s.WorldCenter) < s.WorldRadius;
            Vector3 a = WorldCenter, b = o.WorldCenter, ha = Extents, hb = o.Extents;
            return Math.Abs(a.x - b.x) < ha.x + hb.x && Math.Abs(a.y - b.y) < ha.y + hb.y && Math.Abs(a.z - b.z) < ha.z + hb.z;
        }
    }

    /// <summary>
    /// There is no center field in this stub: the sphere always sits at its transform's position,
    /// whereas the engine's SphereCollider can be offset by center.
    /// </summary>
    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        internal override Vector3 WorldCenter => transform.position;
        internal float WorldRadius
        {
            get { Vector3 s = Scale(new Vector3(1, 1, 1)); return radius * Math.Max(s.x, Math.Max(s.y, s.z)); }
        }
        internal override Vector3 Extents { get { float r = WorldRadius; return new Vector3(r, r, r); } }
        internal override Vector3 Closest(Vector3 p)
        {
            Vector3 c = WorldCenter, d = p - c;
            float l = Physics.Len(d), r = WorldRadius;
            return l <= r ? p : c + d * (r / l);
        }
        internal override float Cast(Vector3 o, Vector3 dir, float r)
        {
            Vector3 m = o - WorldCenter;
            float R = WorldRadius + r, b = Physics.Dot(m, dir), c = Physics.Dot(m, m) - R * R;
            if (c <= 0) return -1;
            float disc = b * b - c;
            if (disc < 0 || b > 0) return -1;
            return -b - (float)Math.Sqrt(disc);
        }
    }

    /// <summary>
    /// There are no size or center fields in this stub: the box is always the engine's default box
    /// of size one at the transform's position, scaled by lossyScale.
    /// </summary>
    public class BoxCollider : Collider
    {
        internal override Vector3 WorldCenter => transform.position;
        internal override Vector3 Extents => Scale(new Vector3(1, 1, 1)) * 0.5f;
        internal override Vector3 Closest(Vector3 p) => ClosestPointOnBounds(p);
        internal override float Cast(Vector3 o, Vector3 dir, float r)
        {
            // slab test against the box grown by r (corners treated as square: a small overestimate)
            Vector3 c = WorldCenter, h = Extents;
            float[] oc = { o.x - c.x, o.y - c.y, o.z - c.z }, d = { dir.x, dir.y, dir.z }, e = { h.x + r, h.y + r, h.z + r };
            float tin = float.NegativeInfinity, tout = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-7f) { if (Math.Abs(oc[i]) >= e[i]) return -1; continue; }
                float t1 = (-e[i] - oc[i]) / d[i], t2 = (e[i] - oc[i]) / d[i];
                tin = Math.Max(tin, Math.Min(t1, t2)); tout = Math.Min(tout, Math.Max(t1, t2));
            }
            return tin > 0 && tin <= tout ? tin : -1;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool useGravity = true;
        public bool isKinematic;
        internal bool moving, bodySet;
        internal Vector3 moveTo, body, mark;
        // As the engine's: setting the position moves the body at once but its transform only at the next
        // physics step (dropping a pending MovePosition); a transform moved after that wins.
        bool BodyAhead { get { Vector3 t = transform.position; return bodySet && t.x == mark.x && t.y == mark.y && t.z == mark.z; } }
        public Vector3 position
        {
            get { return BodyAhead ? body : transform.position; }
            set { body = value; bodySet = true; mark = transform.position; moving = false; }
        }
        public void AddForce(Vector3 force) { velocity += force * Time.fixedDeltaTime; }
        public void MovePosition(Vector3 p) { moveTo = p; moving = true; }
    }

    public static class Physics
    {
        /// <summary>
        /// Gravity is fixed in this stub; the engine's Physics.gravity can be changed.
        /// </summary>
        static readonly Vector3 gravity = new Vector3(0, -9.81f, 0);
        static HashSet<long> touching = new HashSet<long>();
        static readonly int[] ignoredLayers = new int[32];   // the layer-collision setting: bit j of entry i set when layers i and j never meet

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
        {
            if (ignore) { ignoredLayers[layer1] |= 1 << layer2; ignoredLayers[layer2] |= 1 << layer1; }
            else { ignoredLayers[layer1] &= ~(1 << layer2); ignoredLayers[layer2] &= ~(1 << layer1); }
        }

        internal static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        internal static float Len(Vector3 a) => (float)Math.Sqrt(Dot(a, a));
        internal static float Dist(Vector3 a, Vector3 b) => Len(a - b);
        internal static Vector3 Norm(Vector3 a) { float l = Len(a); return l > 1e-9f ? a / l : new Vector3(0, 0, 0); }

        static List<Collider> Live()
        {
            var list = new List<Collider>();
            foreach (Object o in Object.FindObjectsOfType(typeof(Collider)))
            {
                var c = o as Collider;
                if (c != null && c.Live) list.Add(c);
            }
            return list;
        }

        // One fixed step: move the bodies, then report pairs that began to overlap with a trigger among them (layers set apart never do).
        internal static void Simulate(float dt)
        {
            foreach (Object o in Object.FindObjectsOfType(typeof(Rigidbody)))
            {
                var b = o as Rigidbody;
                if (b == null || !b.gameObject.activeInHierarchy) continue;
                Vector3 p = b.moving ? b.moveTo : b.position;
                b.moving = b.bodySet = false;
                if (!b.isKinematic)
                {
                    if (b.useGravity) b.velocity += gravity * dt;
                    p += b.velocity * dt;
                }
                b.transform.position = p;
            }
            var cs = Live();
            var now = new HashSet<long>();
            var enter = new List<Collider[]>();
            for (int i = 0; i < cs.Count; i++)
                for (int j = i + 1; j < cs.Count; j++)
                {
                    Collider a = cs[i], b = cs[j];
                    // Pairs with no trigger are skipped, so solid colliders here neither push each
                    // other apart nor get OnCollision messages. Pairs that stop overlapping get no
                    // OnTriggerExit, and pairs that stay overlapping get no OnTriggerStay, unlike
                    // the engine.
                    if (!(a.isTrigger || b.isTrigger) || a.gameObject == b.gameObject) continue;
                    if ((ignoredLayers[a.gameObject.layer] & (1 << b.gameObject.layer)) != 0) continue;
                    if (a.attachedRigidbody == null && b.attachedRigidbody == null) continue;
                    if (!a.Overlaps(b)) continue;
                    long key = a.id < b.id ? ((long)a.id << 32) | (uint)b.id : ((long)b.id << 32) | (uint)a.id;
                    now.Add(key);
                    if (!touching.Contains(key)) enter.Add(new[] { a, b });
                }
            touching = now;
            foreach (var p in enter)
            {
                if (p[0].Live && p[1].Live) p[0].gameObject.SendMessage("OnTriggerEnter", p[1], SendMessageOptions.DontRequireReceiver);
                if (p[0].Live && p[1].Live) p[1].gameObject.SendMessage("OnTriggerEnter", p[0], SendMessageOptions.DontRequireReceiver);
            }
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
        {
            return SphereCast(ray.origin, 0f, ray.direction, out hitInfo, distance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
        {
            return SphereCast(origin, 0f, direction, out hitInfo, distance, layerMask);
        }

        // Colliders that already touch the sphere at its start are not reported (as the engine does).
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
        {
            hitInfo = new RaycastHit();
            Vector3 dir = Norm(direction);
            float best = float.MaxValue;
            foreach (var c in Live())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float t = c.Cast(origin, dir, radius);
                if (t < 0 || t > distance || t >= best) continue;
                best = t;
                Vector3 at = origin + dir * t, p = c.Closest(at);
                hitInfo.collider = c; hitInfo.point = p;
            }
            return hitInfo.collider != null;
        }
    }
}
