using System.Collections.Generic;
using System.Globalization;
using System.IO;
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

        /// <summary>
        /// The bytes of each file the server sent, by file name; kept after the streams are disposed.
        /// </summary>
        public readonly Dictionary<string, byte[]> ReceivedFiles = new Dictionary<string, byte[]>();

        private ServerConnection connection;
        private readonly List<MemoryStream> streams = new List<MemoryStream>();

        public void connectToTcpServer()
        {
            connection = new ServerConnection(ServerAddress, ServerPort);
            Debug.Log("TcpFileRequester.connectToTcpServer (): connected to " + ServerAddress + ":" + ServerPort);
        }

        /// <summary>
        /// The server answers "FILE size name" and the file's bytes for each file, then "END".
        /// </summary>
        public void getConfigurationFiles()
        {
            ReceivedFiles.Clear();
            string line = connection.Request("getConfigurationFiles");
            while (line != "END")
            {
                string[] parts = line.Split(new[] { ' ' }, 3);
                ReceivedFiles[parts[2]] = connection.ReadBytes(int.Parse(parts[1], CultureInfo.InvariantCulture));
                line = connection.ReadLine();
            }
            Debug.Log("TcpFileRequester.getConfigurationFiles (): received " + ReceivedFiles.Count + " files: " + string.Join(", ", ReceivedFiles.Keys));
        }

        /// <summary>
        /// The stream of a fetched file, or null when the server sent no file of that name.
        /// </summary>
        public MemoryStream GetMemoryStream(string fileName)
        {
            byte[] bytes;
            if (!ReceivedFiles.TryGetValue(fileName, out bytes))
            {
                return null;
            }
            MemoryStream stream = new MemoryStream(bytes, false);
            streams.Add(stream);
            return stream;
        }

        public void disposeMemoryStreams()
        {
            foreach (MemoryStream stream in streams)
            {
                stream.Dispose();
            }
            streams.Clear();
        }

        private void OnDestroy()
        {
            if (connection != null)
            {
                connection.Dispose();
            }
        }
    }
}
