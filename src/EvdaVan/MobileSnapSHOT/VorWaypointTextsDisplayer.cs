using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// Created by ConfigurationFilesLoader. Holds no members: no VOR waypoint texts are shown.
    /// </summary>
    public class VorWaypointTextsDisplayer : MonoBehaviour
    {
    }
}
