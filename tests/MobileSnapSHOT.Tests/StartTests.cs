using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using EvdaVan.MobileSnapSHOT;
using FlightServerStandIn;
using Host;
using UnityEngine;
using Xunit;
using static EvdaVan.MobileSnapSHOT.ConfigurationFilesLoader;

namespace MobileSnapSHOT.Tests
{
    /// <summary>
    /// J1: the start on the host's scene against the flight server stand-in on loopback.
    /// </summary>
    public class StartTests : TestScene, IDisposable
    {
        readonly string dir = Directory.CreateTempSubdirectory("start").FullName;
        readonly FlightServer server;

        public StartTests()
        {
            Directory.CreateDirectory(Path.Combine(dir, "plan"));
            File.WriteAllText(Path.Combine(dir, "plan", "plan.txt"), "a plan");
            foreach (string name in FlyPlanLoader.FlightPlanFileNames)
            {
                File.WriteAllText(Path.Combine(dir, "plan", name), "");
            }
            File.WriteAllText(Path.Combine(dir, "packets.txt"), "plane|0.25,0.75\n");
            PlayerPrefs.SetFilePath(Path.Combine(dir, "prefs.txt"));
            Application.SetPersistentDataPath(Path.Combine(dir, "data"));
            server = new FlightServer { Folder = Path.Combine(dir, "plan"), PacketFile = Path.Combine(dir, "packets.txt"), Output = TextWriter.Null };
            server.Start();
        }

        public new void Dispose()
        {
            base.Dispose();
            server.Stop();
            Directory.Delete(dir, true);
        }

        ConfigurationFilesLoader StartApp(mobile_display_modes mode = mobile_display_modes.PILOT)
        {
            ConfigurationFilesLoader loader = Scene.Build(new SceneOptions { Mode = mode, ServerPort = server.TcpPort, ServerUdpPort = server.UdpPort });
            Engine.Step();
            return loader;
        }

        [Fact]
        public void StartConnectsLoadsTheOpenedPlanAndAppliesTheDisplaySettings()
        {
            GameObject cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
            var statics = typeof(ConfigurationFilesLoader).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(f => f.Name.EndsWith("_Instance") && f.Name != "DemoManager_Instance").ToList();
            statics.ForEach(f => f.SetValue(null, null));

            ConfigurationFilesLoader loader = StartApp(mobile_display_modes.PILOT_SIM_CTRLS);
            Engine.Run(10);
            for (int i = 0; i < 50 && AirplaneController_Instance.receivedPosition == Vector3.zero; i++)
            {
                Engine.Step();
            }

            Assert.All(statics, f => Assert.NotNull(f.GetValue(null)));
            Assert.Contains("Log: TcpInteraction: connected to localhost:" + server.TcpPort, Log);
            Assert.True(loader.buildCompatable);
            Assert.Equal(new[] { "getBuildVersion", "openLoadedFlightPlan", "getConfigurationFiles", "requestAllPanelData" }, server.Commands);
            Assert.Equal("a plan", Encoding.UTF8.GetString(TcpFileRequester_Instance.ReceivedFiles["plan.txt"]));
            Assert.Contains("Log: Load configuration files........Done. ", Log);
            Assert.True(SnapShotButtonPanel_Instance.SimulationButton.activeSelf);
            Assert.False(SnapShotButtonPanel_Instance.TriggerCameraButton.activeSelf);
            Assert.Equal(ScreenSettings.LARGE, loader.CurrentScreenSetting);
            Assert.Equal(new Vector3(-400, 300, 0), GagePanel_Instance.HeadingPanel.transform.localPosition);
            Vector3 center = FlyPlanLoader_Instance.FlightPlanCenterObject.transform.position;
            Assert.Equal(center + Vector3.up * Overview_Instance.GetFlightPlanOverviewDistance(), CameraController_Instance.GetCameraPosition());
            Assert.NotEqual(Vector3.zero, AirplaneController_Instance.receivedPosition);
            Assert.False(cube);
            Assert.Equal(FlyPlanLoader.FlightPlanFileNames.OrderBy(n => n), Directory.GetFiles(DemoManagerScript.DemoFolder).Select(Path.GetFileName).OrderBy(n => n));
        }

