using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    public static class Utility
    {
        /// <summary>
        /// Crossing of segment p1-p2 with segment p3-p4 seen from above (x and z). The result is
        /// the crossing of the two lines, with its height taken along p1-p2, even when it lies
        /// outside a segment; parallel lines give zero. True only when it lies on both segments.
        /// </summary>
        public static bool getSegmentIntersection(Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p4, out Vector3 intersection)
        {
            float d1x = p2.x - p1.x;
            float d1z = p2.z - p1.z;
            float d2x = p4.x - p3.x;
            float d2z = p4.z - p3.z;
            float denominator = d1x * d2z - d1z * d2x;
            if (denominator == 0)
            {
                intersection = Vector3.zero;
                return false;
            }
            float wx = p3.x - p1.x;
            float wz = p3.z - p1.z;
            float t = (wx * d2z - wz * d2x) / denominator;
            float u = (wx * d1z - wz * d1x) / denominator;
            intersection = p1 + (p2 - p1) * t;
            return t >= 0 && t <= 1 && u >= 0 && u <= 1;
        }
    }
}
