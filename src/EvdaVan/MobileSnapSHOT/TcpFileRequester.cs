using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// Fetches the configuration files from the flight server into memory streams that the
    /// loaders read in LoadConfigurationFiles.
    /// </summary>
    public class TcpFileRequester : MonoBehaviour
    {
        public string ServerAddress;
        public int ServerPort;

        public void connectToTcpServer()
        {
            throw new System.NotImplementedException(); // issue 4
        }

        public void getConfigurationFiles()
        {
            throw new System.NotImplementedException(); // issue 4
        }

        /// <summary>
        /// The stream of a fetched file, or null when the server sent no file of that name.
        /// </summary>
        public System.IO.MemoryStream GetMemoryStream(string fileName)
        {
            throw new System.NotImplementedException(); // issue 4
        }

        public void disposeMemoryStreams()
        {
            throw new System.NotImplementedException(); // issue 4
        }
    }
}
