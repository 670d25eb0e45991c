using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// An axis-aligned box grown point by point. An empty box has size 0.
    /// </summary>
    public class BBox
    {
        public Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
        public Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);

        public void CheckMinMax(Vector3 point)
        {
            min = Vector3.Min(min, point);
            max = Vector3.Max(max, point);
        }

        /// <summary>
        /// The larger of the width (x) and the depth (z). Example: points (0,0,0) and (4,9,3) give
        /// 4.
        /// </summary>
        public float GetWidthDepthSize()
        {
            return Mathf.Max(0f, max.x - min.x, max.z - min.z);
        }
    }
}
