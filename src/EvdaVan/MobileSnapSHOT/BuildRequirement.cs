using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// Asks the flight server for its build version and tells whether this client works with it.
    /// </summary>
    public class BuildRequirement : MonoBehaviour
    {
        /// <summary>
        /// The oldest server build this client works with. Servers before 1.4.2 work, without the
        /// retrieval of missed photo triggers.
        /// </summary>
        public const string MinimumServerBuild = "1.4.0";

        public string ServerAddress;
        public int ServerPort;
        public BuildVersion serverBuildVersion;

        /// <summary>
        /// Fills serverBuildVersion; message explains an incompatibility and is empty otherwise.
        /// </summary>
        public bool isBuildCompatibleWithServer(out string message)
        {
            using (ServerConnection connection = new ServerConnection(ServerAddress, ServerPort))
            {
                serverBuildVersion = BuildVersion.parseVersionString(connection.Request("getBuildVersion"));
            }
            Debug.Log("BuildRequirement.isBuildCompatibleWithServer (): server build " + serverBuildVersion.versionString);
            if (serverBuildVersion.combined >= BuildVersion.parseVersionString(MinimumServerBuild).combined)
            {
                message = string.Empty;
                return true;
            }
            message = "The server build " + serverBuildVersion.versionString + " is older than " + MinimumServerBuild + ", the oldest this app works with. Please update the server.";
            return false;
        }
    }
}
