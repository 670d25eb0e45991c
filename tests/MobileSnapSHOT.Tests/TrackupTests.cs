using System.Globalization;
using System.Linq;
using EvdaVan.MobileSnapSHOT;
using UnityEngine;
using Xunit;
using static EvdaVan.MobileSnapSHOT.ConfigurationFilesLoader;

namespace MobileSnapSHOT.Tests
{
    /// <summary>
    /// A run the server starts, flown in the track-up view with its safe zone, footprint,
    /// start and end lines, photo ticks and deviation gauges, on the host's scene.
    /// </summary>
    public class TrackupTests : TestScene
    {
        // The altitude outline's limit is 5 dots (25 m).
        const string Plan = OneStripPlan
            + "confNavRecord.ils_dots 5\nconfNavRecord.use_photo_msl true\n";

        public TrackupTests()
        {
            Serve(("flightplan.txt", Plan));
            FramesAfterSend = 4;
        }

        /// <summary>
        /// Starts the app with the airplane west of the strip, then (unless run is null) the server
        /// starts the run with a safe zone of the width given, a 0.6 x 0.4 footprint, markers and
        /// the view mode.
        /// </summary>
        void StartRun(string run = "run|1,1,0,4", float width = 0.6f, int viewMode = 5, string plane = "plane|-3,1,90,0.8,1200,false,60,0")
        {
            StartWithPackets(2, "gps|true", "heading|90", plane);
            if (run == null)
            {
                return;
            }
            string left = (1 + width / 2).ToString(CultureInfo.InvariantCulture), right = (1 - width / 2).ToString(CultureInfo.InvariantCulture);
            Send(run, "safeZone|-2," + left + ",2," + left + ",2," + right + ",-2," + right, "footprint|-2.2,1.3,-1.8,1.3,-1.8,0.7,-2.2,0.7",
                "markers|-2.5,1,-3,1,-3.5,1", "viewMode|" + viewMode, "established|true", plane);
        }

        static void Click(string button)
        {
            GameObject.Find(button).SendMessage("OnClick");
            Engine.Run(3);
        }

        static Vector3[] Vertices(string name)
        {
            return GameObject.Find(name).GetComponent<MeshFilter>().sharedMesh.vertices;
        }

        /// <summary>
        /// A vector line's ends seen from above, from the middles of its mesh's first and last
        /// vertex pairs.
        /// </summary>
        static void Line(string name, float x0, float z0, float x1, float z1)
        {
            Vector3[] v = Vertices(name);
            Vector3 start = (v[0] + v[1]) * 0.5f, end = (v[v.Length - 2] + v[v.Length - 1]) * 0.5f;
            Assert.True(Mathf.Abs(start.x - x0) + Mathf.Abs(start.z - z0) + Mathf.Abs(end.x - x1) + Mathf.Abs(end.z - z1) < 1e-3f,
                name + ": " + start.toStringExt() + " " + end.toStringExt());
        }

        /// <summary>
        /// The shown track-up ticks in order, "B" or "O" and the photo's x.
        /// </summary>
        static string Ticks()
        {
            return string.Join(" ", Children(GameObject.Find("Trackup Photo Ticks parent"))
                .Where(t => t.gameObject.activeSelf && t.name.StartsWith("Trackup Photo Tick"))
                .Select(t => t.name.Substring(21, 1) + t.position.x.ToString(CultureInfo.InvariantCulture)));
        }

