// Stand-in for the flight server: the console program around FlightServer; runs until stopped (Ctrl+C).
using System;
using System.Threading;

namespace FlightServerStandIn
{
    public static class Program
    {
        const string Usage = "usage: FlightServer --folder DIR [--packets FILE] [--build 1.4.2] [--port 5000] [--udp-port 5001]";

        public static int Main(string[] args)
        {
            var server = new FlightServer();
            int port = 5000, udpPort = 5001;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                string value = args[i + 1];
                switch (args[i])
                {
                    case "--folder": server.Folder = value; break;
                    case "--packets": server.PacketFile = value; break;
                    case "--build": server.BuildVersion = value; break;
                    case "--port": port = int.Parse(value); break;
                    case "--udp-port": udpPort = int.Parse(value); break;
                    default: Console.Error.WriteLine(Usage); return 2;
                }
            }
            if (server.Folder == null || args.Length % 2 != 0)
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }
            server.Start(port, udpPort);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
