using UnityEngine;
using Vectrosity;

namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// Sits on the vector line prefab and keeps one line, whose object hangs under this one, so
    /// hiding or moving this object's parent hides or moves the line.
    /// </summary>
    public class VectorObjectExtend : MonoBehaviour
    {
        private VectorLine line;

        public void InitLine(string lineName, int pointCount, float width, Color color, Material material)
        {
            line = new VectorLine(lineName, new Vector3[pointCount], material, width, LineType.Continuous, Joins.Weld);
            line.color = color;
            line.vectorObject.transform.SetParent(transform, false);
        }

        public void SetLine(Vector3[] points, float width, Color color)
        {
            line.points3 = points;
            line.lineWidth = width;
            line.color = color;
            line.Draw3D();
        }
    }
}
