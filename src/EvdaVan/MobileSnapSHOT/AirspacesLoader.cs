using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// Airspaces around the flight plan. Sits on the scene object "AirspaceLoader".
    /// </summary>
    public class AirspacesLoader : MonoBehaviour
    {
        /// <summary>
        /// Nothing in the app reads airspaces, so there is nothing to load.
        /// </summary>
        public void LoadAirspaces()
        {
        }
    }
}