        [Fact]
        public void ServerRunShowsTheTrackupViewAndItsGaugesUntilItEnds()
        {
            // A second strip, north along x = 3 over photos 5 to 7.
            Serve(("flightplan.txt", Plan + "photo 3 -2\nphoto 3 -1\nphoto 3 0\nstrip 2 1 1 7 1200 true true false 5 7 0.6 0 0\n"));
            StartRun();
            Send("trackupLabels|2.1 km,01:05", "plane|-1,1.05,90,0.8,1210,false,60,0");

            Assert.True(GlobalVariables.runInProgress && SnapShotInteraction_Instance.IsRunStarted && TrackupView_Instance.TrackUpMode);
            Assert.Equal(camera_views.TRACKUP, CameraController_Instance.CurrentView);
            // The camera turns with the run, so the run points up.
            Assert.Equal(90f, CameraController_Instance.TrackupCamera.transform.eulerAngles.y, 3);
            Assert.Equal(new[] { 0f, 1, 2, 3, 4 }, FlyPlanLoader_Instance.selectedRun.photo_x_z_distance_to_run_start.Select(d => d.x));
            Line("Vector Safe Zone Left", -2, 1.3f, 2, 1.3f);
            Line("Vector Safe Zone Right", -2, 0.7f, 2, 0.7f);
            Line("Vector Safe Zone Top", -2, 1.3f, -2, 0.7f);
            Line("Vector Safe Zone Bottom", 2, 1.3f, 2, 0.7f);
            // The 0.6 x 0.4 footprint around the airplane at (-1, 1.05), flying east.
            Line("Vector Trackup Box Left", -0.8f, 1.35f, -0.8f, 0.75f);
            Line("Vector Trackup Box Right", -0.8f, 1.35f, -1.2f, 1.35f);
            Line("Vector Trackup Box Top", -1.2f, 1.35f, -1.2f, 0.75f);
            Line("Vector Trackup Box Bottom", -0.8f, 0.75f, -1.2f, 0.75f);
            // The start and end lines reach out from the run's ends, ten strip lengths less one.
            Line("Vector TrackupStartVectorLine", -2, 1, -38, 1);
            Line("Vector TrackupEndVectorLine", 38, 1, 2, 1);
            Assert.Equal(new Vector3(-3, 0, 1), GameObject.Find("Trackup Marker 2").transform.position);
            Assert.Equal("B-2 O-1 B0 O1 B2", Ticks());
            Assert.Equal("01:05", GameObject.Find("Trackup Third Person Panel/Time Label").GetComponent<UILabel>().text);
            // Each planned photo of the run shows its line, blue and orange in turn.
            Assert.Equal("B O B O B - - -", string.Join(" ", FlyPlanLoader_Instance.photoPositions.Select(p => p.photoLine == null || !p.photoLine.active ? "-" : p.photoLine.color == Color.blue ? "B" : "O")));
            Assert.True(GameObject.Find("Cross Track Deviation").activeSelf);
            // No colours saved yet: the bar is opaque green and cyan.
            Assert.Equal("Colors RGBA(0, 255, 0, 255) RGBA(0, 255, 255, 255) RGBA(0, 0, 0, 255)", GameObject.Find("Cross Track Deviation").GetComponent<MeshRenderer>().sharedMaterial.name);
            Vector3[] course = Vertices("Course Deviation");
            Vector3[] altitude = Vertices("Right Altitude Deviation");

            // The course gauge takes the heading line the airplane had before the packet.
            Send("heading|80", "plane|-0.5,1.1,80,0.8,1200,false,60,0");
            Send("plane|-0.4,1.1,80,0.8,1190,false,60,0");
            Assert.NotEqual(altitude[1], Vertices("Right Altitude Deviation")[1]);
            Assert.NotEqual(course[1], Vertices("Course Deviation")[1]);

            // Planned photos below the first index of this session's taken photos lose their
            // track-up look too.
            FlyPlanLoader_Instance.UpdateIndexMin = 3;
            Send("runEnd|");
            Assert.False(GlobalVariables.runInProgress || SnapShotInteraction_Instance.IsRunStarted || TrackupView_Instance.TrackUpMode);
            Assert.Equal(camera_views.OVERVIEW, CameraController_Instance.CurrentView);
            Assert.Null(GameObject.Find("Safe Zone Parent Object"));
            Assert.Null(GameObject.Find("Trackup Photo Ticks parent"));
            Assert.Null(GameObject.Find("Left Altitude Deviation"));
            Assert.DoesNotContain(FlyPlanLoader_Instance.photoPositions, p => p.photoLine?.active == true);

            // The next, shorter run shows only its own ticks and planned photos.
            Send("run|2,1,5,7", "viewMode|5");
            Engine.Run(10);
            Assert.Equal("B3 O3 B3", Ticks());
            Assert.Equal(new[] { 5, 6, 7 }, FlyPlanLoader_Instance.photoPositions.FindAll(p => p.photoLine?.active == true).Select(p => FlyPlanLoader_Instance.photoPositions.IndexOf(p)));
        }

        [Fact]
        public void TrackupAndThirdPersonButtonsSwitchTheViewDuringTheRun()
        {
            // Online, then offline once the online view's photo lines are drawn.
            StartRun();
            Send("viewMode|3");
            Engine.Run(10);

            Click("Trackup Button");
            Assert.False(TrackupView_Instance.TrackUpMode || SnapShotButtonPanel_Instance.TrackupButton.IsTrackup);
            Assert.Equal(camera_views.OVERVIEW, CameraController_Instance.CurrentView);
            Assert.True(GlobalVariables.runInProgress);

            Click("Trackup Button");
            Assert.True(TrackupView_Instance.TrackUpMode);
            Assert.Equal(camera_views.TRACKUP, CameraController_Instance.CurrentView);
            // Every photo line of the run had to be switched on again: the refresh is done.
            Assert.False(TrackupView_Instance.isRefreshSelectedPhotos);

            Click("Third Person Button");
            Assert.True(ThirdPersonButtonScript.IsThirdPerson);
            Assert.Equal(camera_views.TRACKUP_TP, CameraController_Instance.CurrentView);
            Assert.True(CameraController_Instance.GetCurrentViewingCamera().transform.position.x < AirplaneController_Instance.transform.position.x);
            Click("Third Person Button");
            Assert.Equal(camera_views.TRACKUP, CameraController_Instance.CurrentView);
        }

