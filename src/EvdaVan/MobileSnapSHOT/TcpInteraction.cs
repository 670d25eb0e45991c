using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// The command connection to the flight server.
    /// </summary>
    public class TcpInteraction : MonoBehaviour
    {
        public string ServerAddress;
        public int ServerPort;

        public void connectToTcpServer()
        {
            throw new System.NotImplementedException(); // issue 4
        }

        /// <summary>
        /// Opens the flight plan loaded on the server; the configuration files are loaded once it
        /// answers.
        /// </summary>
        public void openLoadedFlightPlanCommand()
        {
            throw new System.NotImplementedException(); // issue 4
        }

        public void requestAllPanelDataCommand()
        {
            throw new System.NotImplementedException(); // issue 4
        }

        public void MoveAirplane(Vector3 position)
        {
            throw new System.NotImplementedException(); // issue 4
        }

        public void AdjustALineCommandByIndex(int stripId, int sectionId, int legId, int oldPhotoIndex, int newPhotoIndex)
        {
            throw new System.NotImplementedException(); // issue 4
        }

        public void ManualSequenceRunsCommand()
        {
            throw new System.NotImplementedException(); // issue 4
        }
    }
}
