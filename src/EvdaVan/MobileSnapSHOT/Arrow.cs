using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// A flat arrow: a shaft of the set width from the start, then a head three widths wide
    /// ending at the tip. Positions are world positions, also once attached to a parent.
    /// </summary>
    public class Arrow
    {
        public bool shown = true;

        private readonly GameObject arrowGo;
        private readonly Mesh mesh;
        private float width;
        private float headLength;
        private Vector3 start;
        private Vector3 tip;

        public Arrow(string name, Color32 color)
        {
            arrowGo = new GameObject(name);
            arrowGo.AddComponent<MeshFilter>();
            arrowGo.AddComponent<MeshRenderer>();
            arrowGo.setColor(color);
            mesh = arrowGo.GetComponent<MeshFilter>().mesh;
            arrowGo.SetActive(false);
        }

        public void attachTo(Transform parent)
        {
            arrowGo.transform.parent = parent;
        }

        public void SetWdith(float width)
        {
            this.width = width;
        }

        /// <summary>
        /// Points along the azimuth in degrees, clockwise from +z; the tip is shaft plus head
        /// length from the start.
        /// </summary>
        public void Set(Vector3 start, double angle, float shaftLength, float headLength)
        {
            Vector3 direction = Quaternion.Euler(0f, (float)angle, 0f) * Vector3.forward;
            Set(start, start + direction * (shaftLength + headLength), headLength);
        }

        public void Set(Vector3 start, Vector3 tip, float headLength)
        {
            this.start = start;
            this.tip = tip;
            this.headLength = headLength;
        }

        public void hideDisplay()
        {
            arrowGo.SetActive(false);
        }

        public void updateDisplay()
        {
            arrowGo.SetActive(shown);
            if (!shown)
            {
                return;
            }
            Vector3 direction = (tip - start).normalized;
            Vector3 side = Vector3.Cross(Vector3.up, direction).normalized * (width * 0.5f);
            Vector3 neck = tip - direction * headLength;
            Vector3[] corners =
            {
                start - side, start + side, neck - side, neck + side,
                neck - side * 3f, neck + side * 3f, tip
            };
            Vector3[] vertices = new Vector3[corners.Length];
            for (int i = 0; i < corners.Length; i++)
            {
                vertices[i] = arrowGo.transform.InverseTransformPoint(corners[i]);
            }
            mesh.Clear();
            mesh.vertices = vertices;
            // Both windings, so the arrow shows from above and below.
            mesh.triangles = new int[]
            {
                0, 1, 2, 2, 1, 3,
                2, 1, 0, 3, 1, 2,
                4, 5, 6, 6, 5, 4
            };
            mesh.RecalculateBounds();
        }
    }
}
