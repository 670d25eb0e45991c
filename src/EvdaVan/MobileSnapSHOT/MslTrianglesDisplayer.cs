using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    public class MslTrianglesDisplayer : MonoBehaviour
    {
        /// <summary>
        /// Which way an altitude triangle points; None while it has no photo.
        /// </summary>
        public enum TriangleOrientation
        {
            None,
            Up,
            Down
        }
    }
}
