using System.IO;
using System.Linq;
using EvdaVan.MobileSnapSHOT;
using UnityEngine;
using Xunit;
using static EvdaVan.MobileSnapSHOT.ConfigurationFilesLoader;

namespace MobileSnapSHOT.Tests
{
    /// <summary>
    /// The ferry plans the server sends, shown at the start on the host's scene, and the MSL
    /// triangles of a run the server starts with a planned altitude per photo.
    /// </summary>
    public class FerryMslTests : TestScene
    {
        const string Plan = OneStripPlan
            + "confNavRecord.use_photo_msl true\n";

        // Harbour 6 x 6 around (0, -1.5), the current plan; Ridge around (3.5, -1.3), whose 3D
        // label (4 x 0.5, 0.6 south of the pin) overlaps Harbour's.
        const string Ferry = "ferry 12 Coast 1 Harbour true\npoint -3 -4.5\npoint 3 -4.5\npoint 3 1.5\npoint -3 1.5\n"
            + "ferry 12 Coast 2 Ridge false\npoint 1.5 -3\npoint 5.5 -3\npoint 5.5 0.4\npoint 1.5 0.4\n";

        public FerryMslTests()
        {
            Serve(("flightplan.txt", Plan));
        }

        /// <summary>
        /// Starts the app with the ferry file (none when null) and runs until the server has sent
        /// the packets.
        /// </summary>
        void Start(string ferry, params string[] packets)
        {
            if (ferry != null)
            {
                Serve((FerryPlanLoader.FerryPlanFileName, ferry));
            }
            StartWithPackets(3, packets);
        }

        [Fact]
        public void FerryPlansShowBordersLabelsPinsAndTheCurrentPlansCrosshairAndCircles()
        {
            Start(Ferry);

            FerryPlanLoader ferry = FerryPlanLoader_Instance;
            FerryPlan harbour = ferry.CurrentPlan;
            // With a flight plan loaded the pilot does not ferry.
            Assert.False(ferry.IsFerryMode);
            Assert.Equal("1. Harbour", harbour.displayName);
            Near(new Vector3(0f, 0f, -1.5f), harbour.center);
            Assert.Equal(6f, harbour.PlanSize);
            // The list: one entry per plan, one under the other.
            Assert.Equal(new[] { "1. Harbour", "2. Ridge" }, Children(ferry.parent2DLabels).Select(t => t.GetComponent<UILabel>().text));
            Assert.Equal(new[] { 0f, -40f }, Children(ferry.parent2DLabels).Select(t => t.localPosition.y));
            // The pins at the plans' centres, the current one red.
            Transform[] pins = Children(ferry.parent3DPins);
            Near(new Vector3(3.5f, 0f, -1.3f), pins[1].position);
            Assert.Equal(new[] { "1", "2" }, pins.Select(p => p.Find("Ferry Pin Number").GetComponent<TextMesh>().text));
            Assert.Equal(new[] { "1. Harbour", "2. Ridge" }, pins.Select(p => p.Find("Ferry 3D Label").GetComponent<TextMesh>().text));
            Assert.Equal(new[] { Color.red, Color.grey }, pins.Select(p => p.Find("Ferry Pin Base").GetComponent<Renderer>().material.color));
            // Both outlines, closed.
            Assert.Equal(new[] { "Vector Border Points for fp: Harbour", "Vector Border Points for fp: Ridge" }, Children(ferry.parentBorders).Select(t => t.name));
            Vector3[] ridge = Children(ferry.parentBorders)[1].GetComponent<MeshFilter>().sharedMesh.vertices;
            Vector3 first = (ridge[0] + ridge[1]) * 0.5f;
            Near(new Vector3(1.5f, first.y, -3f), first);
            Near(first, (ridge[ridge.Length - 2] + ridge[ridge.Length - 1]) * 0.5f);
            // The crosshair across the current plan's centre, east-west and north-south, and five
            // rings of 10 to 50 around it; none for Ridge.
            Vector3 cross = new Vector3(0f, ferry.CrosshairOffset, -1.5f);
            Near(cross + Vector3.right * 50f, harbour.crossLine1.points3[0]);
            Near(cross + Vector3.forward * 50f, harbour.crossLine2.points3[0]);
            Assert.Equal(new[] { "Cross Line 1 for fp: Harbour", "Cross Line 2 for fp: Harbour" }, Children(ferry.parentCrosshairLines).Select(t => t.name.Substring(7)));
            Assert.Equal(5, Children(ferry.parentCocentricCircles).Length);
            for (int i = 0; i < 5; i++)
            {
                Transform ring = harbour.concentricCircles[i].vectorObject.transform;
                Vector3[] points = harbour.concentricCircles[i].points3.Select(ring.TransformPoint).ToArray();
                Near(cross, points.Take(points.Length - 1).Aggregate((a, b) => a + b) / (points.Length - 1));
                Assert.Equal(10f * (i + 1), Vector3.Distance(cross, points[0]), 3);
            }
        }

