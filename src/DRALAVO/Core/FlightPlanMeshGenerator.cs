using UnityEngine;

namespace DRALAVO.Core
{
    public static class FlightPlanMeshGenerator
    {
        /// <summary>
        /// A strip end marker: a triangle in the X/Y plane with its tip along +y, in the bottom
        /// material, and as child 0 a smaller triangle inside it in the top material. Both are
        /// seen from either side.
        /// </summary>
        public static GameObject GenerateEndPoint(Material bottomMaterial, Material topMaterial)
        {
            GameObject endPoint = CreateTriangle("End Point", bottomMaterial);
            GameObject subMesh = CreateTriangle("End Point Sub Mesh", topMaterial);
            subMesh.transform.SetParent(endPoint.transform, false);
            // Centred on the outer triangle's centroid and slightly in front of it.
            subMesh.transform.localPosition = new Vector3(0f, 1f / 3f * 0.4f, -0.001f);
            subMesh.transform.localScale = new Vector3(0.6f, 0.6f, 1f);
            return endPoint;
        }

        private static GameObject CreateTriangle(string name, Material material)
        {
            Mesh mesh = new Mesh();
            mesh.vertices = new[] { new Vector3(-0.5f, 0f, 0f), new Vector3(0.5f, 0f, 0f), new Vector3(0f, 1f, 0f) };
            mesh.uv = new[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0.5f, 1f) };
            mesh.triangles = new[] { 0, 2, 1, 1, 2, 0 };
            mesh.RecalculateNormals();
            mesh.RecalculateBounds();

            GameObject go = new GameObject(name);
            go.AddComponent<MeshFilter>().sharedMesh = mesh;
            go.AddComponent<MeshRenderer>().sharedMaterial = material;
            return go;
        }
    }
}
