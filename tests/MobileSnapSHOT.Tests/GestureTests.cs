using System.Globalization;
using System.Linq;
using EvdaVan.MobileSnapSHOT;
using Host;
using UnityEngine;
using Xunit;
using static EvdaVan.MobileSnapSHOT.ConfigurationFilesLoader;

namespace MobileSnapSHOT.Tests
{
    /// <summary>
    /// The map's gestures and the run planning, delivered as the host's input script
    /// does, to the app started on the host's scene against the flight server stand-in.
    /// </summary>
    public class GestureTests : TestScene
    {
        // Strip 1 east along z = 0 (leg 1 photos 0-3, leg 2 on top over photos 0-2); strip 2 steep,
        // south-east from photo 4 to photo 7 in steps of (0.75, -1).
        const string Plan = "photo 0 0\nphoto 1 0\nphoto 2 0\nphoto 3 0\nphoto -1 -0.5\nphoto -0.25 -1.5\nphoto 0.5 -2.5\nphoto 1.25 -3.5\n"
            + "strip 1 1 1 7 1000 true true false 0 3 0.5 1 1\nstrip 1 1 2 7 1000 true true false 0 2 0.5 0 0\n"
            + "strip 2 1 1 7 1000 true true false 4 7 0.5 2 2\n";

        public GestureTests()
        {
            Serve(("flightplan.txt", Plan));
            StartApp(10);
        }

        static FlyPlanStrip Strip(int index) => FlyPlanLoader_Instance.strips[index];

