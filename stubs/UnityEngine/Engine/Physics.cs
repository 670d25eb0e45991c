// Stand-in for the Unity engine (UnityEngine): plain replacement, renders nothing; colliders, Physics.Raycast against boxes/spheres/meshes and trigger enter/stay/exit by overlapping oriented boxes (no dynamics).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only point, distance and collider are ever filled in here. Unity's RaycastHit also carries
    /// normal, transform, triangleIndex and other fields.
    /// </summary>
    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
    }

    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public abstract Bounds bounds { get; }
        // Nearest hit of the world ray in front of its origin (an origin inside the shape does not hit).
        internal abstract bool Hit(Ray ray, out float t);

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            if (!Hit(ray, out float t) || t > maxDistance) return false;
            hitInfo = new RaycastHit { point = ray.GetPoint(t), distance = t, collider = this };
            return true;
        }
        protected string Head() => GetType().Name + " enabled=" + (enabled ? "true" : "false") + " isTrigger=" + (isTrigger ? "true" : "false");
        internal Bounds? MeshBounds()
        {
            var mf = go.GetComponent<MeshFilter>();
            return mf != null && mf.sharedMesh != null ? mf.sharedMesh.bounds : (Bounds?)null;
        }
        // The shape as an oriented box in world space: its centre and its three half-axes.
        internal virtual Vector3[] Box()
        {
            Bounds b = bounds;
            return new[] { b.center, Vector3.right * b.extents.x, Vector3.up * b.extents.y, Vector3.forward * b.extents.z };
        }
        internal Vector3[] Box(Bounds local)
        {
            Matrix4x4 m = transform.localToWorldMatrix;
            return new[] { m.MultiplyPoint3x4(local.center), m.MultiplyVector(Vector3.right * local.extents.x), m.MultiplyVector(Vector3.up * local.extents.y), m.MultiplyVector(Vector3.forward * local.extents.z) };
        }
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override void OnAdded() { if (MeshBounds() is Bounds b) { center = b.center; size = b.size; } }
        public override Bounds bounds => Renderer.WorldBounds(transform, new Bounds(center, size));
        internal override Vector3[] Box() => Box(new Bounds(center, size));

        internal override bool Hit(Ray ray, out float t)
        {
            t = 0;
            Matrix4x4 w2l = transform.worldToLocalMatrix;
            Vector3 o = w2l.MultiplyPoint3x4(ray.origin), d = w2l.MultiplyVector(ray.direction);
            Vector3 lo = center - size * 0.5f, hi = center + size * 0.5f;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-12f) { if (o[i] < lo[i] || o[i] > hi[i]) return false; continue; }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > tmin) { tmin = t1; axis = i; }
                if (t2 < tmax) tmax = t2;
            }
            if (axis < 0 || tmin > tmax || tmin < 0) return false;
            t = tmin;
            return true;
        }
        internal override string DumpDetail() => Head() + " center=" + Engine.V(center) + " size=" + Engine.V(size);
    }

    public sealed class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        internal override void OnAdded()
        {
            if (MeshBounds() is Bounds b) { center = b.center; radius = Mathf.Max(b.extents.x, b.extents.y, b.extents.z); }
        }
        float WorldRadius()
        {
            Vector3 s = transform.lossyScale;
            return radius * Mathf.Max(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
        }
        public override Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.one * (2f * WorldRadius()));

        internal override bool Hit(Ray ray, out float t)
        {
            t = 0;
            Vector3 c = transform.TransformPoint(center), oc = ray.origin - c;
            float r = WorldRadius(), b = Vector3.Dot(oc, ray.direction), disc = b * b - (oc.sqrMagnitude - r * r);
            if (disc < 0) return false;
            t = -b - (float)Math.Sqrt(disc);
            if (t < 0) return false;
            return true;
        }
        internal override string DumpDetail() => Head() + " center=" + Engine.V(center) + " radius=" + Engine.F(radius);
    }

    public sealed class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        /// <summary>
        /// convex is always false here and has no setter. In Unity it can be set to make the
        /// collider convex.
        /// </summary>
        public bool convex { get; }
        internal override void OnAdded() => sharedMesh = go.GetComponent<MeshFilter>()?.sharedMesh;
        public override Bounds bounds => sharedMesh == null ? new Bounds(transform.position, Vector3.zero) : Renderer.WorldBounds(transform, sharedMesh.bounds);
        internal override Vector3[] Box() => sharedMesh == null ? base.Box() : Box(sharedMesh.bounds);

        internal override bool Hit(Ray ray, out float t)
        {
            t = float.PositiveInfinity;
            if (sharedMesh == null) return false;
            Matrix4x4 m = transform.localToWorldMatrix;
            Vector3[] v = sharedMesh.vertices; int[] tri = sharedMesh.triangles;
            for (int i = 0; i + 2 < tri.Length; i += 3)
            {
                Vector3 a = m.MultiplyPoint3x4(v[tri[i]]), e1 = m.MultiplyPoint3x4(v[tri[i + 1]]) - a, e2 = m.MultiplyPoint3x4(v[tri[i + 2]]) - a;
                Vector3 p = Vector3.Cross(ray.direction, e2);
                float det = Vector3.Dot(e1, p);
                // A near-zero det is skipped on either sign, so triangles are hit from both sides.
                // Unity's mesh colliders by default ignore back faces in raycasts.
                if (Math.Abs(det) < 1e-12f) continue;
                Vector3 s = ray.origin - a;
                float u = Vector3.Dot(s, p) / det;
                if (u < 0 || u > 1) continue;
                Vector3 q = Vector3.Cross(s, e1);
                float w = Vector3.Dot(ray.direction, q) / det;
                if (w < 0 || u + w > 1) continue;
                float d = Vector3.Dot(e2, q) / det;
                if (d < 0 || d >= t) continue;
                t = d;
            }
            return !float.IsPositiveInfinity(t);
        }
        internal override string DumpDetail() =>
            Head() + " convex=" + (convex ? "true" : "false") + " size=" + Engine.V(sharedMesh == null ? Vector3.zero : sharedMesh.bounds.size);
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;

        static List<Collider> Live()
        {
            var list = new List<Collider>();
            foreach (var g in GameObject.SceneActive())
                foreach (var c in g.comps) if (c is Collider col && col.enabled) list.Add(col);
            return list;
        }

        /// <summary>
        /// The hits come back sorted from nearest to farthest. Unity leaves the order of RaycastAll
        /// results undefined.
        /// </summary>
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit>();
            foreach (var c in Live())
                if (((1 << c.go.layer) & layerMask) != 0 && c.Raycast(ray, out var h, maxDistance)) hits.Add(h);
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = RaycastAll(ray, maxDistance, layerMask);
            hitInfo = hits.Length > 0 ? hits[0] : default;
            return hits.Length > 0;
        }

        // ---- triggers: pairs of live colliders, at least one a trigger, whose oriented boxes overlap ----
        static Dictionary<(int, int), (Collider a, Collider b)> contacts = new Dictionary<(int, int), (Collider, Collider)>();
        internal static void Reset() => contacts.Clear();

        /// <summary>
        /// Pairs are found without any Rigidbody. Unity sends trigger messages only when at least
        /// one of the two objects has a Rigidbody.
        /// </summary>
        internal static void CheckTriggers()
        {
            var cols = Live();
            var bounds = new Bounds[cols.Count];
            var boxes = new Vector3[cols.Count][];
            for (int i = 0; i < cols.Count; i++) { bounds[i] = cols[i].bounds; boxes[i] = cols[i].Box(); }
            var now = new Dictionary<(int, int), (Collider, Collider)>();
            var order = new int[cols.Count];
            for (int i = 0; i < order.Length; i++) order[i] = i;
            Array.Sort(order, (x, y) => bounds[x].min.x.CompareTo(bounds[y].min.x));
            for (int oi = 0; oi < order.Length; oi++)
                for (int oj = oi + 1; oj < order.Length && bounds[order[oj]].min.x <= bounds[order[oi]].max.x; oj++)
                {
                    Collider a = cols[order[oi]], b = cols[order[oj]];
                    if ((a.isTrigger || b.isTrigger) && !ReferenceEquals(a.go, b.go) && bounds[order[oi]].Intersects(bounds[order[oj]]) && Overlap(boxes[order[oi]], boxes[order[oj]]))
                        now[a.id < b.id ? (a.id, b.id) : (b.id, a.id)] = a.id < b.id ? (a, b) : (b, a);
                }
            var before = contacts;
            contacts = now;
            foreach (var kv in before) if (!now.ContainsKey(kv.Key)) Send(kv.Value.a, kv.Value.b, "OnTriggerExit");
            foreach (var kv in now) Send(kv.Value.Item1, kv.Value.Item2, before.ContainsKey(kv.Key) ? "OnTriggerStay" : "OnTriggerEnter");
        }

        // Separating axes: the cross products of each pair of the two boxes' half-axes (face normals and edge pairs).
        static bool Overlap(Vector3[] p, Vector3[] q)
        {
            Vector3[] g = { p[1], p[2], p[3], q[1], q[2], q[3] };
            for (int i = 0; i < 6; i++)
                for (int j = i + 1; j < 6; j++)
                {
                    Vector3 axis = Vector3.Cross(g[i], g[j]);
                    if (axis.sqrMagnitude < 1e-12f) continue;
                    float r = 0;
                    foreach (Vector3 h in g) r += Math.Abs(Vector3.Dot(h, axis));
                    if (Math.Abs(Vector3.Dot(q[0] - p[0], axis)) > r) return false;
                }
            return true;
        }

        static void Send(Collider a, Collider b, string message)
        {
            void To(Collider self, Collider other)
            {
                if (self.destroyed || !self.go.Live) return;
                foreach (var c in self.go.comps.ToArray())
                    if (c is MonoBehaviour mb && !mb.destroyed && mb.awoken) Engine.Call(mb, message, other, true);
            }
            To(a, b); To(b, a);
        }
    }
}
