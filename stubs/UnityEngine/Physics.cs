// Stand-in for Unity's physics as the game uses it: box colliders as axis-aligned boxes, trigger
// messages each frame between overlapping colliders where one is a trigger and one side has a
// Rigidbody, and ray casts against the boxes. No forces, no gravity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        internal virtual Bounds WorldBounds { get { return new Bounds(transform.position, Vector3.zero); } }

        internal Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.m_parent)
                {
                    Rigidbody r = t.m_gameObject.GetComponent<Rigidbody>();
                    if (r != null) return r;
                }
                return null;
            }
        }
    }

    public class BoxCollider : Collider
    {
        Vector3 m_center;
        bool centerSet;

        /// <summary>
        /// Unity fits a BoxCollider added to an object that has a renderer to the renderer's bounds; the
        /// game's blocks set only the size and keep the fitted centre (Block.cs:117-120, 267-270). Adding a
        /// component gives no hook here, so the centre is fitted to the object's sprite the first time it
        /// is needed, unless it was set before.
        /// </summary>
        public Vector3 center
        {
            get
            {
                if (!centerSet)
                {
                    centerSet = true;
                    foreach (Component c in gameObject.m_components)
                        if (c is IBoundsSource s && !c.m_destroyed) { m_center = s.LocalBounds.center; break; }
                }
                return m_center;
            }
            set { m_center = value; centerSet = true; }
        }
        public Vector3 size { get; set; } = Vector3.one;

        internal override Bounds WorldBounds
        {
            get
            {
                Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
                Vector3 e = size * 0.5f;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
                    Vector3 w = transform.TransformPoint(corner);
                    min = new Vector3(Math.Min(min.x, w.x), Math.Min(min.y, w.y), Math.Min(min.z, w.z));
                    max = new Vector3(Math.Max(max.x, w.x), Math.Max(max.y, w.y), Math.Max(max.z, w.z));
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }
    }

    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
    }

    public class Rigidbody2D : Component { }

    public static class Physics
    {
        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static readonly HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();

        /// <summary>
        /// HOST API (the project's physics settings): Unity's layer collision matrix. Colliders on two
        /// ignored layers send each other no trigger messages; the Game scene keeps the blocks' layer-13
        /// PreCollider off the player, whose TriggerCheck needs a sprite on whatever it touches (Player.cs:3671).
        /// </summary>
        internal static void IgnoreLayerCollision(int layer1, int layer2) { ignoredLayers.Add(LayerPair(layer1, layer2)); }

        static (int, int) LayerPair(int a, int b) { return a <= b ? (a, b) : (b, a); }

        static List<Collider> Live()
        {
            List<Collider> list = new List<Collider>();
            foreach (GameObject go in Engine.SceneObjects)
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.m_components)
                    if (c is Collider col && col.enabled && !col.m_destroyed) list.Add(col);
            }
            return list;
        }

        static bool Overlap(Bounds a, Bounds b)
        {
            return a.min.x < b.max.x && a.max.x > b.min.x && a.min.y < b.max.y && a.max.y > b.min.y && a.min.z < b.max.z && a.max.z > b.min.z;
        }

        /// <summary>Sends OnTriggerEnter / Stay / Exit for this frame, as Unity's physics step does before Update.</summary>
        internal static void Step()
        {
            List<Collider> cols = Live();
            var items = new List<(Collider c, Bounds b, bool body)>(cols.Count);
            foreach (Collider c in cols) items.Add((c, c.WorldBounds, c.attachedRigidbody != null));
            items.Sort((p, q) => p.b.min.x.CompareTo(q.b.min.x));
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < items.Count; i++)
            {
                var a = items[i];
                for (int j = i + 1; j < items.Count && items[j].b.min.x < a.b.max.x; j++)
                {
                    var b = items[j];
                    if (!(a.c.isTrigger || b.c.isTrigger) || !(a.body || b.body)) continue;
                    if (a.c.gameObject == b.c.gameObject || ignoredLayers.Contains(LayerPair(a.c.gameObject.layer, b.c.gameObject.layer)) || !Overlap(a.b, b.b)) continue;
                    now.Add(Key(a.c, b.c));
                }
            }
            var messages = new List<(Collider, Collider, string)>();
            foreach (var pair in now) messages.Add((pair.Item1, pair.Item2, touching.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter"));
            foreach (var pair in touching)
                if (!now.Contains(pair)) messages.Add((pair.Item1, pair.Item2, "OnTriggerExit"));
            touching.Clear();
            touching.UnionWith(now);
            foreach (var (a, b, msg) in messages)
            {
                Send(a, b, msg);
                Send(b, a, msg);
            }
        }

        static (Collider, Collider) Key(Collider a, Collider b)
        {
            return a.GetHashCode() <= b.GetHashCode() ? (a, b) : (b, a);
        }

        static void Send(Collider self, Collider other, string message)
        {
            if (self.m_destroyed || other.m_destroyed) return;
            GameObject target = self.gameObject;
            Deliver(target, other, message);
            Rigidbody body = self.attachedRigidbody;
            if (body != null && body.gameObject != target) Deliver(body.gameObject, other, message);
        }

        static void Deliver(GameObject go, Collider other, string message)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.m_destroyed || !mb.m_enabled || !go.activeInHierarchy) continue;
                var m = message == "OnTriggerEnter" ? mb.m_messages.OnTriggerEnter : message == "OnTriggerStay" ? mb.m_messages.OnTriggerStay : mb.m_messages.OnTriggerExit;
                if (m == null) continue;
                try { m.Invoke(mb, new object[] { other }); }
                catch (System.Reflection.TargetInvocationException e) { Engine.Log(e.InnerException.GetType().Name + ": " + e.InnerException.Message + "\n" + e.InnerException.StackTrace); }
            }
        }

        public static RaycastHit[] RaycastAll(Ray ray) { return RaycastAll(ray.origin, ray.direction, float.PositiveInfinity); }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction) { return RaycastAll(origin, direction, float.PositiveInfinity); }

        /// <summary>Every collider the ray enters within the distance; as in Unity, not those it starts inside, nor layer 2.</summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance)
        {
            float len = direction.Length;
            if (len == 0) return new RaycastHit[0];
            Vector3 d = direction / len;
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in Live())
            {
                if (c.gameObject.layer == 2) continue;
                Bounds b = c.WorldBounds;
                if (Enter(origin, d, b, out float t) && t <= maxDistance) hits.Add(new RaycastHit { collider = c, distance = t });
            }
            return hits.ToArray();
        }

        static bool Enter(Vector3 o, Vector3 d, Bounds b, out float t)
        {
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, mins = { b.min.x, b.min.y, b.min.z }, maxs = { b.max.x, b.max.y, b.max.z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(ds[i]) < 1e-9f)
                {
                    if (os[i] < mins[i] || os[i] > maxs[i]) { t = 0; return false; }
                    continue;
                }
                float t1 = (mins[i] - os[i]) / ds[i], t2 = (maxs[i] - os[i]) / ds[i];
                tmin = Math.Max(tmin, Math.Min(t1, t2));
                tmax = Math.Min(tmax, Math.Max(t1, t2));
            }
            t = tmin;
            return tmax >= tmin && tmin > 0;
        }

        internal static void Reset() { touching.Clear(); }
    }
}
