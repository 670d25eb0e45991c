using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using EvdaVan.MobileSnapSHOT;
using FlightServerStandIn;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MobileSnapSHOT.Tests
{
    /// <summary>
    /// Starts each test on an empty engine scene and records what the code logs; starts the app
    /// on the host's scene against the flight server stand-in, and cleans up after both.
    /// </summary>
    public abstract class TestScene : System.IDisposable
    {
        protected readonly List<string> Log = new List<string>();
        /// <summary>The server stand-in, once Serve has started it.</summary>
        protected FlightServer Server;
        /// <summary>One strip east along z = 1 at 1200 m over five photos, 0.6 wide.</summary>
        protected const string OneStripPlan = "photo -2 1\nphoto -1 1\nphoto 0 1\nphoto 1 1\nphoto 2 1\nstrip 1 1 1 7 1200 true true false 0 4 0.6 0 0\n";
        /// <summary>The frames Send runs after sending.</summary>
        protected int FramesAfterSend = 3;
        readonly StringWriter serverLog = new StringWriter();
        /// <summary>The app's static fields as a fresh process has them.</summary>
        static readonly Dictionary<FieldInfo, object> freshStatics;

        /// <summary>Runs before the first test starts.</summary>
        static TestScene()
        {
            freshStatics = typeof(ConfigurationFilesLoader).Assembly.GetTypes()
                .Where(t => !t.ContainsGenericParameters)
                .SelectMany(t => t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly))
                .Where(f => !f.IsLiteral && !f.IsInitOnly)
                .ToDictionary(f => f, f => f.GetValue(null));
        }
        string dir;

        protected TestScene()
        {
            Engine.Reset();
            Debug.Echo = false;
            Debug.Logged += OnLogged;
        }

        void OnLogged(LogType type, string text)
        {
            Log.Add(type + ": " + text);
        }

        /// <summary>
        /// The test's temp folder, made on first use, with PlayerPrefs (prefs.txt) and
        /// Application.persistentDataPath (data) in it.
        /// </summary>
        protected string Dir
        {
            get
            {
                if (dir == null)
                {
                    dir = Directory.CreateTempSubdirectory("snapshot").FullName;
                    PlayerPrefs.SetFilePath(Path.Combine(dir, "prefs.txt"));
                    Application.SetPersistentDataPath(Path.Combine(dir, "data"));
                }
                return dir;
            }
        }

        /// <summary>
        /// Writes these files (name, text) into the server's folder and starts the server on free
        /// ports unless it runs; it sends its packet file (empty until written) to the app's hello.
        /// </summary>
        protected void Serve(params (string name, string text)[] files)
        {
            string folder = Path.Combine(Dir, "server");
            Directory.CreateDirectory(folder);
            foreach ((string name, string text) in files)
            {
                File.WriteAllText(Path.Combine(folder, name), text);
            }
            if (Server == null)
            {
                Server = new FlightServer { Folder = folder, PacketFile = Path.Combine(Dir, "packets.txt"), Output = serverLog };
                File.WriteAllText(Server.PacketFile, "");
                Server.Start();
            }
        }

        /// <summary>
        /// Builds the host's scene against the server in that display mode and runs the frames given.
        /// </summary>
        protected ConfigurationFilesLoader StartApp(int frames, mobile_display_modes mode = mobile_display_modes.PILOT)
        {
            ConfigurationFilesLoader loader = Scene.Build(new SceneOptions { Mode = mode, ServerPort = Server.TcpPort, ServerUdpPort = Server.UdpPort });
            Engine.Run(frames);
            return loader;
        }

        /// <summary>
        /// Starts the app with the server sending these packets, runs until it has sent them, then
        /// the frames given.
        /// </summary>
        protected void StartWithPackets(int frames, params string[] packets)
        {
            File.WriteAllLines(Server.PacketFile, packets);
            serverLog.GetStringBuilder().Clear();
            StartApp(0);
            for (int i = 0; i < 100 && !serverLog.ToString().Contains("packets sent"); i++)
            {
                Engine.Step();
            }
            Engine.Run(frames);
        }

        /// <summary>
        /// Sends packets as the server does, to the port the app listens on, and runs FramesAfterSend.
        /// </summary>
        protected void Send(params string[] packets)
        {
            int port = int.Parse(Log.Last(l => l.StartsWith("Log: UdpPacketProcessor.ConnectToServer (): listening on port ")).Split(' ').Last());
            using (var udp = new UdpClient())
            {
                foreach (byte[] packet in packets.Select(Encoding.UTF8.GetBytes))
                {
                    udp.Send(packet, packet.Length, new IPEndPoint(IPAddress.Loopback, port));
                }
            }
            Engine.Run(FramesAfterSend);
        }

        /// <summary>
        /// Sets the app's static fields back as a fresh process has them (a start in the same
        /// process would leave them set).
        /// </summary>
        protected static void FreshStatics()
        {
            foreach (KeyValuePair<FieldInfo, object> field in freshStatics)
            {
                field.Key.SetValue(null, field.Value);
            }
        }

        /// <summary>
        /// Clears the engine for the app's next start and reloads PlayerPrefs from their file.
        /// </summary>
        protected void Restart()
        {
            Engine.Reset();
            PlayerPrefs.SetFilePath(Path.Combine(Dir, "prefs.txt"));
        }

        /// <summary>Asserts two points equal as Unity compares them (within 1e-5).</summary>
        protected static void Near(Vector3 expected, Vector3 actual)
        {
            Assert.True(expected == actual, expected.toStringExt() + " != " + actual.toStringExt());
        }

        protected static Transform[] Children(GameObject parent)
        {
            return Enumerable.Range(0, parent.transform.childCount).Select(parent.transform.GetChild).ToArray();
        }

        public void Dispose()
        {
            Debug.Logged -= OnLogged;
            Engine.Reset();
            Server?.Stop();
            GlobalVariables.runInProgress = false;
            ConfigurationFilesLoader.IsDemoMode = false;
            ThirdPersonButtonScript.IsThirdPerson = false;
            TrackUpViewScript.TrackupViewMode = 0;
            PinchToZoom.IsPinch = false;
            AdjustLineButtonScript.isAdjustLineExec = false;
            SequenceButtonScript.isRunSequence = false;
            if (dir != null)
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