        [Fact]
        public void OverlappingPinLabelsPushEachOtherApartUntilTheyNoLongerOverlap()
        {
            // Triggers come with the physics step, every 10 s in a live session: frames of 1 s.
            Engine.FrameTime = 1f;
            Start(Ferry);
            Transform[] labels = Children(FerryPlanLoader_Instance.parent3DPins).Select(p => p.Find("Ferry 3D Label")).ToArray();
            Assert.True(labels[0].GetComponent<Collider>().bounds.Intersects(labels[1].GetComponent<Collider>().bounds));

            Engine.Run(60);
            float harbourZ = labels[0].position.z, ridgeZ = labels[1].position.z;
            Assert.True(harbourZ < -2.1f && ridgeZ > -1.9f, harbourZ + " " + ridgeZ);
            Assert.False(labels[0].GetComponent<Collider>().bounds.Intersects(labels[1].GetComponent<Collider>().bounds));
            Engine.Run(20);
            Assert.Equal(new[] { harbourZ, ridgeZ }, labels.Select(l => l.position.z));
        }

        [Theory]
        // No ferry file: no plans, no ferry mode, also without a flight plan.
        [InlineData(null, false, 0, false, 0)]
        // Ferry plans (none current) and no flight plan: ferry mode.
        [InlineData("ferry 1 P 1 A false\npoint 0 0\npoint 1 0\nferry 1 P 2 B false\npoint 0 1\n", false, 2, true, 0)]
        // A line that cannot be read and a plan without points are logged and skipped.
        [InlineData("point 5 5\nferry 1 P x Bad true\nferry 1 P 2 Empty true\nferry 1 P 3 C true\npoint 0 0\nline 1\n", true, 1, false, 4)]
        public void FerryModeWithoutAFlightPlanAndUnreadableLinesSkipped(string file, bool flightPlan, int plans, bool ferryMode, int errors)
        {
            if (!flightPlan)
            {
                File.Delete(Path.Combine(Server.Folder, "flightplan.txt"));
            }
            Start(file);

            Assert.Equal(plans, FerryPlanLoader_Instance.parent3DPins.transform.childCount);
            Assert.Equal(ferryMode, FerryPlanLoader_Instance.IsFerryMode);
            Assert.Equal(errors, Log.Count(l => l.StartsWith("Error: FerryPlanLoader.LoadFerryPlanFiles (): " + FerryPlanLoader.FerryPlanFileName)));
        }

        [Fact]
        public void FerryOnlyStartFramesTheCurrentPlan()
        {
            File.Delete(Path.Combine(Server.Folder, "flightplan.txt"));
            Start(Ferry);

            // Harbour, 6 wide around (0, -1.5), fits across the narrower side of the screen.
            Camera camera = CameraController_Instance.OverviewCamera;
            Near(new Vector3(0f, 0f, -1.5f), FlyPlanLoader_Instance.FlightPlanCenterObject.transform.position);
            Near(new Vector3(0f, FlyPlanLoader_Instance.DefaultCameraHeight, -1.5f), camera.transform.position);
            Assert.Equal(6f * 1.25f, camera.orthographicSize * 2f * Mathf.Min(1f, camera.aspect), 4);
        }

        [Fact]
        public void MslRunShowsATriangleAndLabelAtEachPhotoAheadOfTheAirplane()
        {
            Start(null, "gps|true", "heading|90", "plane|-3,1,90,0.8,1200,false,60,0",
                "run|1,1,0,4,1180,1200,1220,1240,1230", "plane|-1.5,1,90,0.8,1210,false,60,0");

            Transform displayer = MslTrianglesDisplayer_Instance.transform;
            Transform[] triangles = Enumerable.Range(0, 5).Select(i => displayer.Find("MSL Triangle " + i)).ToArray();
            Transform[] labels = Enumerable.Range(0, 5).Select(i => displayer.Find("MSL Triangle Label " + i)).ToArray();
            // Photo 0 is behind the airplane.
            Assert.Equal(new[] { false, true, true, true, true }, triangles.Select(t => t.gameObject.activeSelf));
            Assert.Equal(new[] { false, true, true, true, true }, labels.Select(t => t.gameObject.activeSelf));
            Near(new Vector3(-1f, 0.01f, 1f), triangles[1].position);
            Near(triangles[1].position, labels[1].position);
            // At 1210 the airplane is to descend to photo 1 (1200), to climb to the others: down
            // points back along the run (west), up along it (east).
            Assert.Equal(new[] { 270f, 90f, 90f, 90f }, triangles.Skip(1).Select(t => Mathf.Round(t.eulerAngles.y)));
            Assert.Equal(new[] { "-10", "+10", "+30", "+20" }, labels.Skip(1).Select(t => t.GetComponent<TextMesh>().text));
            // The small plane panel found its anchors when it woke.
            Assert.NotNull(MslSmallPlanePanel_Instance.AnchorOrginInTopDownMode);
            Assert.NotNull(MslSmallPlanePanel_Instance.AnchorOrginInThirdPersonMode);
        }

        [Theory]
        // A run without a planned altitude per photo.
        [InlineData("run|1,1,0,4")]
        // The run over: the triangles are released and hidden.
        [InlineData("run|1,1,0,4,1180,1200,1220,1240,1230", "runEnd|")]
        public void NoTrianglesWithoutMslDataOrAfterTheRun(params string[] run)
        {
            Start(null, new[] { "gps|true", "plane|-3,1,90,0.8,1200,false,60,0" }.Concat(run).ToArray());

            // The run's line stays selected after it.
            Assert.Equal(1, SnapShotInteraction_Instance.SelectedStrip.id);
            Assert.DoesNotContain(Children(MslTrianglesDisplayer_Instance.gameObject), t => t.gameObject.activeSelf);
        }
    }
}
