using System.Linq;
using EvdaVan.MobileSnapSHOT;
using UnityEngine;
using Xunit;
using static EvdaVan.MobileSnapSHOT.ConfigurationFilesLoader;

namespace MobileSnapSHOT.Tests
{
    /// <summary>
    /// The flight plan the server sends, loaded at the start on the host's scene, and the
    /// overview that shows it.
    /// </summary>
    public class FlightPlanTests : TestScene
    {
        // Strip 1 runs east (legs 1 and 2), strip 2 south (legs 1 and 3), strip 3 is a
        // single-photo strip running north.
        const string Plan = @"center 500000 6000000
photo 0 0
photo 1 0
photo 2 0
photo 3 0
photo 0 -1
photo 0 -2
photo 0 -3
photo 2 -2
photo 2 -1.9
photo 2 -1.8
strip 1 1 1 7 1000 true true false 0 3 0.5 1 1
strip 1 1 2 7 1000 true true false 1 3 0.5 0 0
strip 2 1 1 7 1000 true true false 4 6 0.5 2 2
strip 2 1 3 7 1000 true true false 4 5 0.5 0 0
strip 3 1 1 7 1000 true true true 7 9 0.4 0 0
";

        /// <summary>
        /// Starts the app on the plan and runs past the camera set-up 0.25 s after Start.
        /// </summary>
        void Start(string plan)
        {
            // The file must be served before StartApp, since the plan is loaded when the app
            // starts.
            Serve(("flightplan.txt", plan));
            StartApp(10);
        }

        /// <summary>
        /// Takes the largest |x| of the shared mesh's local vertices, which leaves out the
        /// transform's scale. A change in this size therefore shows that the mesh itself was
        /// rebuilt.
        /// </summary>
        static float MeshSize(GameObject go)
        {
            return go.GetComponent<MeshFilter>().sharedMesh.vertices.Max(v => Mathf.Abs(v.x));
        }

        [Fact]
        public void PlanLoadsAndTheOverviewShowsItsStripsSizedToTheZoom()
        {
            Start(Plan);

            FlyPlanLoader loader = FlyPlanLoader_Instance;
            Assert.Equal(5, loader.strips.Count);
            // The centre is the middle of the photos' extent: x 0..3 and north 0..-3 give (1.5, 0,
            // -1.5).
            Near(new Vector3(1.5f, 0, -1.5f), loader.FlightPlanCenterObject.transform.position);
            Assert.Equal(loader.DefaultCameraHeight, CameraController_Instance.GetCameraDistance());
            // Leg lines at their displayed midpoints, as long as their photos span, turned to the
            // heading, layered by leg.
            FlyPlanStrip east = loader.strips[0], eastLeg2 = loader.strips[1], southLeg3 = loader.strips[3], single = loader.strips[4];
            // Leg 1 lines sit at -0.3, leg 2 at -0.2 and leg 3 at -0.1. For example, strip 1 leg 1
            // spans photos 0..3, so its midpoint is x 1.5 and its length 3, and leg 2 spans photos
            // 1..3, so its midpoint is x 2.
            Near(new Vector3(1.5f, -0.3f, 0), east.overviewStripGo.transform.position);
            Assert.Equal(3f, east.overviewStripGo.transform.localScale.z, 4);
            Assert.Equal(90f, east.overviewStripGo.transform.eulerAngles.y, 3);
            Near(new Vector3(2, -0.2f, 0), eastLeg2.overviewStripGo.transform.position);
            // Strip 2 leg 3 spans photos 4..5, (0, -1) and (0, -2), which puts its midpoint at
            // north -1.5, heading south (180).
            Near(new Vector3(0, -0.1f, -1.5f), southLeg3.overviewStripGo.transform.position);
            Assert.Equal(180f, southLeg3.overviewStripGo.transform.eulerAngles.y, 3);
            Assert.True(loader.strips.All(s => s.overviewStripGo.activeInHierarchy && s.startTriangleGo.activeInHierarchy && s.endTriangleGo.activeInHierarchy));
            // Sequence labels, and the leading indicator from the first strip's entry end.
            Assert.Equal("1", east.sequenceNumberTextMesh.text);
            // Labels follow the strip lines' last two fields: strip 1 leg 1 ends "1 1" and strip 2
            // leg 1 ends "2 2". Leg 2 ends "0 0" and shows no label.
            Assert.Equal("2", loader.strips[2].sequenceNumberTextMesh.text);
            Assert.True(east.sequenceNumberGo.activeInHierarchy && !eastLeg2.sequenceNumberGo.activeInHierarchy);
            Assert.True(GameObject.Find("Leading Strip Indicator").activeInHierarchy);
            // Triangles on the end photos, ticks on every photo, the marker on the single photo.
            Near(new Vector3(0, 0.4f, 0), east.startTriangleGo.transform.position);
            Near(new Vector3(3, 0.1f, 0), east.endTriangleGo.transform.position);
            Assert.True(loader.photoPositions.All(p => p.overviewTickGo.activeInHierarchy && p.overviewTickGo.transform.position == p.position));
            // The single-shot strip spans photos 7..9 at north -2, -1.9 and -1.8, and its dot lies
            // on the middle photo.
            Near(new Vector3(2, 0, -1.9f), single.singleShotDotGo.transform.position);
            Assert.True(single.singleShotDotGo.activeInHierarchy && single.singleShotBorderGo.activeInHierarchy);

            float line = east.overviewStripGo.transform.localScale.x;
            float[] sizes = { MeshSize(east.startTriangleGo), MeshSize(loader.photoPositions[0].overviewTickGo), MeshSize(single.singleShotDotGo) };
            // Zooming by the current distance doubles it. One frame later the line width and all
            // three mesh sizes are expected to have doubled with it.
            CameraController_Instance.Zoom(CameraController_Instance.GetCameraDistance());
            Engine.Step();

            Assert.Equal(2 * line, east.overviewStripGo.transform.localScale.x, 5);
            Assert.Equal(2 * sizes[0], MeshSize(east.startTriangleGo), 5);
            Assert.Equal(2 * sizes[1], MeshSize(loader.photoPositions[0].overviewTickGo), 5);
            Assert.Equal(2 * sizes[2], MeshSize(single.singleShotDotGo), 5);
        }

