using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// Receives the flight server's UDP packets and hands each to its handler.
    /// </summary>
    public class UdpPacketProcessor : MonoBehaviour
    {
        public string ServerAddress;
        public int ServerPort;

        public void ConnectToServer()
        {
            throw new System.NotImplementedException(); // issue 4
        }
    }
}
