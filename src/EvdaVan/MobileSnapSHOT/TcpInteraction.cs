/*
 * Sends one text command to the flight server per public method, naming the command and appending
 * any arguments after single spaces. connectToTcpServer must run before any command, because Send
 * uses the connection that it creates.
 */
using System.Globalization;
using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// The command connection to the flight server; each command waits for the server's answer.
    /// </summary>
    public class TcpInteraction : MonoBehaviour
    {
        public string ServerAddress;
        public int ServerPort;

        private ServerConnection connection;

        public void connectToTcpServer()
        {
            connection = new ServerConnection(ServerAddress, ServerPort);
            Debug.Log("TcpInteraction.connectToTcpServer (): connected to " + ServerAddress + ":" + ServerPort);
        }

        /// <summary>
        /// Opens the flight plan loaded on the server; the configuration files are loaded once it
        /// answers.
        /// </summary>
        public void openLoadedFlightPlanCommand()
        {
            Send("openLoadedFlightPlan");
            // This runs only after Send returns, so the loader starts reading after the server has
            // answered.
            ConfigurationFilesLoader.Instance.LoadConfigurationFiles();
        }

        public void requestAllPanelDataCommand()
        {
            Send("requestAllPanelData");
        }

        public void MoveAirplane(Vector3 position)
        {
            // InvariantCulture keeps the decimal separator a dot on any device locale, so 1.5 is
            // never sent as 1,5 and spaces still split the three values.
            Send(string.Format(CultureInfo.InvariantCulture, "MoveAirplane {0} {1} {2}", position.x, position.y, position.z));
        }

        public void AdjustALineCommandByIndex(int stripId, int sectionId, int legId, int oldPhotoIndex, int newPhotoIndex)
        {
            // For strip 4, section 1, leg 2, photo 7 to 8, this sends "AdjustALineByIndex 4 1 2 7
            // 8".
            Send("AdjustALineByIndex " + stripId + " " + sectionId + " " + legId + " " + oldPhotoIndex + " " + newPhotoIndex);
        }

        public void ManualSequenceRunsCommand()
        {
            Send("ManualSequenceRuns");
        }

        private void Send(string command)
        {
            // The reply string that Request returns is discarded.
            connection.Request(command);
        }

        private void OnDestroy()
        {
            // The connection is null when connectToTcpServer never ran.
            if (connection != null)
            {
                connection.Dispose();
            }
        }
    }
}
