using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// Asks the flight server for its build version and tells whether this client works with it.
    /// </summary>
    public class BuildRequirement : MonoBehaviour
    {
        public string ServerAddress;
        public int ServerPort;
        public BuildVersion serverBuildVersion;

        /// <summary>
        /// Fills serverBuildVersion; message explains an incompatibility and is empty otherwise.
        /// </summary>
        public bool isBuildCompatibleWithServer(out string message)
        {
            throw new System.NotImplementedException(); // issue 4
        }
    }
}