        /// <summary>The screen point showing a point of the plan, as "x y".</summary>
        static string At(float east, float north)
        {
            Vector3 s = Camera.main.WorldToScreenPoint(new Vector3(east, FlyPlanStrip.Height, north));
            return s.x.ToString(CultureInfo.InvariantCulture) + " " + s.y.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>Runs input script lines (frames counted from now) and a frame after the last.</summary>
        static void Play(params string[] lines)
        {
            new InputScript(lines).Run(lines.Max(l => int.Parse(l.Split(' ')[0])) + 1);
        }

        static GameObject StartTriangle(int strip) => Strip(strip).startTriangleGo;

        [Fact]
        public void TapsSelectAndDeselectCtrlTapMovesTheAirplaneDragPansPinchZoomsAndSwipeSteps()
        {
            SnapShotInteraction interaction = SnapShotInteraction_Instance;
            // Where legs overlap the top one is selected, entered from the end nearer the tap.
            Play("1 tap " + At(0.5f, 0.02f));
            Assert.Same(Strip(1), interaction.SelectedStrip);
            Assert.True(interaction.IsStartPointSelected);
            Play("1 tap " + At(2.6f, 0));
            Assert.Same(Strip(0), interaction.SelectedStrip);
            Assert.False(interaction.IsStartPointSelected);
            Play("1 tap " + At(3f, -2f));
            Assert.Null(interaction.SelectedStrip);

            Play("1 key LeftControl down", "2 tap " + At(1f, -1f), "3 key LeftControl up");
            float[] moved = Server.Commands.Single(c => c.StartsWith("MoveAirplane ")).Split(' ').Skip(1).Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
            Assert.Equal(1f, moved[0], 3);
            Assert.Equal(-1f, moved[2], 3);
            Assert.Null(interaction.SelectedStrip);

            // The plan follows the finger: the camera's pivot moves against the drag.
            Transform center = FlyPlanLoader_Instance.FlightPlanCenterObject.transform;
            Vector3 before = center.position;
            Play("1 drag started " + At(0, 0), "2 drag updated " + At(0.5f, 0), "3 drag ended " + At(1f, 0.5f));
            Near(before - new Vector3(1f, 0, 0.5f), center.position);

            float distance = CameraController_Instance.GetCameraDistance();
            Play("1 pinch started 10", "2 pinch updated 10", "3 pinch ended 0");
            Assert.Equal(distance - (distance * 0.01f * 10f), CameraController_Instance.GetCameraDistance(), 4);

            Transform uiCamera = GameObject.Find("UI Camera 3D").transform;
            Play("1 swipe 100 500 600 550 0.2");
            Near(GameObject.Find("UI Camera Targets/Target 2").transform.position, uiCamera.position);
            Play("1 swipe 600 500 100 500 0.2", "2 swipe 600 500 100 500 0.2");
            Near(GameObject.Find("UI Camera Targets/Target 1").transform.position, uiCamera.position);

            // A tap on a panel punches it and leaves it at its scale.
            GameObject panel = GameObject.Find("UI Camera Targets/Swipe Panel 1");
            panel.transform.position = new Vector3(2f, 1.5f, -2f);
            Play("1 tap " + At(2f, -2f));
            Engine.Run(10);
            Assert.True(panel.transform.localScale.x < 0);
            Engine.Run(20);
            Assert.Equal(Vector3.one, panel.transform.localScale);
        }

        /// <summary>
        /// Zoomed out past the airplane's colliders, a tap where nothing lies throws nothing, and a
        /// drag from one empty corner to the other pans the plan with the finger.
        /// </summary>
        [Fact]
        public void ATapAndADragWhereNothingLiesThrowNothingAndPanWithTheFinger()
        {
            Play("1 pinch started -100", "2 pinch updated -100", "3 pinch updated -100", "4 pinch updated -100", "5 pinch ended 0");
            Engine.Run(30);
            Play("1 tap 10 10");
            Assert.DoesNotContain(Log, l => l.Contains("Exception"));

            Transform center = FlyPlanLoader_Instance.FlightPlanCenterObject.transform;
            Vector3 before = center.position;
            Vector3 move = Camera.main.ScreenToWorldPoint(new Vector3(1070, 1910, 1)) - Camera.main.ScreenToWorldPoint(new Vector3(10, 10, 1));
            Play("1 drag started 10 10", "2 drag updated 500 900", "3 drag ended 1070 1910");
            Assert.Equal(before.x - move.x, center.position.x, 3);
            Assert.Equal(before.z - move.z, center.position.z, 3);
        }

        [Fact]
        public void AStripEndDraggedToAPhotoAResetAndTwoPicksReachTheServerAndTheMap()
        {
            Play("1 click Adjust Line Button", "2 mouse " + At(-1f, -0.5f), "3 button 1 down", "4 mouse " + At(0.2f, -2f), "5 mouse " + At(0.5f, -2.5f), "6 button 1 up");
            Assert.Contains("AdjustALineByIndex 2 1 1 4 6", Server.Commands);
            // The moved end stays hidden under its indicator until the strips are redrawn.
            Assert.False(StartTriangle(2).activeSelf);
            Assert.Equal(Strip(2).startTriangleGo.transform.position, GameObject.Find("Selected Leg Indicator Go").transform.position);

            Play("1 click Reset Sequence Button");
            Assert.Equal("ManualSequenceRuns", Server.Commands.Last());
            Assert.True(StartTriangle(2).activeSelf && !GameObject.Find("Selected Leg Indicator Go"));
            Assert.All(FlyPlanLoader_Instance.strips, s => Assert.True(s.sequenceNumber == -1 && s.photoOnIndex == -1));

            Play("1 click Sequence Button", "2 mouse " + At(1f, -3.2f), "3 button 1 down", "4 button 1 up",
                "5 mouse " + At(0.4f, 0), "6 button 1 down", "7 button 1 up");
            Assert.Equal(new[] { 2, 1 }, new[] { Strip(1).sequenceNumber, Strip(2).sequenceNumber });
            Assert.Equal(new[] { 0, 7 }, new[] { Strip(1).photoOnIndex, Strip(2).photoOnIndex });
            Assert.Equal("1", Strip(2).sequenceNumberTextMesh.text);
            Assert.True(Strip(2).sequenceNumberGo.activeInHierarchy);
            Assert.True(GameObject.Find("Run Sequence Script/Leading Strip Indicator").activeSelf);
            Assert.False(AdjustLineButtonScript.isAdjustLineExec || SnapShotInteraction_Instance.IsAdjustLine);
        }

        /// <summary>
        /// A strip end let go snaps to the photo nearest the finger's place along the strip, within
        /// the photos it may reach; on a steep strip the place follows the finger's north.
        /// </summary>
        [Theory]
        [InlineData(true, 2, 0.5f, -1.5f, "AdjustALineByIndex 2 1 1 4 5")]
        [InlineData(true, 2, 3f, -6f, "AdjustALineByIndex 2 1 1 4 6")]
        [InlineData(false, 0, 1.2f, 0.3f, "AdjustALineByIndex 1 1 1 3 1")]
        [InlineData(false, 0, -2f, 0f, "AdjustALineByIndex 1 1 1 3 1")]
        [InlineData(false, 0, 3.3f, 0.1f, null)]
        public void AnEndLetGoSnapsToTheNearestPhotoItMayReach(bool start, int strip, float east, float north, string command)
        {
            Vector3 end = (start ? Strip(strip).startTriangleGo : Strip(strip).endTriangleGo).transform.position;
            Play("1 click Adjust Line Button", "2 mouse " + At(end.x, end.z), "3 button 1 down", "4 mouse " + At(east, north), "5 button 1 up");

            Assert.Equal(command, Server.Commands.SingleOrDefault(c => c.StartsWith("AdjustALineByIndex")));
        }

        /// <summary>
        /// A pick takes the nearest shown strip whose foot of the perpendicular lies on it (the top
        /// leg where legs overlap), entered from its first photo when picked in its first half.
        /// </summary>
        [Theory]
        [InlineData(2.5f, 0.05f, 0, 3)]
        [InlineData(0.5f, 0.05f, 1, 0)]
        [InlineData(-0.5f, 0f, -1, 0)]
        [InlineData(3f, -2f, -1, 0)]
        public void APickTakesTheNearestStripAndTheEndOfTheHalfPicked(float east, float north, int strip, int entry)
        {
            Play("1 click Reset Sequence Button", "2 click Sequence Button", "3 mouse " + At(east, north), "4 button 1 down", "5 button 1 up");

            int[] picked = Enumerable.Range(0, 3).Where(i => Strip(i).sequenceNumber == 1).ToArray();
            Assert.Equal(strip < 0 ? new int[0] : new[] { strip }, picked);
            if (strip >= 0)
            {
                Assert.Equal(entry, Strip(strip).photoOnIndex);
            }
        }

        [Fact]
        public void ATouchPicksOrMovesAnEndOnlyWhenHeldHalfASecond()
        {
            Play("1 touchsupported true", "1 click Adjust Line Button", "2 touch began " + At(-1f, -0.5f), "3 wait 600",
                "3 touch stationary " + At(-1f, -0.5f), "4 touch moved " + At(0.5f, -2.5f), "5 touch ended " + At(0.5f, -2.5f), "6 touch none");
            Assert.Contains("AdjustALineByIndex 2 1 1 4 6", Server.Commands);

            string[] quick = { "1 touch began " + At(1f, -3.2f), "2 touch ended " + At(1f, -3.2f), "3 touch none" };
            Play(new[] { "1 click Reset Sequence Button", "1 click Sequence Button" }.Concat(quick).ToArray());
            Assert.Equal(-1, Strip(2).sequenceNumber);
            Play("1 touch began " + At(1f, -3.2f), "2 wait 600", "2 touch stationary " + At(1f, -3.2f), "3 touch ended " + At(1f, -3.2f), "4 touch none");
            Assert.Equal(1, Strip(2).sequenceNumber);
            Play(quick.Select(l => l.Replace(At(1f, -3.2f), At(2.5f, 0.05f))).ToArray());
            Assert.Equal(-1, Strip(0).sequenceNumber);
        }
    }
}