        [Fact]
        public void StartWithoutServerLogsTheFailureAndStillLaysOutThePanels()
        {
            server.Stop();

            ConfigurationFilesLoader loader = StartApp();

            Assert.Contains(Log, line => line.StartsWith("Error: System.Net.Sockets.SocketException"));
            Assert.False(loader.buildCompatable);
            Assert.Equal(new Vector3(-400, 300, 0), GagePanel_Instance.HeadingPanel.transform.localPosition);
        }

        [Theory]
        [InlineData("1.4.2", true, true)]
        [InlineData("1.10.0", true, true)]
        [InlineData("1.4.1", true, false)]
        [InlineData("1.3.9", false, false)]
        public void ServerBuildDecidesCompatibilityAndMissedTriggerSupport(string build, bool compatible, bool missedTriggers)
        {
            server.BuildVersion = build;

            ConfigurationFilesLoader loader = StartApp();

            Assert.Equal(compatible, loader.buildCompatable);
            Assert.Equal(compatible, loader.buildMessage == string.Empty);
            Assert.Equal(missedTriggers, FlyPlanLoader_Instance.serverSupportMissedTriggerRetrieval);
            Assert.Equal(!missedTriggers, Log.Contains("Error: <b>Server cannot support retrieval of missed photo triggers. Server build: " + build + "</b>"));
        }

        [Theory]
        [InlineData(mobile_display_modes.PILOT, false, false)]
        [InlineData(mobile_display_modes.PILOT_SIM_CTRLS, true, false)]
        [InlineData(mobile_display_modes.PILOT_MASTER_CTRLS, true, true)]
        public void DisplayModePicksItsSettingsResource(mobile_display_modes mode, bool simulation, bool masterControls)
        {
            StartApp(mode);

            Assert.Equal(simulation, SnapShotButtonPanel_Instance.SimulationButton.activeSelf);
            Assert.Equal(masterControls, SnapShotButtonPanel_Instance.GPSButton.activeSelf);
            Assert.Equal(masterControls, SnapShotButtonPanel_Instance.TriggerCameraButton.activeSelf);
            Assert.True(StatusPanel_Instance.PhotoStatusPanel.activeSelf);
        }

        [Theory]
        [InlineData(480, 800, ScreenSettings.SMALL)]
        [InlineData(790, 1300, ScreenSettings.MEDIUM)]
        [InlineData(1200, 1900, ScreenSettings.LARGE)]
        [InlineData(20000, 20000, ScreenSettings.SMALL)]
        public void ScreenSizePicksTheNearestLayoutClass(int width, int height, ScreenSettings expected)
        {
            Screen.SetResolution(width, height, true);

            ConfigurationFilesLoader loader = StartApp();

            Assert.Equal(expected, loader.CurrentScreenSetting);
            Assert.Equal(loader.CurrentPanelSetting.PanelInfoContainer.DefaultConfigList[0].Scale, GagePanel_Instance.HeadingPanel.transform.localScale.x);
        }

        [Fact]
        public void ResetPanelsSavesTheLayoutThatTheNextStartReadsBack()
        {
            Screen.SetResolution(480, 800, true);
            ConfigurationFilesLoader loader = StartApp();
            GagePanel_Instance.HeadingPanel.transform.localPosition = new Vector3(5, 5, 0);

            loader.ResetPanels();

            Vector3 small = new Vector3(-200, 150, 0);
            Assert.Equal(small, GagePanel_Instance.HeadingPanel.transform.localPosition);
            Engine.Reset();
            PlayerPrefs.SetFilePath(Path.Combine(dir, "prefs.txt"));
            StartApp();
            Assert.Equal(ScreenSettings.LARGE, Instance.CurrentScreenSetting);
            Assert.Equal(small, GagePanel_Instance.HeadingPanel.transform.localPosition);
            Assert.Equal(0.5f, GagePanel_Instance.HeadingPanelSize);
            Assert.False(GagePanel_Instance.CourseDeviationPanel.activeSelf);
        }

        [Fact]
        public void MessageBoxRequestIsShownOnTheNextUpdate()
        {
            ConfigurationFilesLoader loader = StartApp();

            loader.ResetMessageBox("Run 7", "End of run");

            Assert.False(MessagePanel_Instance.OKMessageBox.activeSelf);
            Engine.Step();
            Assert.True(MessagePanel_Instance.OKMessageBox.activeSelf);
            Assert.Equal("Run 7", MessagePanel_Instance.TitleLabel.text);
            Assert.Equal("End of run", MessagePanel_Instance.MessageLabel.text);
        }
    }
}
