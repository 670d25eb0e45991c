using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// Sits on the overview camera; Distance is the camera distance of the run overview.
    /// </summary>
    public class OverviewCameraScript : MonoBehaviour
    {
        public float Distance = 1f;
    }
}
