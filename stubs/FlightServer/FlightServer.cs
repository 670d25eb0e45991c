// Stand-in for the flight server: serves a folder's files, answers its build version, prints each command, sends a packet file over UDP. It decides nothing.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace FlightServerStandIn
{
    /// <summary>
    /// Speaks the app's flight server protocol (README, "Flight server protocol"): one command line
    /// per request over TCP, answered with "OK" but for getBuildVersion (the build) and
    /// getConfigurationFiles (the folder's files); a "hello" datagram on the UDP port makes it send
    /// the packet file to the sender, one datagram per line. A line may start with a wait in
    /// milliseconds and a space ("500 plane|...").
    /// </summary>
    public class FlightServer
    {
        public string Folder;
        public string BuildVersion = "1.4.2";
        public string PacketFile;
        public TextWriter Output = Console.Out;
        /// <summary>Every command received, in order.</summary>
        public readonly List<string> Commands = new List<string>();

        TcpListener listener;
        UdpClient udp;

        public int TcpPort { get; private set; }
        public int UdpPort { get; private set; }

        /// <summary>Listens on the ports (0: any free port).</summary>
        public void Start(int tcpPort = 0, int udpPort = 0)
        {
            listener = TcpListener.Create(tcpPort);
            listener.Start();
            udp = new UdpClient(udpPort);
            TcpPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            UdpPort = ((IPEndPoint)udp.Client.LocalEndPoint).Port;
            Print("flight server stand-in: tcp " + TcpPort + ", udp " + UdpPort + ", build " + BuildVersion + ", folder " + Folder + ", packets " + PacketFile);
            Run(AcceptClients);
            Run(ReceiveHellos);
        }

        public void Stop()
        {
            listener.Stop();
            udp.Close();
        }

        static void Run(Action loop)
        {
            new Thread(() => { try { loop(); } catch (Exception) { } }) { IsBackground = true }.Start();
        }

        void Print(string line)
        {
            lock (Commands) Output.WriteLine(line);
        }

        void AcceptClients()
        {
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                Run(() => Serve(client));
            }
        }

        void Serve(TcpClient client)
        {
            using (client)
            {
                Stream stream = client.GetStream();
                var reader = new StreamReader(stream, new UTF8Encoding(false));
                string command;
                while ((command = reader.ReadLine()) != null)
                {
                    lock (Commands) Commands.Add(command);
                    Print(command);
                    Answer(stream, command);
                }
            }
        }

        void Answer(Stream stream, string command)
        {
            var answer = new MemoryStream();
            void Line(string text) { byte[] b = Encoding.UTF8.GetBytes(text + "\n"); answer.Write(b, 0, b.Length); }
            if (command == "getBuildVersion")
            {
                Line(BuildVersion);
            }
            else if (command == "getConfigurationFiles")
            {
                foreach (string file in Directory.GetFiles(Folder))
                {
                    byte[] bytes = File.ReadAllBytes(file);
                    Line("FILE " + bytes.Length + " " + Path.GetFileName(file));
                    answer.Write(bytes, 0, bytes.Length);
                }
                Line("END");
            }
            else
            {
                Line("OK");
            }
            answer.WriteTo(stream);
        }

        void ReceiveHellos()
        {
            while (true)
            {
                IPEndPoint from = null;
                string hello = Encoding.UTF8.GetString(udp.Receive(ref from));
                Print("udp " + hello + " from " + from);
                IPEndPoint to = from;
                Run(() => SendPackets(to));
            }
        }

        void SendPackets(IPEndPoint to)
        {
            if (PacketFile == null) return;
            int sent = 0;
            foreach (string line in File.ReadAllLines(PacketFile))
            {
                string packet = line;
                int space = line.IndexOf(' ');
                if (space > 0 && int.TryParse(line.Substring(0, space), NumberStyles.None, CultureInfo.InvariantCulture, out int wait))
                {
                    Thread.Sleep(wait);
                    packet = line.Substring(space + 1);
                }
                if (packet.Length == 0) continue;
                byte[] bytes = Encoding.UTF8.GetBytes(packet);
                udp.Send(bytes, bytes.Length, to);
                sent++;
            }
            Print("udp " + sent + " packets sent to " + to);
        }
    }
}
