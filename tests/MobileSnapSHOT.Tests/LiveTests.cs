/*
 * Drives the started app with UDP packets from the test FlightServer and checks what the scene
 * shows. The packets cover the airplane, panel values, drift, photos and the last run.
 * StartWithPackets writes the packets the server sends when the app connects. Send delivers more
 * packets to the port the app logs as its listening port. Each test then reads objects by their
 * scene paths or through the static *_Instance fields. Every test serves the one-strip plan, so
 * strips[0] and the ground exist.
 */
using System;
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
    /// The live airplane and the photos taken, from the UDP packets of the flight
    /// server stand-in to the app started on the host's scene.
    /// </summary>
    public class LiveTests : TestScene
    {
        /// <summary>
        /// Panel values sent before the plane packets. The tas 140 and bank 21 reappear in the turn
        /// radius labels as "R 140/21" and "L 140/21".
        /// </summary>
        static readonly string[] Panel = { "gps|true", "tas|140", "bank|21", "heading|90" };
        /// <summary>
        /// Path prefix of the photo squares. Each square's name goes on with "&lt;run&gt;: &lt;flag
        /// class&gt;: &lt;id&gt;", for example "Current Run: Flagged: 4".
        /// </summary>
        const string Trigger = "Overview Photo Trigger Displayer - new/Photo Trigger Parent - This session/Photo Trigger: ";

        public LiveTests()
        {
            Serve(("flightplan.txt", OneStripPlan));
        }

        static Transform Find(string path)
        {
            // A missing object makes GameObject.Find return null, so the test fails with a
            // NullReferenceException instead of an assertion message.
            return GameObject.Find(path).transform;
        }

        /// <summary>
        /// An arrow's start (middle of the shaft's foot) and tip in world space.
        /// </summary>
        static (Vector3 start, Vector3 tip) Arrow(string name)
        {
            Transform arrow = Find("Airplane Controller/" + name);
            // The indexes follow the arrow mesh's vertex order. Vertices 0 and 1 are the shaft's
            // foot corners, averaged for its middle, and vertex 6 is the tip.
            Vector3[] v = arrow.GetComponent<MeshFilter>().sharedMesh.vertices;
            return (arrow.TransformPoint((v[0] + v[1]) * 0.5f), arrow.TransformPoint(v[6]));
        }

        [Fact]
        public void PlanePacketsShowTheAirplaneItsHeadingLineTurnRadiusAndDriftArrows()
        {
            // The three plane packets step the airplane east by 0.5 each, so the last one, at x -2
            // and z 1, is the position checked. Their fields are x, z, heading 90, turn radius
            // 800, altitude 1200, show turn radius, speed 60 and convergence 0. The drift packet
            // gives drift angle 95 and wind correction angle 85.
            StartWithPackets(3, Panel.Concat(new[] { "plane|-3,1,90,800,1200,true,60,0", "plane|-2.5,1,90,800,1200,true,60,0", "plane|-2,1,90,800,1200,true,60,0", "drift|95,85,0" }).ToArray());

            AirplaneControllerScript airplane = AirplaneController_Instance;
            Near(new Vector3(-2, 0, 1), airplane.transform.position);
            Assert.Equal(90f, airplane.transform.eulerAngles.y, 3);
            Assert.True(airplane.AirplaneTopDownObject.activeInHierarchy);
            Assert.True(GameObject.Find("new Heading Line Go").activeSelf);
            // The heading line's first point is flattened to the ground plane, then compared with
            // the airplane's position.
            Near(new Vector3(-2, 0, 1), Vector3.Scale(airplane.getHeadingPoints(0), new Vector3(1, 0, 1)));
            // A heading of 90 degrees points the line along +x.
            Near(Vector3.right, (airplane.getHeadingPoints(1) - airplane.getHeadingPoints(0)).normalized);
            // The turn circles lie one radius (800 m) to the right (south) and left of the airplane.
            Assert.Equal(0.8f, TurnRadidus_Instance.RadiusValue, 4);
            // Both circles sit 0.8 in world units from the airplane. For a heading of 90 degrees,
            // right is -z, so the first circle is at z 1 - 0.8 = 0.2 and the second at z 1 + 0.8 =
            // 1.8.
            Near(new Vector3(-2, 0, 0.2f), Find("Turn Radius Parent/Turn Radius Circles Parent/Vector TurnRadius 1").position);
            Near(new Vector3(-2, 0, 1.8f), Find("Turn Radius Parent/Turn Radius Circles Parent/Vector TurnRadius 2").position);
            Assert.True(Find("Turn Radius Parent/Turn Radius Circles Parent/Vector TurnRadius 1").gameObject.activeSelf);
            Assert.Equal("R 140/21", Find("Turn Radius Parent/Radius Label 1/Radius Label").GetComponent<TextMesh>().text);
            Assert.Equal("L 140/21", Find("Turn Radius Parent/Radius Label 2/Radius Label").GetComponent<TextMesh>().text);
            Near(new Vector3(-2, 0, 0.2f), Find("Turn Radius Parent/Radius Label 1/Radius Label").position);
            // The label's background, not its text, takes the ground's colour.
            Assert.Equal(GameObject.Find("Ground").GetComponent<MeshRenderer>().material.color, Find("Turn Radius Parent/Radius Label 1/Radius Label/Background").GetComponent<MeshRenderer>().material.color);
            // The arrows start at the airplane, above its heading line, and stay there.
            (Vector3 start, Vector3 tip) drift = Arrow("Drift Angle (blue)");
            (Vector3 start, Vector3 tip) wca = Arrow("Drift Wind Correction Angle (green)");
            // The drift arrow starts 0.01 above the heading line's start, so it draws over the
            // line.
            Near(airplane.getHeadingPoints(0) + Vector3.up * 0.01f, drift.start);
            // Each arrow points along its own packet angle, rotated about y from +z. The blue
            // arrow uses 95 and the green one 85.
            Near(Quaternion.Euler(0, 95, 0) * Vector3.forward, (drift.tip - drift.start).normalized);
            Near(Quaternion.Euler(0, 85, 0) * Vector3.forward, (wca.tip - wca.start).normalized);
            // Five more frames run with no packets, to show the arrow's start does not drift on
            // later updates.
            Engine.Run(5);
            Near(drift.start, Arrow("Drift Angle (blue)").start);
            // The marker and its collider follow the camera distance.
            float scale = CameraController_Instance.GetCameraDistance() * airplane.Scaler;
            Assert.Equal(scale, airplane.AirplaneTopDownObject.transform.localScale.x, 4);
            Assert.Equal(scale * airplane.AirplaneColliderScale, airplane.AirplaneCollider.size.x, 4);
        }

        [Fact]
        public void TriggeredPhotosShowAsSquaresNamedByRunAndFlagUntilDeletedAndNotInTrackup()
        {
            // Photo packets are id, x, z and flag. "lastRun|1,2" arrives after photos 1 and 2 and
            // marks ids 1 to 2 as the previous run. Photos 3 and 4 come later, above that range,
            // so they fall in the current run.
            StartWithPackets(3, "photo|1,-2,1,0", "photo|2,-1,1,0", "lastRun|1,2", "photo|3,0,1,0", "photo|4,1,1,1");
            Transform parent = Find("Overview Photo Trigger Displayer - new/Photo Trigger Parent - This session");

            Assert.True(parent.gameObject.activeSelf);
            // Photo 4 was sent at x 1 and z 1. Its square sits 0.1 above the ground.
            Near(new Vector3(1, 0.1f, 1), Find(Trigger + "Current Run: Flagged: 4").position);
            Assert.True(Find(Trigger + "Previous Run: Not Flagged: 1").gameObject.activeSelf);
            Send("photoDeleted|3");
            // The search starts from the parent transform, so the square is still found once it is
            // hidden.
            Assert.False(parent.Find("Photo Trigger: Current Run: Not Flagged: 3").gameObject.activeSelf);
            // Deleting id 3 removes it from the list and keeps the order of the rest.
            Assert.Equal(new long[] { 1, 2, 4 }, FlyPlanLoader_Instance.photoUpdatePositions.Select(p => p.idServerAssigned));
            // Three of the four squares stay visible. The deleted square stays a child but is
            // inactive.
            Assert.Equal(3, Children(parent.gameObject).Count(t => t.gameObject.activeSelf));
            // In track-up the Xs show instead.
            SnapShotButtonPanel_Instance.TrackupButton.IsTrackup = true;
            // One frame lets the track-up switch hide the squares and show the Xs.
            Engine.Step();
            Assert.False(parent.gameObject.activeSelf);
            Assert.True(GameObject.Find("Flyplan Loader/Updated Photos Xs").activeSelf);
            // A photo taken and deleted there never had its square.
            Send("photo|5,2,1,0");
            Send("photoDeleted|5");
            // Photo 5 was added and then deleted while in track-up. The list ends as it was, with
            // ids 1, 2 and 4.
            Assert.Equal(new long[] { 1, 2, 4 }, FlyPlanLoader_Instance.photoUpdatePositions.Select(p => p.idServerAssigned));
        }

        [Theory]
        [InlineData(0, "Not Flagged")]
        [InlineData(-1, "Marked")]
        [InlineData(-3, "Steady Track Flagged")]
        [InlineData(7, "Flagged")]
        public void TakenPhotosAreClassedByTheLastRunsIdsAndTheirFlagValue(int flag, string flagName)
        {
            StartWithPackets(3);
            // Photos 1 to 3 each lie at x equal to their id. They arrive before any lastRun
            // packet.
            Send(Enumerable.Range(1, 3).Select(id => "photo|" + id + "," + id + ",0," + flag).ToArray());
            // "lastRun|2,2" makes id 1 an earlier run and id 2 the previous run. Ids 3 and 4,
            // above the range, count as the current run.
            Send("lastRun|2,2", "photo|4,4,0," + flag);

            Assert.True(Find(Trigger + "Earlier Runs: " + flagName + ": 1").gameObject.activeSelf);
            Assert.True(Find(Trigger + "Previous Run: " + flagName + ": 2").gameObject.activeSelf);
            Assert.True(Find(Trigger + "Current Run: " + flagName + ": 3").gameObject.activeSelf);
            Assert.True(Find(Trigger + "Current Run: " + flagName + ": 4").gameObject.activeSelf);
            // Only flag 0 leaves a photo unflagged. Negative values such as -1 and -3 also set
            // flagged.
            Assert.Equal(flag != 0, FlyPlanLoader_Instance.photoUpdatePositions[0].flagged);
        }

        [Fact]
        public void PhotoRecordedByTheAppItselfIsKeyedByItsPlaceInTheList()
        {
            StartWithPackets(3);
            // As PhotoScript records a demo photo and the track-up view checks each frame of a run.
            FlyPlanLoader_Instance.photoUpdatePositions.Add(new FlightPlanPhotoPosition { position = new Vector3(1, 0, 1), flagValue = -1 });
            FlyPlanLoader_Instance.IsUpdatePhotos = true;
            // The photo is checked before the frame runs. Its square is then named by its index 0
            // in the list.
            FlyPlanLoader_Instance.CheckTempPhotosIDs();
            Engine.Step();

            Assert.True(Find(Trigger + "Current Run: Marked: 0").gameObject.activeSelf);
        }

        [Fact]
        public void ShortPlanePacketKeepsTheFieldsItLeavesOut()
        {
            StartWithPackets(3, Panel);
            // The first packet carries all ten fields. The last two set the camera's minimum
            // interval (3) and the triggering interval (4). The second packet has only x and z, so
            // every other value must come from the first packet.
            Send("plane|1,2,45,800,1200,true,60,0.5,3,4", "plane|1.5,2.5");

            AirplaneControllerScript airplane = AirplaneController_Instance;
            Near(new Vector3(1.5f, 0, 2.5f), airplane.receivedPosition);
            // The received position is kept in metres as well, at 1000 per world unit: 1.5 becomes
            // 1500 east and 2.5 becomes 2500 north.
            Assert.Equal(1500, airplane.receivedMMPosition.east, 6);
            Assert.Equal(2500, airplane.receivedMMPosition.north, 6);
            Assert.Equal(45f, AirplaneControllerScript.receivedHeading);
            Assert.Equal(800f, airplane.ReceivedTurnRadius);
            Assert.Equal(1200f, airplane.gpsAltitude);
            Assert.True(TurnRadidus_Instance.ResetRadiusCircles);
            Assert.Equal(60f, airplane.speed);
            // The offset is added once per packet.
            Assert.Equal(0.5f + 2 * airplane.ConvergeOffset, AirplaneControllerScript.Convergence, 5);
            Assert.Equal(3, FlyPlanLoader_Instance.confCamRecord.mininterval);
            Assert.Equal(4, FlyPlanLoader_Instance.triggeringRecord.interval);
        }

        [Theory]
        [InlineData(true, true)]
        [InlineData(true, false)]
        [InlineData(false, true)]
        public void GpsStatusShowsTheAirplaneAndThePacketShowsItsTurnRadius(bool gps, bool showTurnRadius)
        {
            // The bool is added into the packet as "True" or "False". The packet's sixth field is
            // compared against that form.
            StartWithPackets(3, "gps|" + gps, "plane|1,1,0,800,1200," + showTurnRadius + ",60,0");

            Assert.Equal(gps, AirplaneController_Instance.AirplaneModel.activeSelf);
            // When GPS is off, the heading line object is not found at all, rather than only being
            // hidden.
            Assert.Equal(gps, GameObject.Find("new Heading Line Go") != null);
            Assert.Equal(gps && showTurnRadius, Find("Turn Radius Parent/Turn Radius Circles Parent").GetChild(0).gameObject.activeSelf);
            // Without GPS, the airplane stays at the origin even though a plane packet arrived.
            Near(gps ? new Vector3(1, 0, 1) : Vector3.zero, AirplaneController_Instance.transform.position);
        }

        [Fact]
        public void WithoutATurnRadiusTheCirclesReachTheTurnCentre()
        {
            // The turn radius field is 0 here, so the circles take their size from the turn centre
            // instead.
            StartWithPackets(3, "gps|true", "plane|-2,1,90,0,1200,true,60,0");
            // The centre is at z 4 and the airplane at z 1, so the radius checked below is 3.
            StatusPanel_Instance.TurnRadiusCenterPoint1 = new Vector3(-2, 0, 4);
            Engine.Step();

            Assert.Equal(3f, TurnRadidus_Instance.RadiusValue, 4);
        }

        [Fact]
        public void PacketNumbersReadTheSameOnADeviceWithACommaDecimalSeparator()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            // Under de-DE the decimal separator is a comma. Packets use "." for decimals and ","
            // between fields, so numbers must be read independently of the current culture to come
            // out as shown.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                StartWithPackets(3, "gps|true", "plane|1,2,45.5,800.5,1200.5,true,60.5,0.5", "drift|95.5,85.5,0");

                Assert.Equal(45.5f, AirplaneControllerScript.receivedHeading);
                Assert.Equal(800.5f, AirplaneController_Instance.ReceivedTurnRadius);
                Assert.Equal(1200.5f, AirplaneController_Instance.gpsAltitude);
                Assert.Equal(60.5f, AirplaneController_Instance.speed);
                // Only one plane packet came, so the offset is added once.
                Assert.Equal(0.5f + AirplaneController_Instance.ConvergeOffset, AirplaneControllerScript.Convergence, 5);
                Assert.Equal(95.5, DriftAngleDisplayer_Instance.angle);
                Assert.Equal(85.5, DriftAngleDisplayer_Instance.wca);
            }
            finally
            {
                // The culture is restored even when an assertion throws. Otherwise the tests that
                // follow would run under de-DE.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void WindCorrectionArrowEndsWhereTheDriftPacketSays()
        {
            StartWithPackets(3, Panel.Append("plane|0,0,90,800,1200,true,60,0").ToArray());
            // After the two angles, a third field of 1 adds the arrow's end point: x 1, z 3. That
            // end point is compared on the ground plane.
            Send("drift|95,85,1,1,3");

            Assert.True(DriftAngleDisplayer_Instance.wcaHeadingPositionGivenByServer);
            Near(new Vector3(1, 0, 3), Vector3.Scale(Arrow("Drift Wind Correction Angle (green)").tip, new Vector3(1, 0, 1)));
            // A packet whose third field is 0 hands the green arrow's end back to the app's own
            // calculation.
            Send("drift|95,85,0");
            Assert.False(DriftAngleDisplayer_Instance.wcaHeadingPositionGivenByServer);
        }

        [Fact]
        public void WithALineSelectedTheTrackupObjectFollowsTheAirplaneOnIt()
        {
            StartWithPackets(3, Panel);
            SnapShotInteraction_Instance.SelectedStrip = FlyPlanLoader_Instance.strips[0];
            SnapShotInteraction_Instance.IsStartPointSelected = true;
            // The strip and the start point are chosen before the plane packet arrives. The
            // track-up object is set up for that strip.
            AirplaneController_Instance.SetTrackupObject();
            Send("plane|0.5,1.3,90,800,1200,true,60,0");

            Transform trackup = AirplaneController_Instance.TrackupObjectTransform;
            // The strip runs east along z = 1, so the airplane at x 0.5 and z 1.3 maps to x 0.5 on
            // the line.
            Assert.Equal(0.5f, trackup.position.x, 3);
            Assert.Equal(1f, trackup.position.z, 3);
            // The distance reported is the one from the airplane's ground point to that track-up
            // position.
            Assert.Equal(Vector3.Distance(new Vector3(0.5f, 0, 1.3f), trackup.position), AirplaneController_Instance.AirplaneToTrackupLineDistance, 3);
        }

        [Fact]
        public void ShowDriftSettingIsKeptInPlayerPrefs()
        {
            StartWithPackets(3, Panel);
            DriftAngleDisplayer_Instance.showDriftAngle = false;
            Engine.Step();

            // The setting is saved as the text of the bool.
            Assert.Equal("False", PlayerPrefs.GetString("DriftAngleDisplayerShow"));
            Assert.False(AirplaneController_Instance.transform.Find("Drift Angle (blue)").gameObject.activeSelf);
            // Restart keeps the same prefs file, so the next start reads back the saved "False".
            Restart();
            StartWithPackets(3, Panel);
            Assert.False(DriftAngleDisplayer_Instance.showDriftAngle);
        }

        [Theory]
        [InlineData(-1, -0.25f)]
        [InlineData(-20, -3f)]
        [InlineData(20, 3f)]
        public void TurnRadiusButtonsStepItsOffsetWithinItsLimits(int steps, float offset)
        {
            StartWithPackets(3, "gps|true", "plane|-2,1,90,800,1200,true,60,0");
            // A tap on the airplane opens its settings.
            Vector3 airplane = Camera.main.WorldToScreenPoint(AirplaneController_Instance.transform.position);
            // The tap is written with the invariant culture, so its coordinates keep "." as the
            // decimal point on any machine.
            new InputScript(new[] { FormattableString.Invariant($"1 tap {airplane.x} {airplane.y}") }).Run(2);
            for (int i = 0; i < Math.Abs(steps); i++)
            {
                // Each click moves the offset by 0.25. One decrease gives -0.25. Twenty steps
                // would reach 5 in either direction, but the offset stops at -3 or 3.
                GameObject.Find(steps < 0 ? "Decrease Turn Radius Button" : "Increase Turn Radius Button").SendMessage("OnClick");
            }

            Assert.Equal(offset, TurnRadidus_Instance.RadiusOffset, 5);
        }
    }
}