        [Fact]
        public void UnreadableLinesAreLoggedAndSkipped()
        {
            // The first background line has an unreadable field; the second, from (0, 0) to (3,
            // 0), must still be drawn.
            Serve((BackgroundLoader.FileName, "true 0 0 1 x\nfalse 0 0 3 0\n"));
            Start(Plan + "photo 4\nstrip 4 1 x 7 1000 true true false 0 3 0.5 0 0\nstrip 5 1 1 7 1000 true true false 8 12 0.5 0 0\n"
                + "confNavRecord.ils_dots 5\nglobBoolRecord.nothing true\nboolRecord.chaining maybe\nrunway 3\n");

            Assert.Equal(5, FlyPlanLoader_Instance.strips.Count);
            Assert.Equal(10, FlyPlanLoader_Instance.photoPositions.Count);
            Assert.Equal(5, FlyPlanLoader_Instance.confNavRecord.ils_dots);
            Assert.False(FlyPlanLoader.boolRecord.chaining);
            foreach (int line in new[] { 17, 18, 21, 22, 23 })
            {
                Assert.Contains(Log, l => l.StartsWith("Error: FlyPlanLoader.LoadFlyPlanFiles (): flightplan.txt line " + line + " skipped"));
            }
            Assert.Contains("Error: FlyPlanLoader.LoadFlyPlanFiles (): flightplan.txt: Strip 5-1-1 (0) skipped: photos 8..12 are not in the plan", Log);
            Assert.True(FlyPlanLoader_Instance.strips.All(s => s.overviewStripGo.activeInHierarchy));
            // The background line after the bad one is drawn.
            Assert.Contains(Log, l => l.StartsWith("Error: BackgroundLoader.LoadBackgrounds (): background.txt line 1 skipped"));
            // The second line's end point (3, 0) is drawn at the loader's Height.
            Near(new Vector3(3f, BackgroundLoader_Instance.Height, 0f), BackgroundLoader_Instance.lines.Single().line.points3[1]);
        }

        [Fact]
        public void CornersLieAcrossTheStripHalfItsWidthFromTheEnds()
        {
            // startPosition is left at the origin, so endPosition also serves as the strip's
            // direction in the dot product below.
            var strip = new FlyPlanStrip { endPosition = new Vector3(3, 0, -4), specification = new RunSpecification { stripWidth = 10 } };

            Vector3[] corners = strip.getFourCornersOfStrip();

            Vector3[] ends = { strip.startPosition, strip.startPosition, strip.endPosition, strip.endPosition };
            for (int i = 0; i < 4; i++)
            {
                Vector3 offset = corners[i] - ends[i];
                // A zero dot product means each corner lies straight across the strip from its
                // end, and a magnitude of 5 is half the width of 10.
                Assert.Equal(0f, Vector3.Dot(offset, strip.endPosition), 4);
                Assert.Equal(5f, offset.magnitude, 4);
            }
            // The two corners at the start point in opposite directions, one on each side of the
            // strip.
            Near(-(corners[0] - ends[0]), corners[1] - ends[1]);
        }