        [Theory]
        [InlineData(1f, 4, "plane|-3,1,90,0.8,1200,false,60,0", 2f)]
        [InlineData(1f, 3, "plane|-3,2,90,0.8,1200,false,60,0", 7f)]
        public void SafeZoneWidthSetsItsSidesTheTicksAndTheOnlineCameraDistance(float width, int viewMode, string plane, float distance)
        {
            StartRun(width: width, viewMode: viewMode, plane: plane);

            Line("Vector Safe Zone Left", -2, 1 + width / 2, 2, 1 + width / 2);
            Line("Vector Safe Zone Right", -2, 1 - width / 2, 2, 1 - width / 2);
            // Online the camera is the zone's width plus 1 above the airplane, offline 7 times its
            // distance to the line.
            Assert.Equal(distance, CameraController_Instance.GetCameraDistance(), 3);
            Assert.Equal(width / 4, Vertices("Trackup Photo Tick - Blue #0").Max(v => v.x), 3);
        }

        [Theory]
        [InlineData(1200f, 0.3f, 0.9f)]
        [InlineData(1212.5f, 0.45f, 0.9f)]
        [InlineData(1187.5f, 0.15f, 0.2f)]
        [InlineData(1300f, 0.6f, 0.9f)]
        public void AltitudeOutlineWidensAboveAndNarrowsBelowTheRunUpToItsLimit(float altitude, float outline, float u)
        {
            StartRun();
            Send("plane|-1,1,90,0.8," + altitude.ToString(CultureInfo.InvariantCulture) + ",false,60,0");

            Vector3[] right = Vertices("Right Altitude Deviation");
            Assert.Equal(1 - 0.3f, right[0].z, 3);
            Assert.Equal(1 - outline, right[1].z, 3);
            Assert.Equal(u, GameObject.Find("Right Altitude Deviation").GetComponent<MeshFilter>().sharedMesh.uv[1].x, 3);
        }

        [Theory]
        [InlineData(1.001f, 0)]
        [InlineData(1.05f, -1)]
        [InlineData(0.95f, 1)]
        public void CrossTrackBarShowsEightTimesTheOffsetOnItsSideBeyondTwoMetres(float z, int side)
        {
            StartRun();
            Send("plane|-1," + z.ToString(CultureInfo.InvariantCulture) + ",90,0.8,1200,false,60,0");

            Assert.Equal(side != 0, GameObject.Find("Cross Track Deviation") != null);
            if (side != 0)
            {
                Vector3[] bar = Vertices("Cross Track Deviation");
                // The border's inner and outer edges lie its width inside and outside the bar.
                Assert.Equal(side * 0.4f, (bar[5].x - bar[4].x + bar[1].x - bar[0].x) / 2, 3);
            }
        }

        [Theory]
        [InlineData("run|1,1,4,0", "B2 O1 B0 O-1 B-2", false)]
        [InlineData("run|1,1,0,4,1200,1210,1220,1230,1240", "B-2 B-1 B0 B1 B2", true)]
        public void TicksAlternateBlueAndOrangeFromTheApproachedPhotoUnlessMslIsUsed(string run, string ticks, bool msl)
        {
            StartRun(run);

            Assert.Equal(ticks, Ticks());
            Assert.Equal(msl, FlyPlanLoader_Instance.selectedRun.hasMslData);
        }

        [Fact]
        public void ARunStartedDuringAnotherShowsOnlyItsOwnTicks()
        {
            StartRun();
            Send("run|1,1,1,3");

            Assert.Equal("B-1 O0 B1", Ticks());
        }

        [Fact]
        public void DeviationColoursChangedInARunAreSavedAndReadBackOnTheNextStart()
        {
            StartRun();
            Send("deviationColors|10 20 30 255,40 50 60 255,70 80 90 255,100 110 120 255,130 140 150 255");
            Restart();
            StartRun(plane: "plane|-3,1.05,90,0.8,1200,false,60,0");

            Assert.Equal(new Color32(10, 20, 30, 255), AltitudeDeviationDisplayer_Instance.insideColor);
            Assert.Equal(new Color32(40, 50, 60, 255), AltitudeDeviationDisplayer_Instance.outsideColor);
            Assert.Equal(new Color32(70, 80, 90, 255), CrossTrackDeviationDisplayer_Instance.leftColor);
            Assert.Equal(new Color32(100, 110, 120, 255), CrossTrackDeviationDisplayer_Instance.rightColor);
            Assert.Equal(new Color32(130, 140, 150, 255), CourseDeviationDisplayer_Instance.displayColor);
            Assert.Equal("Colors RGBA(70, 80, 90, 255) RGBA(100, 110, 120, 255) RGBA(0, 0, 0, 255)", GameObject.Find("Cross Track Deviation").GetComponent<MeshRenderer>().sharedMaterial.name);
        }
    }
}
