/*
 * Tests the app's data helpers: the airplane outline, the height map, run attempts, flight strips,
 * strip collider names and a waypoint follower. The outline tests work on private members of
 * AirplaneGenerator, found by name through reflection. The strip test fills a loader and registers
 * it on the static ConfigurationFilesLoader.FlyPlanLoader_Instance before reading any strip
 * getter. The scene, app start, log and frame loop come from the TestScene base class.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using EvdaVan.MobileSnapSHOT;
using UnityEngine;
using Xunit;

namespace MobileSnapSHOT.Tests
{
    public class DataHelperTests : TestScene
    {
        /// <summary>
        /// The private field is looked up by its name "points", so renaming it breaks the tests
        /// only at run time, with a null reference from GetField.
        /// </summary>
        static Vector3[] OutlinePoints(AirplaneGenerator generator)
        {
            return (Vector3[])typeof(AirplaneGenerator).GetField("points", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(generator);
        }

        [Fact]
        public void AirplaneOutlineIsParsedAndNormalisedAtTheStart()
        {
            Serve();
            StartApp(0);
            var generator = GameObject.Find("Top Down Airplane").GetComponent<AirplaneGenerator>();

            Vector3[] points = OutlinePoints(generator);
            // A largest x of exactly 1 and no negative x show that the outline was scaled into 0
            // to 1 along x.
            Assert.Equal(1f, points.Max(p => p.x), 4);
            Assert.True(points.Min(p => p.x) >= 0f);
            // 200 is the largest x of the outline, so (195, -28) becomes (0.975, -0.14).
            Assert.Contains(points, p => Mathf.Approximately(p.x, 0.975f) && Mathf.Approximately(p.z, -0.14f));
        }

        /// <summary>
        /// In the first outline the pair (-1, 3) has a negative first value; in the second outline,
        /// (0, 0) and (10, 5), no pair has a negative second value. Both end in a trailing comma.
        /// </summary>
        [Theory]
        [InlineData("0,0,10,-5,-1,3,", "negative x values not allowed")]
        [InlineData("0,0,10,5,", "negative z values not found")]
        public void BadAirplaneOutlineIsLogged(string outline, string error)
        {
            var generator = new GameObject("Airplane Generator").AddComponent<AirplaneGenerator>();
            typeof(AirplaneGenerator).GetField("pointsString", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(generator, outline);

            // The private parser is called directly on a fresh component with the outline set
            // beforehand, so the bad input goes through no app start.
            typeof(AirplaneGenerator).GetMethod("parsePointString", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(generator, null);

            Assert.Contains(Log, line => line.StartsWith("Error") && line.Contains(error));
            // After a logged error the points are not scaled, so their largest x is not 1.
            Assert.NotEqual(1f, OutlinePoints(generator).Max(p => p.x));
        }

        [Fact]
        public void HeightMapIsScaledFromItsLowestToItsHighest()
        {
            var data = new HeightMapData[1, 3];
            data[0, 0].height = 10;
            data[0, 1].height = 30;
            data[0, 2].height = 20;
            data[0, 1].position = new Vector3(1, 2, 3);
            var flat = new HeightMapData[1, 2];
            flat[0, 0].height = flat[0, 1].height = 7;

            // Worked numbers: the lowest is 10 and the highest 30, so each height becomes (h - 10)
            // / 20, giving 10 -> 0, 30 -> 1 and 20 -> 0.5, while positions are kept.
            HeightMapData[,] normalized = HeightMapData.normalizedHeightMap(data);

            Assert.Equal(new[] { 0f, 1f, 0.5f }, new[] { normalized[0, 0].height, normalized[0, 1].height, normalized[0, 2].height });
            Assert.Equal(new Vector3(1, 2, 3), normalized[0, 1].position);
            // A flat map lies at its lowest height.
            Assert.Equal(new[] { 0f, 0f }, HeightMapData.normalizedHeightMap(flat).Cast<HeightMapData>().Select(h => h.height));
        }

        [Fact]
        public void RunAttemptsCompareStripAndFlatEnds()
        {
            var run = new RunAttempt { stripId = 4, fromPos = new Vector3(1, 0, 2), toPos = new Vector3(5, 0, 6) };

            // The ends differ only in y (9 and -9), and the attempts still count as the same; a
            // different strip id or a z of 2.5 instead of 2 makes them differ.
            Assert.True(run.isSameAs(new RunAttempt { stripId = 4, fromPos = new Vector3(1, 9, 2), toPos = new Vector3(5, -9, 6) }));
            Assert.False(run.isSameAs(new RunAttempt { stripId = 5, fromPos = run.fromPos, toPos = run.toPos }));
            Assert.False(run.isSameAs(new RunAttempt { stripId = 4, fromPos = new Vector3(1, 0, 2.5f), toPos = run.toPos }));
        }

        [Fact]
        public void StripGettersReadTheLoadersPhotos()
        {
            var loader = new GameObject("Flyplan Loader").AddComponent<FlyPlanLoader>();
            // The strip getters read through this static instance, so it has to be set before they
            // are used.
            ConfigurationFilesLoader.FlyPlanLoader_Instance = loader;
            for (int i = 0; i < 5; i++)
            {
                // The photos lie at y 7 and z 0, 10, 20, 30 and 40, so index i sits at z = 10 * i.
                loader.photoPositions.Add(new FlightPlanPhotoPosition { position = new Vector3(0, 7, i * 10) });
            }
            var strip = new FlyPlanStrip { firstPhotoIndex = 1, lastPhotoIndex = 3, displayedFirstPhotoIndex = 2, displayedLastPhotoIndex = 3 };

            Assert.Equal(new Vector3(0, 7, 10), strip.firstPhotoPosition);
            Assert.Equal(new Vector3(0, 7, 30), strip.lastPhotoPosition);
            Assert.Equal(new Vector3(0, 7, 20), strip.displayedFirstPhotoPosition);
            // Index 4 gives null even though the loader holds five positions.
            Assert.Null(strip.getPhotoAtIndex(4));
            // Worked numbers: indices 1 to 3 give 3 photos, and the spacing expected is the 20
            // units from z 10 to z 30 divided by that count 3; the displayed indices 2 to 3 give 2
            // photos.
            Assert.Equal(3, strip.GetOriginalPhotoCount());
            // The flat start keeps the x and z of the first photo and takes its height from
            // FlyPlanStrip.Height plus the leg offset's y.
            Assert.Equal(new Vector3(0, FlyPlanStrip.Height + strip.LegOffset.y, 10), strip.GetFlatOriginalStartPosition());
            Assert.Equal(20f / 3f, strip.GetOriginalPhotoSpacing(), 4);
            Assert.Equal(2, strip.GetCurrentPhotoCount());
        }

        [Fact]
        public void StripColliderNameGivesItsIds()
        {
            // The values follow the name's order of id, sectionId, legId and userId, returned as
            // strings.
            Assert.Equal(new[] { "7", "2", "1", "9" }, FlyPlanStrip.GetStripColliderInfo("Strip Collider id:7,sectionId:2,legId:1,userId:9"));
        }

        [Fact]
        public void WaypointsScriptSteersTowardItsWaypointsOverFrames()
        {
            var target = new GameObject("Waypoint");
            target.transform.position = new Vector3(0, 0, 20);
            var vehicle = new GameObject("Vehicle").AddComponent<WaypointsScript>();
            // A second waypoint lets the index move on to 1 once the first one is reached within
            // the accuracy of 1.
            vehicle.Waypoints = new List<GameObject> { target, new GameObject("Second") };
            vehicle.Accuracy = 1;
            vehicle.Speed = 10;

            // Sixty frames are run at a speed of 10 toward a target 20 units away.
            Engine.Run(60);

            Assert.Equal(1, vehicle.waypointIndex);
            // An index of 1 and a distance under 5 show the vehicle reached the first waypoint and
            // has turned toward the next without travelling far past it.
            Assert.True(Vector3.Distance(vehicle.transform.position, target.transform.position) < 5);
        }
    }
}
