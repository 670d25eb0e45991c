/*
 * Starts the app against the test FlightServer on loopback and checks the start sequence. The
 * sequence connects over TCP, asks for the build version, the opened plan, the configuration files
 * and all panel data, then lays out the panels and camera. Other tests vary one input each: no
 * server, the server build, the display mode, the screen size, a saved panel layout, or a queued
 * message box. Each test gets a fresh engine and temp folder from TestScene.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using EvdaVan.MobileSnapSHOT;
using Host;
using UnityEngine;
using Xunit;
using static EvdaVan.MobileSnapSHOT.ConfigurationFilesLoader;

namespace MobileSnapSHOT.Tests
{
    /// <summary>
    /// The start on the host's scene against the flight server stand-in on loopback.
    /// </summary>
    public class StartTests : TestScene
    {
        public StartTests()
        {
            // Each known flight plan file is served empty, along with "plan.txt". That lets the
            // test check that exactly these names are received and copied into the demo folder.
            Serve(FlyPlanLoader.FlightPlanFileNames.Select(name => (name, "")).Append(("plan.txt", "a plan")).ToArray());
            // One short plane packet is sent at connection time, so the received position becomes
            // non-zero once UDP is working.
            File.WriteAllText(Server.PacketFile, "plane|0.25,0.75\n");
        }

        [Fact]
        public void StartConnectsLoadsTheOpenedPlanAndAppliesTheDisplaySettings()
        {
            // The cube is made before the start, and the final check that it is gone shows the
            // start clears objects already in the scene.
            GameObject cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
            var statics = typeof(ConfigurationFilesLoader).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(f => f.Name.EndsWith("_Instance") && f.Name != "DemoManager_Instance").ToList();
            statics.ForEach(f => f.SetValue(null, null));

            ConfigurationFilesLoader loader = StartApp(1, mobile_display_modes.PILOT_SIM_CTRLS);
            Engine.Run(10);
            // The wait runs at most 50 frames for the first plane packet, so a lost packet fails
            // the assertion instead of hanging the test.
            for (int i = 0; i < 50 && AirplaneController_Instance.receivedPosition == Vector3.zero; i++)
            {
                Engine.Step();
            }

            Assert.All(statics, f => Assert.NotNull(f.GetValue(null)));
            Assert.Contains("Log: TcpInteraction.connectToTcpServer (): connected to localhost:" + Server.TcpPort, Log);
            Assert.True(loader.buildCompatable);
            // The server must see these commands in exactly this order.
            Assert.Equal(new[] { "getBuildVersion", "openLoadedFlightPlan", "getConfigurationFiles", "requestAllPanelData" }, Server.Commands);
            Assert.Equal("a plan", Encoding.UTF8.GetString(TcpFileRequester_Instance.ReceivedFiles["plan.txt"]));
            Assert.Contains("Log: Load configuration files........Done. ", Log);
            Assert.True(SnapShotButtonPanel_Instance.SimulationButton.activeSelf);
            Assert.False(SnapShotButtonPanel_Instance.TriggerCameraButton.activeSelf);
            Assert.Equal(ScreenSettings.LARGE, loader.CurrentScreenSetting);
            Assert.Equal(new Vector3(-400, 300, 0), GagePanel_Instance.HeadingPanel.transform.localPosition);
            Vector3 center = FlyPlanLoader_Instance.FlightPlanCenterObject.transform.position;
            // The camera sits straight above the plan's centre, at the overview distance.
            Assert.Equal(center + Vector3.up * Overview_Instance.GetFlightPlanOverviewDistance(), CameraController_Instance.GetCameraPosition());
            Assert.NotEqual(Vector3.zero, AirplaneController_Instance.receivedPosition);
            Assert.False(cube);
            Assert.Equal(FlyPlanLoader.FlightPlanFileNames.OrderBy(n => n), Directory.GetFiles(DemoManagerScript.DemoFolder).Select(Path.GetFileName).OrderBy(n => n));
        }

        [Fact]
        public void StartWithoutServerLogsTheFailureAndStillLaysOutThePanels()
        {
            // Stopping the server first makes the connection fail at start.
            Server.Stop();

            ConfigurationFilesLoader loader = StartApp(1);

            Assert.Contains(Log, line => line.StartsWith("Error: System.Net.Sockets.SocketException"));
            Assert.False(loader.buildCompatable);
            Assert.Equal(new Vector3(-400, 300, 0), GagePanel_Instance.HeadingPanel.transform.localPosition);
        }

        [Theory]
        [InlineData("1.4.2", true, true)]
        [InlineData("1.4.1", true, false)]
        [InlineData("1.3.9", false, false)]
        public void ServerBuildDecidesCompatibilityAndMissedTriggerSupport(string build, bool compatible, bool missedTriggers)
        {
            // Builds 1.4.2 and above are compatible and support missed-trigger retrieval. Build
            // 1.4.1 is compatible without that support. Build 1.3.9 is neither.
            Server.BuildVersion = build;

            ConfigurationFilesLoader loader = StartApp(1);

            Assert.Equal(compatible, loader.buildCompatable);
            Assert.Equal(compatible, loader.buildMessage == string.Empty);
            Assert.Equal(missedTriggers, FlyPlanLoader_Instance.serverSupportMissedTriggerRetrieval);
            Assert.Equal(!missedTriggers, Log.Contains("Error: <b>Server cannot support retrieval of missed photo triggers. Server build: " + build + "</b>"));
            // An incompatible build's message stays on screen until it is clicked.
            Assert.Equal(!compatible, Engine.DumpScene().Contains("\n  Button rect=(x:50.00, y:1440.00, width:810.00, height:470.00) text=\"The server build " + build));
            // The click lands on the message button. Afterwards no button stays on screen in
            // either case.
            new InputScript(new[] { "1 mouse 540 240", "2 button 0 down" }).Run(3);
            Assert.Equal(!compatible, loader.buildMessageAcknowledged);
            Assert.DoesNotContain("Button rect=", Engine.DumpScene());
        }

        [Theory]
        [InlineData(mobile_display_modes.PILOT, false, false)]
        [InlineData(mobile_display_modes.PILOT_SIM_CTRLS, true, false)]
        [InlineData(mobile_display_modes.PILOT_MASTER_CTRLS, true, true)]
        public void DisplayModePicksItsSettingsResource(mobile_display_modes mode, bool simulation, bool masterControls)
        {
            StartApp(1, mode);

            // Only PILOT hides the simulation button. GPS and camera trigger buttons appear only
            // with master controls.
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

            ConfigurationFilesLoader loader = StartApp(1);

            Assert.Equal(expected, loader.CurrentScreenSetting);
            // The heading panel takes its scale from the first default entry of the chosen panel
            // setting.
            Assert.Equal(loader.CurrentPanelSetting.PanelInfoContainer.DefaultConfigList[0].Scale, GagePanel_Instance.HeadingPanel.transform.localScale.x);
        }

        [Fact]
        public void ResetPanelsSavesTheLayoutThatTheNextStartReadsBack()
        {
            // The first start uses a small screen, so the reset lays out SMALL defaults.
            Screen.SetResolution(480, 800, true);
            Serve(("flightplan.txt", OneStripPlan));
            StartApp(1);
            GagePanel_Instance.HeadingPanel.transform.localPosition = new Vector3(5, 5, 0);

            // A tap on the map opens the config panel, whose reset button is then clicked.
            new InputScript(new[] { "1 tap 240 400", "2 click Reset Panels Button" }).Run(2);

            Vector3 small = new Vector3(-200, 150, 0);
            // The reset puts the heading panel back at the SMALL default, half the LARGE one of
            // (-400, 300, 0).
            Assert.Equal(small, GagePanel_Instance.HeadingPanel.transform.localPosition);
            Restart();
            StartApp(1);
            // After Restart the screen is LARGE. The SMALL position still returns, which shows the
            // saved layout overrides the class default.
            Assert.Equal(ScreenSettings.LARGE, Instance.CurrentScreenSetting);
            Assert.Equal(small, GagePanel_Instance.HeadingPanel.transform.localPosition);
            Assert.Equal(0.5f, GagePanel_Instance.HeadingPanelSize);
            Assert.False(GagePanel_Instance.CourseDeviationPanel.activeSelf);
        }

        [Fact]
        public void MessageBoxRequestIsShownOnTheNextUpdate()
        {
            ConfigurationFilesLoader loader = StartApp(1);

            loader.ResetMessageBox("Run 7", "End of run");

            // The request only queues the box. It stays hidden until the next frame's update.
            Assert.False(MessagePanel_Instance.OKMessageBox.activeSelf);
            Engine.Step();
            Assert.True(MessagePanel_Instance.OKMessageBox.activeSelf);
            Assert.Equal("Run 7", MessagePanel_Instance.TitleLabel.text);
            Assert.Equal("End of run", MessagePanel_Instance.MessageLabel.text);
        }
    }
}
