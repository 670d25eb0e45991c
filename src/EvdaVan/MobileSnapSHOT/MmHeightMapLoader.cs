using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// The mid-meridian height map. Created by ConfigurationFilesLoader.
    /// </summary>
    public class MmHeightMapLoader : MonoBehaviour
    {
        /// <summary>
        /// Nothing in the app reads the height map, so there is nothing to load.
        /// </summary>
        public void readMmHeightMap()
        {
        }
    }
}
