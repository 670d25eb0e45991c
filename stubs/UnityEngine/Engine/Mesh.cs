// Stand-in for the Unity engine (UnityEngine): plain replacement, renders nothing; Mesh data (copied on get/set as in Unity), CombineMeshes and the unit cube/sphere primitives.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct CombineInstance
    {
        public Mesh mesh;
        public Matrix4x4 transform;
    }

    public sealed class Mesh : Object
    {
        Vector3[] verts = new Vector3[0], norms = new Vector3[0];
        Vector2[] uv0 = new Vector2[0];
        Color[] cols = new Color[0];
        int[] tris = new int[0];
        readonly Dictionary<int, Vector2[]> uvN = new Dictionary<int, Vector2[]>();

        public Mesh() { name = ""; }

        static T[] Copy<T>(T[] a) => a == null ? new T[0] : (T[])a.Clone();
        public Vector3[] vertices { get => Copy(verts); set => verts = Copy(value); }
        public int vertexCount => verts.Length;
        public int[] triangles { get => Copy(tris); set { tris = Copy(value); RecalculateBounds(); } }
        public Vector2[] uv { get => Copy(uv0); set => uv0 = Copy(value); }
        public Bounds bounds { get; set; }

        public void Clear(bool keepVertexLayout = true)
        {
            verts = new Vector3[0]; norms = new Vector3[0]; uv0 = new Vector2[0]; cols = new Color[0]; tris = new int[0];
            uvN.Clear(); bounds = new Bounds();
        }
        /// <summary>
        /// Does nothing here. In Unity it is only a hint for meshes that are updated often, so the
        /// mesh data ends up the same either way.
        /// </summary>
        public void MarkDynamic() { }
        public void SetUVs(int channel, List<Vector2> uvs)
        {
            if (channel == 0) uv0 = uvs.ToArray(); else uvN[channel] = uvs.ToArray();
        }

        public void RecalculateBounds()
        {
            if (verts.Length == 0) { bounds = new Bounds(); return; }
            var b = new Bounds(verts[0], Vector3.zero);
            foreach (var v in verts) b.Encapsulate(v);
            bounds = b;
        }

        public void RecalculateNormals()
        {
            var n = new Vector3[verts.Length];
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                int a = tris[i], b = tris[i + 1], c = tris[i + 2];
                Vector3 f = Vector3.Cross(verts[b] - verts[a], verts[c] - verts[a]);
                n[a] += f; n[b] += f; n[c] += f;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            norms = n;
        }

        /// <summary>
        /// mergeSubMeshes is ignored and everything goes into one triangle list. Clear also drops
        /// the colors and extra UV channels of the sources, whereas Unity can keep one submesh per
        /// instance and carries those attributes over.
        /// </summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true)
        {
            var v = new List<Vector3>(); var nm = new List<Vector3>(); var u = new List<Vector2>(); var t = new List<int>();
            foreach (var ci in combine)
            {
                if (ci.mesh == null) continue;
                Mesh m = ci.mesh;
                int offset = v.Count;
                for (int i = 0; i < m.verts.Length; i++)
                {
                    v.Add(useMatrices ? ci.transform.MultiplyPoint3x4(m.verts[i]) : m.verts[i]);
                    Vector3 n = i < m.norms.Length ? m.norms[i] : Vector3.zero;
                    nm.Add(useMatrices ? ci.transform.MultiplyVector(n).normalized : n);
                    u.Add(i < m.uv0.Length ? m.uv0[i] : Vector2.zero);
                }
                foreach (int i in m.tris) t.Add(i + offset);
            }
            Clear();
            verts = v.ToArray(); norms = nm.ToArray(); uv0 = u.ToArray(); tris = t.ToArray();
            RecalculateBounds();
        }

        internal Mesh Copy()
        {
            var m = new Mesh { name = name, verts = Copy(verts), norms = Copy(norms), uv0 = Copy(uv0), cols = Copy(cols), tris = Copy(tris), bounds = bounds };
            foreach (var kv in uvN) m.uvN[kv.Key] = Copy(kv.Value);
            return m;
        }

        // ---- primitives: unit cube (24 vertices) and a sphere of diameter 1 ----
        static Mesh cube, sphere;
        internal static Mesh UnitCube => cube ??= MakeCube();
        /// <summary>
        /// Built from an 8 by 6 grid, which gives (8+1)*(6+1) = 63 vertices. That is far coarser
        /// than Unity's built-in sphere, so vertex counts and dumped positions differ from Unity.
        /// </summary>
        internal static Mesh UnitSphere => sphere ??= MakeSphere(8, 6);
        internal static void ResetPrimitives() { cube = null; sphere = null; }

        static Mesh MakeCube()
        {
            var v = new List<Vector3>(); var uvs = new List<Vector2>(); var t = new List<int>();
            Vector3[] normals = { Vector3.forward, Vector3.back, Vector3.up, Vector3.down, Vector3.right, Vector3.left };
            foreach (var n in normals)
            {
                Vector3 a = n.y != 0 ? Vector3.forward : Vector3.up;
                Vector3 r = Vector3.Cross(a, n);
                int s = v.Count;
                v.Add((n - r - a) * 0.5f); v.Add((n + r - a) * 0.5f); v.Add((n + r + a) * 0.5f); v.Add((n - r + a) * 0.5f);
                uvs.Add(new Vector2(0, 0)); uvs.Add(new Vector2(1, 0)); uvs.Add(new Vector2(1, 1)); uvs.Add(new Vector2(0, 1));
                t.AddRange(new[] { s, s + 1, s + 2, s, s + 2, s + 3 });
            }
            var m = new Mesh { name = "Cube", vertices = v.ToArray(), uv = uvs.ToArray(), triangles = t.ToArray() };
            m.RecalculateNormals();
            return m;
        }

        static Mesh MakeSphere(int lon, int lat)
        {
            var v = new List<Vector3>(); var uvs = new List<Vector2>(); var t = new List<int>();
            for (int j = 0; j <= lat; j++)
            {
                float th = Mathf.PI * j / lat;
                for (int i = 0; i <= lon; i++)
                {
                    float ph = 2f * Mathf.PI * i / lon;
                    v.Add(new Vector3(Mathf.Sin(th) * Mathf.Cos(ph), Mathf.Cos(th), Mathf.Sin(th) * Mathf.Sin(ph)) * 0.5f);
                    uvs.Add(new Vector2((float)i / lon, 1f - (float)j / lat));
                }
            }
            for (int j = 0; j < lat; j++)
                for (int i = 0; i < lon; i++)
                {
                    int a = j * (lon + 1) + i, b = a + lon + 1;
                    t.AddRange(new[] { a, a + 1, b, a + 1, b + 1, b });
                }
            var m = new Mesh { name = "Sphere", vertices = v.ToArray(), uv = uvs.ToArray(), triangles = t.ToArray() };
            m.RecalculateNormals();
            return m;
        }
    }

    public sealed class MeshFilter : Component
    {
        Mesh shared, owned;
        public Mesh sharedMesh { get => shared; set => shared = value; }
        // First access makes an own copy of a shared mesh; later accesses return that copy.
        public Mesh mesh
        {
            get
            {
                if (shared == null) shared = owned = new Mesh();
                else if (!ReferenceEquals(owned, shared)) { owned = shared.Copy(); owned.name = shared.name + " Instance"; shared = owned; }
                return shared;
            }
            set => shared = owned = value;
        }
        internal override void AfterClone() => owned = null;
        internal override string DumpDetail()
        {
            if (shared == null) return "MeshFilter mesh=none";
            var sb = new System.Text.StringBuilder("MeshFilter mesh=\"" + shared.name + "\" vertices=" + shared.vertexCount + ":");
            foreach (var v in shared.vertices) sb.Append(' ').Append(Engine.V(v));
            return sb.ToString();
        }
    }
}