        [Fact]
        public void AStripOfLegZeroGetsHiddenEndTrianglesAndTheStripsAfterItTheirs()
        {
            // Only strip 1's second leg becomes leg 0, leaving strips[1] as the one to hide.
            Start(Plan.Replace("strip 1 1 2", "strip 1 1 0"));

            FlyPlanStrip legZero = FlyPlanLoader_Instance.strips[1];
            Assert.False(legZero.startTriangleGo.activeInHierarchy || legZero.endTriangleGo.activeInHierarchy);
            Assert.True(FlyPlanLoader_Instance.strips.Where(s => s != legZero).All(s => s.startTriangleGo.activeInHierarchy && s.endTriangleGo.activeInHierarchy));
            Assert.DoesNotContain(Log, l => l.StartsWith("Error"));
        }

        [Fact]
        public void LegOrderPriorityStacksTheLegsAndHidesTheOthers()
        {
            Start(Plan + "legOrderPriority 3 1\n");

            // orders is indexed by legId - 1. "legOrderPriority 3 1" gives leg 3 order 1 and leg 1
            // order 2. Leg 2 is not listed and gets 0, which hides its line and triangles.
            // lineHeights is indexed by order, so order 1 sits lowest at -0.3.
            int[] orders = { 2, 0, 1 };
            float[] lineHeights = { 0, -0.3f, -0.2f, -0.1f };
            foreach (FlyPlanStrip strip in FlyPlanLoader_Instance.strips)
            {
                int order = orders[strip.legId - 1];
                Assert.Equal(order, strip.legOrder);
                Assert.Equal(order > 0, strip.overviewStripGo.activeInHierarchy);
                Assert.Equal(order > 0, strip.startTriangleGo.activeInHierarchy);
                if (order > 0)
                {
                    Assert.Equal(lineHeights[order], strip.overviewStripGo.transform.position.y, 4);
                }
            }
        }

        [Fact]
        public void ANewRunMovesTheSelectedRunHighlightToItsStrip()
        {
            Start(Plan);
            FlyPlanLoader loader = FlyPlanLoader_Instance;
            // A run in progress with a selected strip makes the displayer place the shaft under
            // that strip's midpoint at the leg-1 height on the next step.
            GlobalVariables.runInProgress = true;
            loader.selectedRun.selectedStrip = loader.strips[0];
            Engine.Step();
            GameObject shaft = GameObject.Find("Selected Leg Shaft");
            Near(loader.strips[0].displayedPhotoMidPoint + new Vector3(0, -0.3f, 0), shaft.transform.position);

            loader.selectedRun.selectedStrip = loader.strips[2];
            // Changing selectedStrip alone does not move the highlight, so the displayer is told
            // directly.
            OverviewStripDisplayer_Instance.UpdateBasedOnRunSelected();
            Engine.Step();

            // strips[2] spans photos 4..6 at north -1..-3, giving a midpoint at north -2 and a
            // length of 2. Ticks stay shown only on the selected strip.
            Near(new Vector3(0, -0.3f, -2), shaft.transform.position);
            Assert.Equal(2f, shaft.transform.localScale.z, 4);
            Assert.False(loader.strips[0].overviewStripGo.activeInHierarchy);
            Assert.True(loader.strips[2].tickParentGo.activeSelf && !loader.strips[0].tickParentGo.activeSelf);
        }

        [Fact]
        public void APsuRunsLineRunsToTheSafeZoneLastReportedUntilTheRunEnds()
        {
            Start(Plan + "globBoolRecord.is_PSU_job true\n");
            FlyPlanLoader loader = FlyPlanLoader_Instance;
            GlobalVariables.runInProgress = true;
            loader.selectedRun.selectedStrip = loader.strips[0];
            // The safe zone spans x 0..4, so the line's far tick lands on its east edge at x 4.
            SnapShotInteraction_Instance.SetSafeZone(new Vector3(0, 0, 1), new Vector3(4, 0, 1), new Vector3(4, 0, -1), new Vector3(0, 0, -1));
            Engine.Step();
            Transform tick = GameObject.Find("Selected Leg Tick Two").transform;
            Assert.Equal(4f, tick.position.x, 4);

            // Each newly reported zone moves the tick, here to the widened edge at x 6.
            SnapShotInteraction_Instance.SetSafeZone(new Vector3(0, 0, 1), new Vector3(6, 0, 1), new Vector3(6, 0, -1), new Vector3(0, 0, -1));
            Engine.Step();

            Assert.Equal(6f, tick.position.x, 4);
            // The run ends: the line goes.
            GlobalVariables.runInProgress = false;
            Engine.Step();
            Assert.False(tick.gameObject.activeInHierarchy);
        }
    }
}
