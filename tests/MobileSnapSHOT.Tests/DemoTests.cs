using System.IO;
using System.Linq;
using EvdaVan.MobileSnapSHOT;
using Host;
using UnityEngine;
using Xunit;
using static EvdaVan.MobileSnapSHOT.ConfigurationFilesLoader;

namespace MobileSnapSHOT.Tests
{
    /// <summary>
    /// A demo start, as in a fresh process, flies the flight plan that a normal start kept by
    /// itself.
    /// </summary>
    public class DemoTests : TestScene
    {
        // Strip 1 north-east from (0, 0), photos 0.5 apart; strip 2 south along x = 3.2, 0.8 apart.
        const string Plan = "photo 0 0\nphoto 0.35 0.35\nphoto 0.7 0.7\nphoto 1.05 1.05\nphoto 3.2 -0.8\nphoto 3.2 -1.6\nphoto 3.2 -2.4\nphoto 3.2 -3.2\n"
            + "strip 1 1 1 7 1000 true true false 0 3 0.5 0 0\nstrip 2 1 1 7 1000 true true false 4 7 0.5 0 0\n";

        public DemoTests()
        {
            // A fresh process: the plan that an earlier normal start kept, no state of that start.
            Directory.CreateDirectory(Path.Combine(Dir, "data"));
            Directory.CreateDirectory(DemoManagerScript.DemoFolder);
            File.WriteAllText(Path.Combine(DemoManagerScript.DemoFolder, "flightplan.txt"), Plan);
            FreshStatics();
            Scene.Build(new SceneOptions { Demo = true });
            // Half-second frames keep the flight short: the scene's airplane flies 0.075 a frame
            // on a run, which starts half a strip before its first photo.
            Engine.FrameTime = 0.5f;
            Engine.Run(4);
        }

        /// <summary>
        /// The line selected on the map and the run select button clicked: after its countdown the
        /// run, then the frames until its end messages are done.
        /// </summary>
        static void FlyRun(int strip, bool fromStart)
        {
            SnapShotInteraction_Instance.SelectedStrip = FlyPlanLoader_Instance.strips[strip];
            SnapShotInteraction_Instance.IsStartPointSelected = fromStart;
            GameObject.Find("Run Select Button").SendMessage("OnClick");
            Engine.Run(6);
            Assert.True(SnapShotInteraction_Instance.IsRunStarted && AirplaneController_Instance.AFScript.enabled);
            for (int i = 0; i < 100 && (SnapShotInteraction_Instance.IsRunStarted || AirplaneController_Instance.DemoEndStarted); i++)
            {
                Engine.Step();
            }
        }

        static Vector3[] Taken()
        {
            return FlyPlanLoader_Instance.photoUpdatePositions.Select(p => p.position).ToArray();
        }

        static Vector3[] Planned(params int[] ids)
        {
            return ids.Select(i => FlyPlanLoader_Instance.photoPositions[i].GetFlatPosition()).ToArray();
        }

        [Fact]
        public void DemoCirclesTheSavedPlanAndFliesARunTakingEachPlannedPhoto()
        {
            Assert.Equal(2, FlyPlanLoader_Instance.strips.Count);
            Assert.NotNull(GameObject.Find("Overview Strip Displayer - new"));
            Transform waypoints = DemoManager_Instance.WaypointParent;
            Vector3 center = FlyPlanLoader_Instance.FlightPlanCenterPos;
            Assert.Equal(8, waypoints.childCount);
            Assert.All(Enumerable.Range(0, 8), i => Assert.Equal(DemoManager_Instance.DemoWPDistance, Vector3.Distance(center, waypoints.GetChild(i).position), 3));
            Vector3 circling = AirplaneController_Instance.transform.position;
            Engine.Run(4);
            Assert.NotEqual(circling, AirplaneController_Instance.transform.position);
            Assert.True(AirplaneController_Instance.GetComponent<WaypointsScript>().enabled);

            FlyRun(0, false);

            // Flown from the diagonal strip's far end, each photo taken once as the airplane passed
            // it; the first one past the 1.5 s start countdown.
            Assert.Equal(Planned(3, 2, 1, 0), Taken());
            // The track-up view's list of the run keeps its flying order.
            Assert.Equal(Planned(3, 2, 1, 0), TrackupView_Instance.SelectedPhotosList.Select(p => p.GetFlatPosition()));
            Assert.Equal("Line 1 completed\n\n4 photos fired out of 4 photos planned", StatusPanel_Instance.EndOfRunLabel.text);
            Assert.False(AirplaneController_Instance.AFScript.enabled);
            Assert.True(AirplaneController_Instance.GetComponent<WaypointsScript>().enabled);
            Assert.Null(GameObject.Find("Photo id:0,legId:1,stripId:1"));
            // Nothing a demo start leaves unset (the ferry plans) was reached.
            Assert.DoesNotContain(Log, l => l.StartsWith("Exception"));
        }

        [Fact]
        public void ConfigurationFilesLoadInDemoModeFromTheKeptFiles()
        {
            Instance.LoadConfigurationFiles();

            Assert.Contains("Log: Load configuration files........Done. ", Log);
            Assert.DoesNotContain(Log, l => l.StartsWith("Error"));
        }

        [Fact]
        public void EachRunSetsItsOwnPhotoTriggersAfresh()
        {
            FlyRun(0, true);
            FlyRun(1, true);

            Assert.Equal(Planned(0, 1, 2, 3, 4, 5, 6, 7), Taken());
            Assert.Equal(4, DemoManager_Instance.DemoRunCount);
        }

        [Fact]
        public void PhotosPassedBeforeTheStartCountdownEndsAreNotTaken()
        {
            // The run starts a tenth of the strip before its first photo: the airplane is at the
            // photo's trigger within the 1.5 s countdown.
            DemoManager_Instance.DemoRunStartOffset = 0.1f;

            FlyRun(0, true);

            Assert.Equal(Planned(1, 2, 3), Taken());
        }
    }
}
