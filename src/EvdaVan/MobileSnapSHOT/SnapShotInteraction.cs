using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Vectrosity;

namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// The interaction state of the map: the selected line and its direction, the run in
    /// progress, and the modes (adjust line, pick sequence, preselect, flag) the buttons switch.
    /// </summary>
    public class SnapShotInteraction : MonoBehaviour
    {
        public static bool IsAbortLineFromServer;

        public GameObject CursorObject;

        public FlyPlanStrip SelectedStrip;
        public VectorLine SelectedVectorStrip;
        /// <summary>
        /// Where the selected line was hit; the trackup background marks the nearer end.
        /// </summary>
        public Vector3 SelectLineHitPoint;
        /// <summary>
        /// True when the run is flown from the strip's start towards its end.
        /// </summary>
        public bool IsStartPointSelected;
        /// <summary>
        /// Name of the strip end point last picked for adjustment.
        /// </summary>
        public string endOrStartPoint;
        public Vector3 TouchCursor;

        public bool IsGPSActive;
        public bool IsRunStarted;
        public bool IsAdjustLine;
        public bool IsPickSequence;
        public bool IsPreselectActive;
        public bool IsFlag;

        public bool HasSelectedLine
        {
            get { return SelectedStrip != null; }
        }

        /// <summary>
        /// Screen pixels from the touch within which a tap selects a line.
        /// </summary>
        public float TapPickPixels = 30f;

        private bool isTouchNew;

        /// <summary>
        /// Records the last touch: a screen point for taps, a world point for drags.
        /// </summary>
        public void SetTouchCursor(Vector3 position)
        {
            TouchCursor = position;
            isTouchNew = true;
        }

        /// <summary>
        /// A tap selects the shown line nearest its point, within TapPickPixels, in the overview
        /// outside a run and the planning modes. It runs after TapScript, which drops the old
        /// selection first; a drag's touch selects nothing.
        /// </summary>
        private void Update()
        {
            if (!isTouchNew)
            {
                return;
            }
            isTouchNew = false;
            CameraControllerScript cameras = ConfigurationFilesLoader.CameraController_Instance;
            if (DragScript.IsDrag || IsRunStarted || IsAdjustLine || IsPickSequence || RunSelectButtonScript.Instance.IsRunSelection || !cameras.CanDrag())
            {
                return;
            }
            Camera camera = cameras.OverviewCamera;
            Vector3 point = camera.ScreenToWorldPoint(new Vector3(TouchCursor.x, TouchCursor.y, camera.transform.position.y - FlyPlanStrip.Height));
            float closest = TapPickPixels / Screen.width * camera.orthographicSize * 2 * camera.aspect;
            FlyPlanStrip nearest = null;
            foreach (FlyPlanStrip strip in ConfigurationFilesLoader.FlyPlanLoader_Instance.strips)
            {
                Vector3 start = strip.displayedFirstPhotoPosition;
                Vector3 end = strip.displayedLastPhotoPosition;
                Vector3 onLine = Math3d.ProjectPointOnLineSegment(start, end, new Vector3(point.x, start.y, point.z));
                float distance = Mathf.Sqrt(onLine.squaredDistanceToInXandZ(point));
                // On overlapping legs the one drawn on top wins.
                if (strip.show && (distance < closest || (distance == closest && nearest != null && strip.legOrder > nearest.legOrder)))
                {
                    closest = distance;
                    nearest = strip;
                    SelectLineHitPoint = onLine;
                    IsStartPointSelected = onLine.squaredDistanceToInXandZ(start) <= onLine.squaredDistanceToInXandZ(end);
                }
            }
            if (nearest != null)
            {
                SelectedStrip = nearest;
                Debug.Log("SnapShotInteraction.Update (): line " + SelectedStrip.id + "-" + SelectedStrip.sectionId + "-" + SelectedStrip.legId + " selected");
            }
        }

        public void MoveCursor(Vector3 point)
        {
            CursorObject.transform.position = point;
        }

        public void SelectEndPoint(string endPointName)
        {
            endOrStartPoint = endPointName;
        }

        /// <summary>
        /// The line being flown stays selected.
        /// </summary>
        public void DeselectLine()
        {
            if (IsRunStarted || SelectedStrip == null)
            {
                return;
            }
            Debug.Log("SnapShotInteraction.DeselectLine (): line " + SelectedStrip.id + "-" + SelectedStrip.sectionId + "-" + SelectedStrip.legId + " deselected");
            SelectedStrip = null;
        }

        /// <summary>
        /// Leaves the run and its track-up view for the overview; the strip stays selected for the
        /// end-of-run messages.
        /// </summary>
        public void ExitRun()
        {
            if (!IsRunStarted)
            {
                return;
            }
            IsRunStarted = false;
            GlobalVariables.runInProgress = false;
            // No run is selected: the track-up displayers clear the run's objects on the next
            // frame, before the view goes back to the overview.
            ConfigurationFilesLoader.FlyPlanLoader_Instance.selectedRun = new FlyPlanLoader.SelectedRun();
            StartCoroutine(LeaveTrackup());
            if (ConfigurationFilesLoader.IsDemoMode)
            {
                ConfigurationFilesLoader.AirplaneController_Instance.ExitDemoRun();
            }
        }

        private IEnumerator LeaveTrackup()
        {
            yield return null;
            if (!IsRunStarted)
            {
                ConfigurationFilesLoader.SnapShotButtonPanel_Instance.SetTrackup(false);
            }
        }

        /// <summary>
        /// Starts the run over the selected line's current photos, from its start when
        /// IsStartPointSelected, else from its end.
        /// </summary>
        public void StartRun()
        {
            int first = SelectedStrip.displayedFirstPhotoIndex;
            int last = SelectedStrip.displayedLastPhotoIndex;
            StartRun(SelectedStrip, IsStartPointSelected ? first : last, IsStartPointSelected ? last : first, new List<float>());
        }

        /// <summary>
        /// Starts the run over the strip's photos approachingPhotoIndex to exitingPhotoIndex (indices
        /// of FlyPlanLoader.photoPositions, in flying order), with the planned altitude of each
        /// photo in msl when known: the strip is selected, the run is in progress, the track-up
        /// button can be pressed, the track-up view is entered and lists the run's photos.
        /// </summary>
        public void StartRun(FlyPlanStrip strip, int approachingPhotoIndex, int exitingPhotoIndex, List<float> msl)
        {
            SelectedStrip = strip;
            IsStartPointSelected = approachingPhotoIndex <= exitingPhotoIndex;
            SelectLineHitPoint = ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions[approachingPhotoIndex].position;
            ConfigurationFilesLoader.FlyPlanLoader_Instance.SelectRun(strip, approachingPhotoIndex, exitingPhotoIndex, msl);
            IsRunStarted = true;
            ConfigurationFilesLoader.Instance.IncrementTotalsRuns();
            GlobalVariables.runInProgress = true;
            ConfigurationFilesLoader.SnapShotButtonPanel_Instance.TrackupButton.ToolbarButton.enabled = true;
            ConfigurationFilesLoader.SnapShotButtonPanel_Instance.SetTrackup(true);
            ConfigurationFilesLoader.TrackupView_Instance.SetTrackupSelectedPhotos();
            // The demo airplane flies the run itself, from its start, with the track-up camera.
            if (ConfigurationFilesLoader.IsDemoMode)
            {
                ConfigurationFilesLoader.AirplaneController_Instance.EnterDemoRun();
            }
        }

        /// <summary>
        /// Sets the safe zone of the run (corners 1 and 4 across its start, 2 and 3 across its end)
        /// and tells the displayers.
        /// </summary>
        public void SetSafeZone(Vector3 corner1, Vector3 corner2, Vector3 corner3, Vector3 corner4)
        {
            TrackUpViewScript.SafeZoneCorner1 = corner1;
            TrackUpViewScript.SafeZoneCorner2 = corner2;
            TrackUpViewScript.SafeZoneCorner3 = corner3;
            TrackUpViewScript.SafeZoneCorner4 = corner4;
            ConfigurationFilesLoader.TrackupPhotoTickDisplayer_Instance.UpdateBasedOnSafeZone();
            ConfigurationFilesLoader.AltitudeDeviationDisplayer_Instance.UpdateBasedOnSafeZone();
            ConfigurationFilesLoader.CrossTrackDeviationDisplayer_Instance.UpdateBasedOnSafeZone();
            ConfigurationFilesLoader.CourseDeviationDisplayer_Instance.UpdateBasedOnSafeZone();
            ConfigurationFilesLoader.OverviewStripDisplayer_Instance.UpdateBasedOnSafeZone();
        }

        /// <summary>
        /// The server's run packets (README, "Flight server protocol"): the run started and ended,
        /// its safe zone, the camera footprint, the run markers, the track-up view mode, whether
        /// the airplane is established on the run, the track-up labels (distance and time) and the
        /// deviation gauges' colours.
        /// </summary>
        public void ProcessRunPacket(string header, string data)
        {
            string[] f = data.Split(',');
            switch (header)
            {
                case "run":
                    FlyPlanStrip strip = ConfigurationFilesLoader.FlyPlanLoader_Instance.strips.Find(s => s.id == long.Parse(f[0]) && s.legId == long.Parse(f[1]));
                    StartRun(strip, int.Parse(f[2]), int.Parse(f[3]), f.Skip(4).Select(m => float.Parse(m, CultureInfo.InvariantCulture)).ToList());
                    break;
                case "runEnd":
                    GlobalVariables.runInProgress = false;
                    break;
                case "safeZone":
                    SetSafeZone(PacketPoint(f, 0), PacketPoint(f, 1), PacketPoint(f, 2), PacketPoint(f, 3));
                    break;
                case "footprint":
                    for (int i = 0; i < 4; i++)
                    {
                        TrackUpViewScript.TrackupRectPoints[i] = PacketPoint(f, i);
                    }
                    break;
                case "markers":
                    TrackUpViewScript.Marker1Pos = PacketPoint(f, 0);
                    TrackUpViewScript.Marker2Pos = PacketPoint(f, 1);
                    TrackUpViewScript.Marker3Pos = PacketPoint(f, 2);
                    ConfigurationFilesLoader.TrackupView_Instance.newMarkerPos = true;
                    break;
                case "viewMode":
                    TrackUpViewScript.TrackupViewMode = int.Parse(f[0]);
                    break;
                case "established":
                    FlyPlanLoader.boolRecord.established = bool.Parse(f[0]);
                    break;
                case "trackupLabels":
                    ConfigurationFilesLoader.StatusPanel_Instance.TrackupLabel1.text = f[0];
                    ConfigurationFilesLoader.StatusPanel_Instance.TrackupLabel2.text = f[1];
                    break;
                case "deviationColors":
                    AltitudeDeviationDisplayer altitude = ConfigurationFilesLoader.AltitudeDeviationDisplayer_Instance;
                    altitude.insideColor = ColorParser.ParseColor32Strings(f[0], ' ');
                    altitude.outsideColor = ColorParser.ParseColor32Strings(f[1], ' ');
                    ConfigurationFilesLoader.CrossTrackDeviationDisplayer_Instance.leftColor = ColorParser.ParseColor32Strings(f[2], ' ');
                    ConfigurationFilesLoader.CrossTrackDeviationDisplayer_Instance.rightColor = ColorParser.ParseColor32Strings(f[3], ' ');
                    ConfigurationFilesLoader.CourseDeviationDisplayer_Instance.displayColor = ColorParser.ParseColor32Strings(f[4], ' ');
                    break;
            }
        }

        /// <summary>
        /// Point i of a run packet's "east,north,east,north,..." fields, at the flight plan's
        /// height.
        /// </summary>
        private static Vector3 PacketPoint(string[] f, int i)
        {
            return Position.NormlizedToVector3(f[2 * i], f[2 * i + 1]) + Vector3.up * FlyPlanStrip.Height;
        }

        /// <summary>
        /// The photos of the selected strip between its current first and last photo, in strip
        /// order, as a new list.
        /// </summary>
        public List<FlightPlanPhotoPosition> GetSelectedPhotos()
        {
            List<FlightPlanPhotoPosition> photos = new List<FlightPlanPhotoPosition>();
            for (int i = SelectedStrip.displayedFirstPhotoIndex; i <= SelectedStrip.displayedLastPhotoIndex; i++)
            {
                photos.Add(SelectedStrip.getPhotoAtIndex(i));
            }
            return photos;
        }

        /// <summary>
        /// The current first and last photo of the selected strip.
        /// </summary>
        public List<FlightPlanPhotoPosition> GetFirstLastPhotos()
        {
            return new List<FlightPlanPhotoPosition> { SelectedStrip.GetFirstPhoto(), SelectedStrip.GetLastPhoto() };
        }
    }
}
