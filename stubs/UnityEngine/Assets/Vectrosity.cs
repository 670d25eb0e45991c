// Stand-in for Vectrosity (VectorLine, VectorPoints, LineType, Joins): plain replacement written from the app's calls; draws nothing, keeps the line data and a mesh at its points for the scene dump.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Vectrosity
{
    public enum LineType { Continuous }

    public enum Joins { Fill, Weld, None }

    /// <summary>A line through points3 (in vectorObject's local space), one quad of lineWidth per segment.</summary>
    public class VectorLine
    {
        string lineName;
        bool isActive = true;
        readonly MeshFilter filter;
        readonly MeshRenderer renderer;

        /// <summary>The points, kept by reference as the callers pass them (they edit them in place).</summary>
        public Vector3[] points3;
        public float lineWidth;
        public Color color;
        public Joins joins;
        public GameObject vectorObject { get; }

        public VectorLine(string name, Vector3[] points, Material material, float width, LineType lineType, Joins joins)
            : this(name, points, Color.white, material, null, width, lineType, joins) { }

        public VectorLine(string name, Vector3[] points, Color color, Texture texture, float width)
            : this(name, points, color, null, texture, width, LineType.Continuous, Joins.None) { }

        public VectorLine(string name, Vector3[] points, Color color, Texture texture, float width, LineType lineType, Joins joins)
            : this(name, points, color, null, texture, width, lineType, joins) { }

        private protected VectorLine(string name, Vector3[] points, Color color, Material material, Texture texture, float width, LineType lineType, Joins joins)
        {
            vectorObject = new GameObject("Vector " + name);
            filter = vectorObject.AddComponent<MeshFilter>();
            filter.sharedMesh = new Mesh();
            renderer = vectorObject.AddComponent<MeshRenderer>();
            if (material == null)
            {
                // No material given: the line gets its own, in the line's colour, with the texture.
                material = new Material(Shader.Find("Unlit/Texture"));
                material.color = color;
                material.mainTexture = texture;
            }
            renderer.sharedMaterial = material;
            vectorObject.AddComponent<VectorLineDump>().line = this;
            lineName = name;
            points3 = points;
            this.color = color;
            lineWidth = width;
            this.joins = joins;
        }

        public string name
        {
            set { lineName = value; vectorObject.name = "Vector " + value; }
        }

        /// <summary>False hides vectorObject.</summary>
        public bool active
        {
            get => isActive;
            set { isActive = value; vectorObject.SetActive(value); }
        }

        public Material material
        {
            set => renderer.sharedMaterial = value;
        }

        /// <summary>Fills points3 with a closed circle in the x/z plane (y up): the last point equals the first.</summary>
        public void MakeCircle(Vector3 origin, float radius) => MakeCircle(origin, Vector3.up, radius);

        /// <summary>Fills points3 with a closed circle around origin in the plane perpendicular to up.</summary>
        public void MakeCircle(Vector3 origin, Vector3 up, float radius)
        {
            int segments = points3.Length - 1;
            if (segments < 1) return;
            up = up.normalized;
            Vector3 u = Vector3.Cross(up, Vector3.forward);
            if (u.sqrMagnitude < 1e-6f) u = Vector3.Cross(up, Vector3.right);
            u = u.normalized;
            Vector3 v = Vector3.Cross(up, u);
            for (int i = 0; i <= segments; i++)
            {
                float a = 2f * Mathf.PI * i / segments;
                points3[i] = origin + (u * Mathf.Cos(a) + v * Mathf.Sin(a)) * radius;
            }
            points3[segments] = points3[0];
        }

        /// <summary>Rebuilds the mesh from points3 and lineWidth.</summary>
        public void Draw3D()
        {
            var vertices = new List<Vector3>();
            var triangles = new List<int>();
            BuildMesh(vertices, triangles);
            Mesh mesh = filter.sharedMesh;
            mesh.Clear();
            mesh.vertices = vertices.ToArray();
            mesh.triangles = triangles.ToArray();
        }

        // One quad per segment, lying flat in the x/z plane (upright if the segment is vertical).
        private protected virtual void BuildMesh(List<Vector3> vertices, List<int> triangles)
        {
            float half = lineWidth * 0.5f;
            for (int i = 0; i + 1 < points3.Length; i++)
            {
                Vector3 p0 = points3[i], p1 = points3[i + 1], d = p1 - p0;
                Vector3 side = Vector3.Cross(Vector3.up, d);
                if (side.sqrMagnitude < 1e-12f) side = Vector3.Cross(Vector3.forward, d);
                side = side.normalized * half;
                AddQuad(vertices, triangles, p0 - side, p0 + side, p1 - side, p1 + side);
            }
        }

        private protected static void AddQuad(List<Vector3> vertices, List<int> triangles,
            Vector3 a, Vector3 b, Vector3 c, Vector3 d)
        {
            int n = vertices.Count;
            vertices.Add(a); vertices.Add(b); vertices.Add(c); vertices.Add(d);
            triangles.Add(n); triangles.Add(n + 1); triangles.Add(n + 2);
            triangles.Add(n + 2); triangles.Add(n + 1); triangles.Add(n + 3);
        }

        // Points, width, colour and active flag for the scene dump (3 decimals, invariant culture).
        internal string Describe()
        {
            var s = new StringBuilder(GetType().Name + " points=[");
            for (int i = 0; i < points3.Length; i++) s.Append(i == 0 ? "" : " ").Append(Engine.V(points3[i]));
            return s.Append("] width=").Append(Engine.F(lineWidth)).Append(" color=").Append(color.ToString("F3"))
                    .Append(" active=").Append(isActive ? "true" : "false").ToString();
        }
    }

    /// <summary>Points, each drawn as a flat square of lineWidth in the x/z plane.</summary>
    public class VectorPoints : VectorLine
    {
        public VectorPoints(string name, Vector3[] points, Material material, float width)
            : base(name, points, Color.white, material, null, width, LineType.Continuous, Joins.None) { }

        private protected override void BuildMesh(List<Vector3> vertices, List<int> triangles)
        {
            float h = lineWidth * 0.5f;
            Vector3 x = Vector3.right * h, z = Vector3.forward * h;
            foreach (Vector3 p in points3)
                AddQuad(vertices, triangles, p - x - z, p + x - z, p - x + z, p + x + z);
        }
    }

    // Shows the line's data in the scene dump; a copy made by Instantiate belongs to no line and shows nothing.
    internal sealed class VectorLineDump : MonoBehaviour
    {
        internal VectorLine line;

        internal override string DumpDetail() => line?.Describe();

        internal override void AfterClone() => line = null;
    }
}
