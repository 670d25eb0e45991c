using System.Globalization;
using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    public static class ExtensionMethods
    {
        /// <summary>
        /// World length of a screen length in millimetres at the camera's current zoom: millimetres
        /// to pixels by Screen.dpi, pixels to world units by the 2 * orthographicSize that
        /// Screen.height pixels show.
        /// </summary>
        public static float ConvertMilliMeterToWorldUnits(this Camera camera, float millimeters)
        {
            float pixels = millimeters / 25.4f * Screen.dpi;
            return pixels * 2.0f * camera.orthographicSize / Screen.height;
        }

        public static float squaredDistanceToInXandZ(this Vector3 from, Vector3 to)
        {
            float dx = to.x - from.x;
            float dz = to.z - from.z;
            return dx * dx + dz * dz;
        }

        public static bool EqualsToThisColor(this Color32 color, Color32 other)
        {
            return color.r == other.r && color.g == other.g && color.b == other.b && color.a == other.a;
        }

        /// <summary>
        /// Exact comparison of the components, unlike Vector3's ==, which allows a small error.
        /// </summary>
        public static bool equalToThisVector3(this Vector3 vector, Vector3 other)
        {
            return vector.x == other.x && vector.y == other.y && vector.z == other.z;
        }

        /// <summary>
        /// The components at full precision, where Vector3.ToString rounds to one decimal.
        /// </summary>
        public static string toStringExt(this Vector3 vector)
        {
            return string.Format(CultureInfo.InvariantCulture, "({0}, {1}, {2})", vector.x, vector.y, vector.z);
        }

        /// <summary>
        /// Whether the point lies inside the bounds seen from above, whatever its height.
        /// </summary>
        public static bool ContainsInXandZ(this Bounds bounds, Vector3 point)
        {
            return point.x >= bounds.min.x && point.x <= bounds.max.x &&
                   point.z >= bounds.min.z && point.z <= bounds.max.z;
        }
    }
}
