/*
 * Returns the straight-line distance between two points through Unity's Vector3.Distance.
 */
using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    public static class UnityHelper
    {
        public static float Distance(Vector3 a, Vector3 b)
        {
            return Vector3.Distance(a, b);
        }
    }
}
