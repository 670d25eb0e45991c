using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// Holds the loaded flight plan: its strips, planned photos and taken photos, the run being
    /// flown and the flight plan records. Sits on the scene object "Flyplan Loader"; Awake builds
    /// the parents that the plan's objects are put under and the centre object the overview camera
    /// turns around.
    /// </summary>
    public class FlyPlanLoader : MonoBehaviour
    {
        /// <summary>
        /// The run being flown, as the server reports it.
        /// </summary>
        [Serializable]
        public class SelectedRun
        {
            public FlyPlanStrip selectedStrip;
            /// <summary>
            /// Indices into photoPositions of the run's first and last photo, in flying order.
            /// </summary>
            public int approachingPhotoIndex;
            public int exitingPhotoIndex;
            public bool hasMslData;
            /// <summary>
            /// Per photo of the run, in flying order: position, planned altitude (MSL) and the
            /// x/z offset from the run start.
            /// </summary>
            public List<Vector3> photo_positions = new List<Vector3>();
            public List<float> photo_msl = new List<float>();
            public List<Vector3> photo_x_z_distance_to_run_start = new List<Vector3>();
        }

        [Serializable]
        public class MetaRecord
        {
            public bool trackup_alt_dev_outline_hide;
            public bool trackup_course_dev_outline_hide;
            public bool trackup_xtrack_dev_outline_hide;

            public void init()
            {
                trackup_alt_dev_outline_hide = false;
                trackup_course_dev_outline_hide = false;
                trackup_xtrack_dev_outline_hide = false;
            }
        }

        /// <summary>
        /// Settings of the altitude deviation display: in distance mode the limit is ils_dots * 5
        /// altitude units, otherwise ils_percent of the planned altitude.
        /// </summary>
        [Serializable]
        public class ConfNavRecord
        {
            public int exaggeration_factor = 10;
            public float power_factor = 1f;
            public bool ils_use_distance = true;
            public int ils_dots = 10;
            public float ils_percent = 10f;
            public bool use_photo_msl;
        }

        [Serializable]
        public class ConfCamRecord
        {
            public int mininterval;
        }

        [Serializable]
        public class TriggeringRecord
        {
            public int interval;
        }

        [Serializable]
        public class BoolRecord
        {
            public bool StripSegmentPlan;
            public bool chaining;
            public bool established;
            public bool photoTicksShow = true;
            public bool show_flown_PSU;
        }

        [Serializable]
        public class GlobBoolRecord
        {
            public bool is_PSU_job;
        }

        /// <summary>
        /// The objects of one leg. parentStripsGameObject holds one parent per kind of object, in
        /// the order of SubFlightPlanParent; child 1 holds the strips' end points.
        /// </summary>
        public class SubFlightPlan
        {
            public int legId;
            public GameObject parentStripsGameObject;
            public GameObject endPointTexture;
            public bool isCommandSent;

            public SubFlightPlan(int legId, Transform parent)
            {
                this.legId = legId;
                parentStripsGameObject = new GameObject("Sub Flight Plan " + legId);
                parentStripsGameObject.transform.SetParent(parent, false);
                foreach (SubFlightPlanParent kind in Enum.GetValues(typeof(SubFlightPlanParent)))
                {
                    new GameObject(kind.ToString()).transform.SetParent(parentStripsGameObject.transform, false);
                }
            }

            public Transform GetParent(SubFlightPlanParent kind)
            {
                return parentStripsGameObject.transform.GetChild((int)kind);
            }

            /// <summary>
            /// A hidden strip keeps its ticks off.
            /// </summary>
            public void EnableStripPhotoTicks(bool enable)
            {
                foreach (FlyPlanStrip strip in ConfigurationFilesLoader.FlyPlanLoader_Instance.strips)
                {
                    if (strip.legId != legId)
                    {
                        continue;
                    }
                    for (int i = strip.firstPhotoIndex; i <= strip.lastPhotoIndex; i++)
                    {
                        ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions[i].EnablePhotoTick(enable && strip.show);
                    }
                }
            }

            /// <summary>
            /// Moves the dragged end point (named startOrEndPoint) to its strip's photo nearest
            /// newPosition and asks the server, once until isCommandSent is cleared, to move the
            /// strip's end to that photo.
            /// </summary>
            public void ChangeEndPoint(Vector3 newPosition, string selectionName, string startOrEndPoint)
            {
                List<FlightPlanPhotoPosition> photos = ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions;
                FlyPlanStrip strip = ConfigurationFilesLoader.FlyPlanLoader_Instance.strips.Find(s => s.legId == legId && s.StartEndPoints.StartPoint != null
                    && (s.StartEndPoints.StartPoint.name == startOrEndPoint || s.StartEndPoints.EndPoint.name == startOrEndPoint));
                bool isStart = strip.StartEndPoints.StartPoint.name == startOrEndPoint;
                int nearest = strip.firstPhotoIndex;
                for (int i = strip.firstPhotoIndex; i <= strip.lastPhotoIndex; i++)
                {
                    if (photos[i].position.squaredDistanceToInXandZ(newPosition) < photos[nearest].position.squaredDistanceToInXandZ(newPosition))
                    {
                        nearest = i;
                    }
                }
                GameObject endPoint = isStart ? strip.StartEndPoints.StartPoint : strip.StartEndPoints.EndPoint;
                endPoint.SetPosition(new Vector3(photos[nearest].position.x, endPoint.transform.position.y, photos[nearest].position.z));
                int oldIndex = isStart ? strip.displayedFirstPhotoIndex : strip.displayedLastPhotoIndex;
                if (!isCommandSent && nearest != oldIndex)
                {
                    ConfigurationFilesLoader.TcpInteraction_Instance.AdjustALineCommandByIndex((int)strip.id, (int)strip.sectionId, (int)strip.legId, oldIndex, nearest);
                    isCommandSent = true;
                }
            }

            /// <summary>
            /// Removes the demo run's photo triggers from this leg's strips.
            /// </summary>
            public void SubFlightPlanExitDemoRun()
            {
                foreach (FlyPlanStrip strip in ConfigurationFilesLoader.FlyPlanLoader_Instance.strips.FindAll(s => s.legId == legId))
                {
                    for (int i = strip.firstPhotoIndex; i <= strip.lastPhotoIndex; i++)
                    {
                        FlightPlanPhotoPosition photo = ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions[i];
                        if (photo.tickColliderGo != null)
                        {
                            Destroy(photo.tickColliderGo);
                            photo.tickColliderGo = null;
                        }
                    }
                }
            }
        }

        public enum SubFlightPlanParent
        {
            Strips,
            StripsEndPoints,
            StripsColliders,
            StripsSeqNumbers,
            StripsShadow,
            StripsSingleShot,
            StripsTrackupBackground,
            PlannedPhotos,
            UpdatedPhotos
        }

        public List<FlyPlanStrip> strips = new List<FlyPlanStrip>();
        public List<FlightPlanPhotoPosition> photoPositions = new List<FlightPlanPhotoPosition>();
        public List<FlightPlanPhotoPosition> photoUpdatePositions = new List<FlightPlanPhotoPosition>();
        public SelectedRun selectedRun = new SelectedRun();

        /// <summary>
        /// Makes the strip's photos approachingPhotoIndex to exitingPhotoIndex the run being
        /// flown, with msl as their planned altitudes when it gives one per photo, and tells the
        /// displayers.
        /// </summary>
        public void SelectRun(FlyPlanStrip strip, int approachingPhotoIndex, int exitingPhotoIndex, List<float> msl)
        {
            SelectedRun run = new SelectedRun { selectedStrip = strip, approachingPhotoIndex = approachingPhotoIndex, exitingPhotoIndex = exitingPhotoIndex, photo_msl = msl };
            int step = exitingPhotoIndex < approachingPhotoIndex ? -1 : 1;
            for (int i = approachingPhotoIndex; i != exitingPhotoIndex + step; i += step)
            {
                Vector3 offset = photoPositions[i].position - photoPositions[approachingPhotoIndex].position;
                run.photo_positions.Add(photoPositions[i].position);
                run.photo_x_z_distance_to_run_start.Add(new Vector3(offset.x, 0f, offset.z));
            }
            run.hasMslData = msl.Count == run.photo_positions.Count;
            selectedRun = run;
            ConfigurationFilesLoader.TrackupPhotoTickDisplayer_Instance.updateBasedOnRunSelected();
            ConfigurationFilesLoader.AltitudeDeviationDisplayer_Instance.updateBasedOnRunSelected();
            ConfigurationFilesLoader.CrossTrackDeviationDisplayer_Instance.UpdateBasedOnRunSelected();
            ConfigurationFilesLoader.CourseDeviationDisplayer_Instance.updateBasedOnRunSelected();
            ConfigurationFilesLoader.OverviewStripDisplayer_Instance.UpdateBasedOnRunSelected();
        }

        /// <summary>
        /// The files LoadFlyPlanFiles reads; the demo mode keeps copies of them.
        /// </summary>
        public static readonly string[] FlightPlanFileNames = { "flightplan.txt" };

        /// <summary>
        /// The legs shown in the overview, from the bottom layer to the top (the flight plan file
        /// may give them): a strip's legOrder is its leg's place here (1 = bottom), and a leg not
        /// listed is not shown.
        /// </summary>
        public int[] LegOrderPriority = { 1, 2, 3 };

        public MetaRecord metaRecord = new MetaRecord();
        public ConfNavRecord confNavRecord = new ConfNavRecord();
        public ConfCamRecord confCamRecord = new ConfCamRecord();
        public TriggeringRecord triggeringRecord = new TriggeringRecord();
        public static BoolRecord boolRecord = new BoolRecord();
        public static GlobBoolRecord globBoolRecord = new GlobBoolRecord();

        public SubFlightPlan SubFlightPlan1;
        public SubFlightPlan SubFlightPlan2;
        public SubFlightPlan SubFlightPlan3;

        /// <summary>
        /// The overview camera's pivot. It starts at FlightPlanCenterPos; panning and zooming move
        /// it, the plan stays in place.
        /// </summary>
        public GameObject FlightPlanCenterObject;
        public static GameObject _flightPlanCenterObjectStatic;
        public Vector3 FlightPlanCenterPos;
        public float DefaultCameraHeight = 10f;

        public GameObject TempPhotoParent;
        private GameObject updatedPhotosXsParent;
        private GameObject takenPhotosParent;
        private GameObject lidarLinesParent;

        public GameObject ParentObjectPrefab;
        public GameObject VectorLinePrefab;
        public GameObject Preselect_SeqNumberPrefab;
        public Material LineMaterial;
        public Material RedMaterial;
        public Material EndPointOnMaterial;
        public Material EndPointBlueMaterial;
        public Material EndPointOnRedMaterial;
        public Material EndPointRedMaterial;
        public Material EndPointOnBlackMaterial;
        public Material EndPointBlackMaterial;

        public Vector3 LegBottomOffset = new Vector3(0f, -0.2f, 0f);
        public Vector3 LegMidOffset = new Vector3(0f, -0.1f, 0f);
        public Vector3 LegTopOffset = Vector3.zero;
        public float PhotoLineWidth = 0.1f;

        public bool IsStartEndEnabled = true;
        public bool IsResetTicks;
        /// <summary>
        /// Set when photoUpdatePositions has gained photos.
        /// </summary>
        public bool IsUpdatePhotos;
        /// <summary>
        /// The first index of photoUpdatePositions that belongs to this session's runs.
        /// </summary>
        public int UpdateIndexMin;
        /// <summary>
        /// Server ids (or 1-based indices) of the previous run's first and last photo.
        /// </summary>
        public int LastRunPhotoStartIndex;
        public int LastRunPhotoEndIndex;

        public bool serverSupportMissedTriggerRetrieval;
        public bool verifiedServerSupportMissedTriggerRetrieval;

        private void Awake()
        {
            SubFlightPlan1 = new SubFlightPlan(1, transform);
            SubFlightPlan2 = new SubFlightPlan(2, transform);
            SubFlightPlan3 = new SubFlightPlan(3, transform);
            updatedPhotosXsParent = CreateChild("Updated Photos Xs");
            takenPhotosParent = CreateChild("Taken Photos");
            lidarLinesParent = CreateChild("Lidar Lines");
            TempPhotoParent = CreateChild("Temp Photos");
            // A scene root, so its local position is its world position.
            FlightPlanCenterObject = new GameObject("Flight Plan Center");
            FlightPlanCenterObject.transform.position = FlightPlanCenterPos;
            _flightPlanCenterObjectStatic = FlightPlanCenterObject;
        }

        private GameObject CreateChild(string objectName)
        {
            GameObject child = new GameObject(objectName);
            child.transform.SetParent(transform, false);
            return child;
        }

        /// <summary>
        /// Reads the flight plan file (README, "Flight plan files"): a line that cannot be read is
        /// logged and skipped. Then sets the strips up, centres the overview camera on the plan and
        /// starts the overview displayers.
        /// </summary>
        public void LoadFlyPlanFiles()
        {
            boolRecord = new BoolRecord();
            globBoolRecord = new GlobBoolRecord();
            string fileName = FlightPlanFileNames[0];
            if (!ReadLines(fileName, "FlyPlanLoader.LoadFlyPlanFiles", ReadPlanLine))
            {
                Debug.LogError("FlyPlanLoader.LoadFlyPlanFiles (): no " + fileName);
            }
            foreach (FlyPlanStrip strip in strips.FindAll(s => s.firstPhotoIndex < 0 || s.lastPhotoIndex < s.firstPhotoIndex || s.lastPhotoIndex >= photoPositions.Count))
            {
                Debug.LogError("FlyPlanLoader.LoadFlyPlanFiles (): " + fileName + ": " + strip.ToString_short() + " skipped: photos " + strip.firstPhotoIndex + ".." + strip.lastPhotoIndex + " are not in the plan");
                strips.Remove(strip);
            }
            setFPStrips();
            SetOverviewCamera();
            ConfigurationFilesLoader.OverviewStripDisplayer_Instance.createLegGos();
            ConfigurationFilesLoader.OverviewStripEndpointDisplayer_Instance.CreateTriangleGos();
            ConfigurationFilesLoader.OverviewPhotoTickDisplayer_Instance.createTickGos();
            ConfigurationFilesLoader.OverviewSingleShotPhotoDisplayer_Instance.createSingleShotGos();
            Debug.Log("FlyPlanLoader.LoadFlyPlanFiles (): " + strips.Count + " strips, " + photoPositions.Count + " photos");
        }

        /// <summary>
        /// The fields of each line of a configuration file (none for a blank or comment line): in a
        /// live session of the file the server sent, in demo mode of the copy kept in the demo
        /// folder. Null when there is no such file.
        /// </summary>
        public static string[][] ReadFields(string fileName)
        {
            byte[] bytes = null;
            if (ConfigurationFilesLoader.IsDemoMode)
            {
                string path = Path.Combine(DemoManagerScript.DemoFolder, fileName);
                bytes = File.Exists(path) ? File.ReadAllBytes(path) : null;
            }
            else
            {
                MemoryStream stream = ConfigurationFilesLoader.TcpFileRequester_Instance.GetMemoryStream(fileName);
                bytes = stream == null ? null : stream.ToArray();
            }
            if (bytes == null)
            {
                return null;
            }
            string[] lines = System.Text.Encoding.UTF8.GetString(bytes).Split('\n');
            string[][] fields = new string[lines.Length][];
            for (int i = 0; i < lines.Length; i++)
            {
                fields[i] = lines[i].Split('#')[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            }
            return fields;
        }

        /// <summary>
        /// Hands the fields of each line of the file (ReadFields) to readLine; a line that it
        /// cannot read (it throws) is logged as the caller's and skipped. False when there is no
        /// such file.
        /// </summary>
        public static bool ReadLines(string fileName, string caller, Action<string[]> readLine)
        {
            string[][] lines = ReadFields(fileName);
            for (int i = 0; lines != null && i < lines.Length; i++)
            {
                try
                {
                    readLine(lines[i]);
                }
                catch (Exception e)
                {
                    Debug.LogError(caller + " (): " + fileName + " line " + (i + 1) + " skipped: " + e.Message);
                }
            }
            return lines != null;
        }

        private void ReadPlanLine(string[] fields)
        {
            if (fields.Length == 0 || fields[0] == "center")
            {
                return; // the centre is MidMeridianPosition.initializeCenter's
            }
            CultureInfo invariant = CultureInfo.InvariantCulture;
            if (fields[0] == "photo")
            {
                Vector3 position = Position.NormlizedToVector3(fields[1], fields[2]);
                position.y = FlyPlanStrip.Height;
                photoPositions.Add(new FlightPlanPhotoPosition { id = photoPositions.Count, position = position, type = FlightPlanPhotoPosition.Type.Planned });
            }
            else if (fields[0] == "legOrderPriority")
            {
                LegOrderPriority = fields.Skip(1).Select(leg => int.Parse(leg, invariant)).ToArray();
            }
            else if (fields[0] == "strip")
            {
                FlyPlanStrip strip = new FlyPlanStrip
                {
                    id = long.Parse(fields[1], invariant),
                    sectionId = long.Parse(fields[2], invariant),
                    legId = long.Parse(fields[3], invariant),
                    userId = long.Parse(fields[4], invariant),
                    altitude = float.Parse(fields[5], invariant),
                    required = bool.Parse(fields[6]),
                    legRequired = bool.Parse(fields[7]),
                    isSinglePhotoStrip = bool.Parse(fields[8]),
                    firstPhotoIndex = int.Parse(fields[9], invariant),
                    lastPhotoIndex = int.Parse(fields[10], invariant),
                    specification = new RunSpecification { stripWidth = float.Parse(fields[11], invariant) },
                    sequenceNumber = int.Parse(fields[12], invariant),
                    displayString = fields[1]
                };
                strip.displayedFirstPhotoIndex = strip.firstPhotoIndex;
                strip.displayedLastPhotoIndex = strip.lastPhotoIndex;
                strip.setPhotoOnIndex(int.Parse(fields[13], invariant));
                strips.Add(strip);
            }
            else
            {
                // "record.field value", e.g. "confNavRecord.ils_dots 5".
                string[] name = fields[0].Split('.');
                FieldInfo recordField = name.Length == 2 && name[0].EndsWith("Record") ? GetType().GetField(name[0]) : null;
                object record = recordField == null ? null : recordField.GetValue(this);
                FieldInfo field = record == null ? null : record.GetType().GetField(name[1]);
                if (field == null)
                {
                    throw new FormatException("unknown line \"" + fields[0] + "\"");
                }
                field.SetValue(record, Convert.ChangeType(fields[1], field.FieldType, invariant));
            }
        }

        /// <summary>
        /// Sets each strip as its readers expect, from its photos: ends, middle, length, heading
        /// (direction.y, degrees clockwise from north), corners, leg order and colours, then its
        /// line, end points and numbers.
        /// </summary>
        private void setFPStrips()
        {
            FlyPlanStrip.CreateSharedLegMaterials();
            foreach (FlyPlanStrip strip in strips)
            {
                strip.startPosition = photoPositions[strip.firstPhotoIndex].position;
                strip.endPosition = photoPositions[strip.lastPhotoIndex].position;
                strip.midPosition = (strip.startPosition + strip.endPosition) * 0.5f;
                strip.length = Vector3.Distance(strip.startPosition, strip.endPosition);
                Vector3 line = strip.GetFlatDirection();
                strip.direction = new Vector3(0f, Mathf.Repeat(Mathf.Atan2(line.x, line.z) * Mathf.Rad2Deg, 360f), 0f);
                strip.stripCorners = strip.getFourCornersOfStrip();
                strip.legOrder = Array.IndexOf(LegOrderPriority, (int)strip.legId) + 1;
                strip.legShown = strip.legOrder > 0;
                strip.setOverviewColorFormat();
                strip.InitStrip();
                strip.displayedPhotoMidPoint = strip.midPosition;
                strip.displayedPhotoDistance = strip.length;
                strip.InitStartEndPoints();
                strip.InitStripNumbers(0f);
            }
        }

        /// <summary>
        /// Centres the overview on the plan's photos.
        /// </summary>
        private void SetOverviewCamera()
        {
            BBox box = new BBox();
            foreach (FlightPlanPhotoPosition photo in photoPositions)
            {
                box.CheckMinMax(photo.position);
            }
            SetOverviewCamera(photoPositions.Count == 0 ? Vector3.zero : (box.min + box.max) * 0.5f, box.GetWidthDepthSize());
        }

        /// <summary>
        /// Centres the overview on center. DefaultCameraHeight is the distance at which the
        /// overview camera (orthographic size = distance * OrthographicSizeScaler) shows size
        /// across the narrower side of the screen, with OverviewFlightPlanScaler to spare.
        /// </summary>
        public void SetOverviewCamera(Vector3 center, float size)
        {
            FlightPlanCenterPos = center;
            CameraControllerScript cameras = ConfigurationFilesLoader.CameraController_Instance;
            OverviewScript overview = ConfigurationFilesLoader.Overview_Instance;
            float shown = size * (1f + overview.OverviewFlightPlanScaler) / Mathf.Min(1f, cameras.OverviewCamera.aspect);
            DefaultCameraHeight = Mathf.Clamp(shown / (2f * cameras.OrthographicSizeScaler), overview.OverviewFlightPlanDistMin, overview.OverviewFlightPlanDistMax);
            ResetFlightPlanObject();
        }

        #region Sub flight plans
        /// <summary>
        /// Legs 2 and 3 have their own sub flight plan; every other leg id uses the first.
        /// </summary>
        private SubFlightPlan GetSubFlightPlan(long legId)
        {
            switch (legId)
            {
                case 2:
                    return SubFlightPlan2;
                case 3:
                    return SubFlightPlan3;
                default:
                    return SubFlightPlan1;
            }
        }

        public Transform GetSubFlightPlanStripsParent(long legId)
        {
            return GetSubFlightPlan(legId).GetParent(SubFlightPlanParent.Strips);
        }

        public Transform GetSubFlightPlanStripsEndPointsParent(long legId)
        {
            return GetSubFlightPlan(legId).GetParent(SubFlightPlanParent.StripsEndPoints);
        }

        public Transform GetSubFlightPlanStripsCollidersParent(long legId)
        {
            return GetSubFlightPlan(legId).GetParent(SubFlightPlanParent.StripsColliders);
        }

        public Transform GetSubFlightPlanStripsSeqNumbersParent(long legId)
        {
            return GetSubFlightPlan(legId).GetParent(SubFlightPlanParent.StripsSeqNumbers);
        }

        public Transform GetSubFlightPlanStripsShadowParent(long legId)
        {
            return GetSubFlightPlan(legId).GetParent(SubFlightPlanParent.StripsShadow);
        }

        public Transform GetSubFlightPlanStripsSingleShotParent(long legId)
        {
            return GetSubFlightPlan(legId).GetParent(SubFlightPlanParent.StripsSingleShot);
        }

        public Transform GetSubFlightPlanStripsTrackupBackgrounParent(long legId)
        {
            return GetSubFlightPlan(legId).GetParent(SubFlightPlanParent.StripsTrackupBackground);
        }

        public Transform GetSubFlightPlanPlannedPhotosParent(long legId)
        {
            return GetSubFlightPlan(legId).GetParent(SubFlightPlanParent.PlannedPhotos);
        }

        public Transform GetSubFlightPlanUpdatedPhotosParent(long legId)
        {
            return GetSubFlightPlan(legId).GetParent(SubFlightPlanParent.UpdatedPhotos);
        }
        #endregion

        #region Flight plan object
        public void SetFlightPlanObjectPosition(Vector3 position)
        {
            FlightPlanCenterObject.transform.position = position;
        }

        /// <summary>
        /// Pans by a drag: the plan follows the finger, so the pivot moves the other way.
        /// </summary>
        public void SetFlightPlanObjectOffset(Vector3 offset)
        {
            FlightPlanCenterObject.transform.position -= offset;
        }

        public void ResetFlightPlanObject()
        {
            FlightPlanCenterObject.transform.position = FlightPlanCenterPos;
        }
        #endregion

        #region Strips
        public void EnableStrips(bool enable)
        {
            foreach (FlyPlanStrip strip in strips)
            {
                strip.EnableStrip(enable);
            }
        }

        public void EnableStarEndPoints(bool enable)
        {
            IsStartEndEnabled = enable;
            foreach (FlyPlanStrip strip in strips)
            {
                strip.EnableEndPoints(enable);
            }
        }

        public void EnableStripNumbers(bool enable)
        {
            foreach (FlyPlanStrip strip in strips)
            {
                strip.EnableStripNumbers(enable);
            }
        }

        public void EnableStripSeqNumbers(bool enable)
        {
            foreach (FlyPlanStrip strip in strips)
            {
                strip.EnableSeqNumber(enable);
            }
        }

        public void EnableSelectedStrip(bool enable)
        {
            ConfigurationFilesLoader.SnapShotInteraction_Instance.SelectedStrip.EnableStrip(enable);
        }

        public void TurnOnSelectStrip()
        {
            FlyPlanStrip strip = ConfigurationFilesLoader.SnapShotInteraction_Instance.SelectedStrip;
            strip.SetLineOverviewColor();
            strip.EnableStrip(true);
        }

        public void SetStripsColor(Color color)
        {
            foreach (FlyPlanStrip strip in strips)
            {
                strip.SetLineColor(color);
            }
        }

        public void SetStripsDefaultColor()
        {
            foreach (FlyPlanStrip strip in strips)
            {
                strip.SetLineOverviewColor();
            }
        }

        public void HideTrackupBackgrounds()
        {
            foreach (FlyPlanStrip strip in strips)
            {
                strip.HideTrackupBackground();
            }
        }

        /// <summary>
        /// Shows the selected strip's track-up background once the track-up view has settled.
        /// </summary>
        public void DelayTrackupBackgroundUpdate(float delay)
        {
            StartCoroutine(UpdateTrackupBackground(delay));
        }

        private IEnumerator UpdateTrackupBackground(float delay)
        {
            yield return new WaitForSeconds(delay);
            ConfigurationFilesLoader.SnapShotInteraction_Instance.SelectedStrip.DisplayTrackupBackground(ConfigurationFilesLoader.TrackupView_Instance.SelectedLineWidth);
        }

        /// <summary>
        /// Draws the selected strip in its track-up style and brings the taken photos' Xs up to
        /// date.
        /// </summary>
        public void UpdateTrackupviewFlightPlan()
        {
            FlyPlanStrip strip = ConfigurationFilesLoader.SnapShotInteraction_Instance.SelectedStrip;
            strip.SetTrackupView(strip.lineColorInTrackup, ConfigurationFilesLoader.TrackupView_Instance.SelectedLineWidth);
            CheckUpdatePhotoXs();
        }

        public void EnableBackgroundLines(bool enable)
        {
            foreach (BackgroundLoader.BackgroundLine line in ConfigurationFilesLoader.BackgroundLoader_Instance.lines)
            {
                line.line.active = enable;
            }
        }

        public void EnableLidarLines(bool enable)
        {
            lidarLinesParent.SetActive(enable);
        }
        #endregion

        #region Planned photos
        public void EnablePlannedPhotoTicks(bool enable)
        {
            foreach (FlightPlanPhotoPosition photo in photoPositions)
            {
                photo.EnablePhotoTick(enable);
            }
        }

        public void TurnOnSelectedPhotoTicks()
        {
            FlyPlanStrip strip = ConfigurationFilesLoader.SnapShotInteraction_Instance.SelectedStrip;
            for (int i = strip.displayedFirstPhotoIndex; i <= strip.displayedLastPhotoIndex; i++)
            {
                photoPositions[i].EnablePhotoTick(true);
            }
        }

        public void TurnOnFirstLastPhotos()
        {
            FlyPlanStrip strip = ConfigurationFilesLoader.SnapShotInteraction_Instance.SelectedStrip;
            strip.GetFirstPhoto().EnablePhotoTick(true);
            strip.GetLastPhoto().EnablePhotoTick(true);
        }

        public void SetAllPlannedPhotoNormalView()
        {
            foreach (FlightPlanPhotoPosition photo in photoPositions)
            {
                photo.SetNormalView(PhotoLineWidth);
            }
        }

        /// <summary>
        /// Draws the selected run's planned photos in the overview style, once the run overview's
        /// camera has been placed (the next frame).
        /// </summary>
        public IEnumerator DrawOverviewRunPhotos()
        {
            yield return null;
            FlyPlanStrip strip = ConfigurationFilesLoader.SnapShotInteraction_Instance.SelectedStrip;
            for (int i = strip.displayedFirstPhotoIndex; i <= strip.displayedLastPhotoIndex; i++)
            {
                photoPositions[i].SetNormalView(PhotoLineWidth);
            }
        }

        public void EnablePlannedPhotoColliders(bool enable)
        {
            foreach (FlightPlanPhotoPosition photo in photoPositions)
            {
                photo.EnablePhotoTickCollider(enable);
            }
        }

        /// <summary>
        /// The demo run's photos get their trigger, made afresh once per run
        /// (DemoManagerScript.IsDemoColliderSet): across the strip's width and one photo line width
        /// along it, named as PhotoScript reads it, which records the photo when the airplane
        /// passes.
        /// </summary>
        public void EnableDemoPhotoColliders(bool enable)
        {
            FlyPlanStrip strip = ConfigurationFilesLoader.SnapShotInteraction_Instance.SelectedStrip;
            List<FlightPlanPhotoPosition> photos = ConfigurationFilesLoader.SnapShotInteraction_Instance.GetSelectedPhotos();
            if (!DemoManagerScript.IsDemoColliderSet)
            {
                foreach (FlightPlanPhotoPosition photo in photos)
                {
                    if (photo.tickColliderGo != null)
                    {
                        Destroy(photo.tickColliderGo);
                    }
                    photo.tickColliderGo = new GameObject("Photo id:" + photo.id + ",legId:" + strip.legId + ",stripId:" + strip.id);
                    photo.tickColliderGo.transform.SetParent(GetSubFlightPlanPlannedPhotosParent(strip.legId), false);
                    photo.tickColliderGo.transform.position = photo.GetFlatPosition();
                    photo.tickColliderGo.transform.eulerAngles = strip.direction;
                    BoxCollider box = photo.tickColliderGo.AddComponent<BoxCollider>();
                    box.isTrigger = true;
                    box.size = new Vector3(strip.specification.stripWidth, 1f, PhotoLineWidth);
                    photo.tickColliderGo.AddComponent<PhotoScript>().Position = photo.GetFlatPosition();
                }
                DemoManagerScript.IsDemoColliderSet = true;
            }
            foreach (FlightPlanPhotoPosition photo in photos)
            {
                photo.EnablePhotoTickCollider(enable);
            }
        }

        /// <summary>
        /// Only the run's photos are taken in a demo run: the other planned photos' triggers are
        /// off.
        /// </summary>
        public void DisableDemoPlannedPhotos()
        {
            FlyPlanStrip strip = ConfigurationFilesLoader.SnapShotInteraction_Instance.SelectedStrip;
            foreach (FlightPlanPhotoPosition photo in photoPositions)
            {
                if (photo.id < strip.displayedFirstPhotoIndex || photo.id > strip.displayedLastPhotoIndex)
                {
                    photo.EnablePhotoTickCollider(false);
                }
            }
        }
        #endregion

        #region Taken photos
        public void EnableTakenPhotoBoxes(bool enable)
        {
            takenPhotosParent.SetActive(enable);
        }

        public void EnableUpdatedPhotoBoxes(bool enable)
        {
            SubFlightPlan1.GetParent(SubFlightPlanParent.UpdatedPhotos).gameObject.SetActive(enable);
            SubFlightPlan2.GetParent(SubFlightPlanParent.UpdatedPhotos).gameObject.SetActive(enable);
            SubFlightPlan3.GetParent(SubFlightPlanParent.UpdatedPhotos).gameObject.SetActive(enable);
        }

        /// <summary>
        /// The track-up Xs of taken photos live under "Updated Photos Xs", as do the track-up
        /// photos switched by EnableTrackupPhotos.
        /// </summary>
        public void EnableUpdatedPhotoXs(bool enable)
        {
            updatedPhotosXsParent.SetActive(enable);
        }

        public void EnableTrackupPhotos(bool enable)
        {
            updatedPhotosXsParent.SetActive(enable);
        }

        public void EnableTempPhotos()
        {
            SetTempPhotosActive(true);
        }

        public void DisableTempPhotos()
        {
            SetTempPhotosActive(false);
        }

        private void SetTempPhotosActive(bool active)
        {
            for (int i = 0; i < TempPhotoParent.transform.childCount; i++)
            {
                TempPhotoParent.transform.GetChild(i).gameObject.SetActive(active);
            }
        }

        /// <summary>
        /// Photos the app records itself (demo mode) have no server id; the trigger displayer
        /// keys them by their place in the list. New ones are handed to it.
        /// </summary>
        public void CheckTempPhotosIDs()
        {
            if (IsUpdatePhotos)
            {
                IsUpdatePhotos = false;
                ConfigurationFilesLoader.OverviewPhotoTriggerDisplayer_Instance.newPhotoTriggerGosAdded = true;
            }
        }

        /// <summary>
        /// The server's photo packets: "photo|id,x,y,flag" a photo triggered (flag value 0 regular,
        /// -1 marked, -3 steady track, other flagged), "photoDeleted|id" a photo it deleted,
        /// "lastRun|firstId,lastId" the previous run's photos.
        /// </summary>
        public void processPhotoPacket(string header, string data)
        {
            string[] fields = data.Split(',');
            int id = int.Parse(fields[0], CultureInfo.InvariantCulture);
            OverviewPhotoTriggerDisplayer triggers = ConfigurationFilesLoader.OverviewPhotoTriggerDisplayer_Instance;
            switch (header)
            {
                case "photo":
                    FlightPlanPhotoPosition photo = new FlightPlanPhotoPosition
                    {
                        idServerAssigned = id,
                        type = FlightPlanPhotoPosition.Type.Update,
                        flagValue = int.Parse(fields[3], CultureInfo.InvariantCulture),
                        takeRunIndex = ConfigurationFilesLoader.Instance.TotalRuns,
                        position = Position.NormlizedToVector3(fields[1], fields[2]) + Vector3.up * FlyPlanStrip.Height
                    };
                    photo.flagged = photo.flagValue != 0;
                    photoUpdatePositions.Add(photo);
                    IsUpdatePhotos = true;
                    triggers.newPhotoTriggerGosAdded = true;
                    break;
                case "photoDeleted":
                    FlightPlanPhotoPosition deleted = photoUpdatePositions.Find(p => p.idServerAssigned == id);
                    // Not yet drawn when the deletion comes in the same frame as the photo.
                    if (deleted != null && deleted.triggerGo != null)
                    {
                        triggers.removePhotoTriggerGo(deleted);
                    }
                    photoUpdatePositions.Remove(deleted);
                    break;
                case "lastRun":
                    LastRunPhotoStartIndex = id;
                    LastRunPhotoEndIndex = int.Parse(fields[1], CultureInfo.InvariantCulture);
                    triggers.lastRunIndicesChanged = true;
                    break;
            }
        }

        public Transform UpdatedPhotosXsParent
        {
            get { return updatedPhotosXsParent.transform; }
        }

        /// <summary>
        /// In the track-up view the photos taken in this session's current run show their X; the
        /// others show none.
        /// </summary>
        public void CheckUpdatePhotoXs()
        {
            for (int i = 0; i < photoUpdatePositions.Count; i++)
            {
                FlightPlanPhotoPosition photo = photoUpdatePositions[i];
                if (i >= UpdateIndexMin && photo.takeRunIndex == ConfigurationFilesLoader.Instance.TotalRuns && ConfigurationFilesLoader.TrackupView_Instance.TrackUpMode)
                {
                    photo.UpdateTrackupPhotoXLine();
                }
                else
                {
                    photo.HideTrackupXPhotoPosition();
                }
            }
        }

        public void RemoveTrackupPhotosXs()
        {
            foreach (FlightPlanPhotoPosition photo in photoUpdatePositions)
            {
                if (photo.trackupXLine != null)
                {
                    Destroy(photo.trackupXLine.vectorObject);
                    photo.trackupXLine = null;
                }
            }
        }
        #endregion
    }
}
