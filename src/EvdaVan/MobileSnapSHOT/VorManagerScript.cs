using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// VOR beacons around the flight plan. Sits on the scene object "VOR Manager".
    /// </summary>
    public class VorManagerScript : MonoBehaviour
    {
        /// <summary>
        /// Nothing in the app reads VOR positions, so there is nothing to load.
        /// </summary>
        public void LoadVorPositions()
        {
        }
    }
}
