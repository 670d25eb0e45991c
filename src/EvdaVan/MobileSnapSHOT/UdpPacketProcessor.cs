/*
 * Routes each datagram from the flight server by its header to the component that handles that
 * kind of data. The receive thread only decodes and queues, and the queue is the one piece of
 * state that thread shares with Update. Closing the socket in OnDestroy ends the receive loop.
 */
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// Receives the flight server's UDP packets ("header|data") on a background thread and hands
    /// each to its handler on the main thread, in Update.
    /// </summary>
    public class UdpPacketProcessor : MonoBehaviour
    {
        public string ServerAddress;
        public int ServerPort;

        private UdpClient socket;
        /// <summary>
        /// ConcurrentQueue lets the receive thread enqueue while Update dequeues; packets that
        /// arrive between frames wait here in arrival order.
        /// </summary>
        private readonly ConcurrentQueue<string> packets = new ConcurrentQueue<string>();

        /// <summary>
        /// Binds the socket to any free port and sends "hello" to the server, which then sends its
        /// packets to the address that hello came from.
        /// </summary>
        public void ConnectToServer()
        {
            // The same socket sends hello and receives, so the server's packets come back to this
            // port.
            socket = new UdpClient(0);
            // Takes the first IPv4 address that the name resolves to; First throws when there is
            // none.
            IPAddress server = Dns.GetHostAddresses(ServerAddress).First(a => a.AddressFamily == AddressFamily.InterNetwork);
            byte[] hello = Encoding.UTF8.GetBytes("hello");
            socket.Send(hello, hello.Length, new IPEndPoint(server, ServerPort));
            Debug.Log("UdpPacketProcessor.ConnectToServer (): listening on port " + ((IPEndPoint)socket.Client.LocalEndPoint).Port);
            // IsBackground lets the app exit while this thread is still blocked waiting in
            // Receive.
            new Thread(Receive) { IsBackground = true }.Start();
        }

        private void Receive()
        {
            try
            {
                // Receive overwrites this with each sender's endpoint; the value is never read.
                IPEndPoint from = null;
                while (true)
                {
                    // Receive blocks until a datagram arrives, so the loop sleeps between packets
                    // rather than spinning.
                    packets.Enqueue(Encoding.UTF8.GetString(socket.Receive(ref from)));
                }
            }
            catch (System.Exception)
            {
                // The socket was closed.
            }
        }

        private void Update()
        {
            string packet;
            // Drains every queued packet each frame, so a burst that arrives between frames is
            // handled in one frame, in arrival order.
            while (packets.TryDequeue(out packet))
            {
                // Splits at the first bar only: "plane|1|2" gives header "plane" and data "1|2",
                // while a packet with no bar becomes all header with empty data.
                int bar = packet.IndexOf('|');
                string header = bar < 0 ? packet : packet.Substring(0, bar);
                string data = bar < 0 ? string.Empty : packet.Substring(bar + 1);
                // A header that matches no case is dropped without any message.
                switch (header)
                {
                    case "plane":
                        ConfigurationFilesLoader.AirplaneController_Instance.processAnUpdPacket(header, data);
                        break;
                    case "drift":
                        ConfigurationFilesLoader.DriftAngleDisplayer_Instance.processUpdatePacket(header, data);
                        break;
                    case "photo":
                    case "photoDeleted":
                    case "lastRun":
                        ConfigurationFilesLoader.FlyPlanLoader_Instance.processPhotoPacket(header, data);
                        break;
                    case "heading":
                    case "tas":
                    case "bank":
                    case "gps":
                        DisplayStatusEntryUpdater.processUpdatePacket(header, data);
                        break;
                    case "run":
                    case "runEnd":
                    case "safeZone":
                    case "footprint":
                    case "markers":
                    case "viewMode":
                    case "established":
                    case "trackupLabels":
                    case "deviationColors":
                        ConfigurationFilesLoader.SnapShotInteraction_Instance.ProcessRunPacket(header, data);
                        break;
                }
            }
        }

        private void OnDestroy()
        {
            // The socket is null if ConnectToServer never ran; closing it makes the blocked
            // Receive throw, which ends the thread.
            if (socket != null)
            {
                socket.Close();
            }
        }
    }
}
