using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// While showAirplane is set, the airplane controller leaves its own top-down and
    /// third-person models hidden.
    /// </summary>
    public class AirplaneDisplayer : MonoBehaviour
    {
        public bool showAirplane;
    }
}
