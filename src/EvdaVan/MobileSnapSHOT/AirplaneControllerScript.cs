/*
 * Drives the on-screen airplane marker from either a live position feed or a scripted demo flight.
 * In live mode, processAnUpdPacket receives each packet and parses it into a position, heading and
 * run settings, and Update then moves and rotates the airplane and projects it onto the selected
 * strip's line. In demo mode, a WaypointsScript circles eight waypoints or an AirPlaneFlyer flies
 * the selected photos, EnterDemoRun and ExitDemoRun switch between the two, and LateUpdate raises
 * the end-of-run panel. Each frame also rescales the airplane sprites to the camera distance,
 * sizes the colliders and redraws a heading-line mesh ahead of the airplane. Awake must cache the
 * transforms, and Start must build the heading line, before the first Update uses them.
 */
using System.Collections.Generic;
using System;
using System.Globalization;
using EvdaVan.MobileSnapSHOT;
using UnityEngine;
using System.Collections;
using System.Linq;
using Vectrosity;

/// <summary>
///  This is the communication "interpreter" between the plane avatar, and device positioning.
/// </summary>
namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// MonoBehaviour that expects a WaypointsScript and an AirPlaneFlyer on the same GameObject,
    /// plus a BoxCollider in demo mode, because Start and SetDemoMode fetch them with GetComponent.
    /// </summary>
    public class AirplaneControllerScript : MonoBehaviour
    {

        private WaypointsScript wpScript;
        private AirPlaneFlyer afScript;

        /// <summary>
        /// Eight demo waypoint offsets on a circle, relative to the demo manager's WaypointParent;
        /// filled by SetCirclePathList.
        /// </summary>
        List<Vector3> circlePath;
        /// <summary>
        /// Flat positions of the selected trackup photos, rebuilt on each EnterDemoRun and handed
        /// to AirPlaneFlyer.
        /// </summary>
        List<Vector3> runPath;
        public GameObject Demo3DModel;
        public float DemoCircleSpeed = 0.5f;
        public float DemoCircleRotSpeed = 0.25f;
        public float DemoCircleAccuracy = 2;

        public float DemoRunSpeed = 0.1f;
        public float DemoRunRotSpeed = 2;
        public float DemoRunAccuracy = 0.1f;

        public float Demo3DScaleOffset = 10f;
        public Vector3 Demo3DPosOffset = Vector3.zero;
        public Vector3 Demo3DRotOffset = Vector3.zero;

        public float CollisionOffset = 1.0f;
        public bool DemoEndStarted = false;
        public float DemoStartRunTotalSeconds = 1.5f;
        /// <summary>
        /// Time.time at which EnterDemoRun started the current demo run; UpdateDemoRun measures
        /// elapsed time from it.
        /// </summary>
        public float DemoStartRunTime = 0.0f;
        public float DemoStartRunTimeLeft = 0.0f;

        public Color AirplaneColor;
        public static Vector3 airplaneToPosition;
        public bool IsSmoothing = false;

        public GameObject AirplaneModel;
        public GameObject AirplaneTopDownObject;
        public GameObject Airplane3rdPersonObject;
        public float AirplaneCursorAlpha;
        public float AirplaneCursorAlphaDamping;

        public GameObject AirplaneSettingsPanel;
        public bool IsResetAirplane = true;

        public Transform FocusObject;
        public GameObject TrackupObject;
        public GameObject TrackupAirplaneObject;
        public GameObject ReceivedObject;
        public GameObject AirplaneToObject;
        public GameObject TargetMarker;
        public Material HeadingMaterial;
        public bool IsResetTargetMarker;
        /// <summary>
        /// True while a MoveObject coroutine is running; Update checks it so a new glide doesn't
        /// start on top of one still running.
        /// </summary>
        bool IsMoving = false;

        // Status info //
        public MidMeridianPosition receivedMMPosition;
        public Vector3 receivedPosition;
        /// <summary>
        /// Lags receivedPosition by about two seconds through delayForPositionCopy; Update takes
        /// the airplane's height from this copy.
        /// </summary>
        public Vector3 receivedPositionCopy;
        Vector3 prevPosition;
        public float gpsAltitude;
        private string receivedPacket = string.Empty;
        public static float receivedHeading = 0;
        public float receivedSpeedOverGround;
        private float receivedTurnRadius;
        private bool receivedShowingTurningRadiusStatus;

        /// Trackup object /// 
        bool IsTrackupMoving = false;
        /// <summary>
        /// Projection of the received position onto the lineStart–lineEnd segment; the trackup
        /// object is moved or glided to it.
        /// </summary>
        public Vector3 TrackupObjectPointOnLine;
        [SerializeField] //have a SerializeField attribute to show value in Inspector 
        private float airplaneToTrackupLineDistance;
        [SerializeField]
        private float airplaneToTrackupLineDotProduct;
        [SerializeField]
        private float airplaneToTrackupLineAngleDotProduct;
        [SerializeField]
        private Vector3 airplaneToTrackupLineIntersectPoint;
        public float TargetMarkerScale;
        public float PositionRingScale;

        public float Scale = 0.5f;
        public float Scaler = 1.0f;
        public float ScaleMin = 0.1f;
        public float ScaleMax = 10.0f;
        public float TrackupScaler = 1.5f;
        public float ThirdPersonScaler = 1.0f;
        public float LineWidth = 0.1f;
        public float TPLineWidth = 0.5f;

        //TO POSITION VARIABLES//
        public Vector3 ToPos;
        public float ToScale = 1.0f;
        public float ToScaler = 0.0001f;

        //POSITION OFFSET//
        public Vector3 PosOffset = Vector3.zero;
        public Vector3 TrackupPosOffset = Vector3.zero;
        public float PosOffsetZScaler = 1.0f;
        public float PosOffsetScaler = 0.0001f;
        public float ThirdPersonScaleOffset = 0;

        //HEADING LINE
        public Vector3 RotOffset = Vector3.zero;
        public Vector3 HeadingLineOffset = Vector3.zero;

        //HEADING LINE
        private GameObject headingLineGo;
        private Mesh headingLineGoMesh;
        private Vector3[] headingLineGoVertices;
        /// <summary>
        /// Start and end of the heading line in world space, index 0 at the airplane and index 1
        /// lineLength units ahead; sized to two in Start.
        /// </summary>
        private Vector3[] headingLineEndPositions;
        /// <summary>
        /// Wanted on-screen width of the heading line in millimetres, converted to world units by
        /// UpdateLineGoWidth for orthographic cameras.
        /// </summary>
        private float headingLineMmWidth;
        private float headingLineWidth;
        public float HeadingLineWidth;
        public float CurrentHeadingLineWidth;

        private Color normalColor;
        //TakePicture
        private float prevtakePicture = 0.0f;
        public float takePictureTime = 1.0f;
        private Color normalAirplaneColor;

        /// <summary>
        /// Length of the heading line in world units, set long enough that the line reaches far
        /// past the airplane.
        /// </summary>
        private float lineLength = 10000.0f;
        /// <summary>
        /// End points of the projection segment built by SetTrackupObject around the selected
        /// strip's midpoint.
        /// </summary>
        public Vector3 lineStart, lineEnd;
        VectorLine airplaneToTrackupLine;

        Transform myTransform;
        Transform airplaneModelTransform;
        Transform focusTransform;
        Transform trackupObjectTransform;
        Transform trackupairplaneTransform;
        Transform receivedTransform;
        Transform airplaneToTransform;
        Transform targetmarkerTransform;

        private float airplaneToFlightPDistance;
        public static float Convergence;
        public float ConvergeOffset = 0.001f;

        //COLLIDER////////////////////////
        public BoxCollider AirplaneCollider;
        public BoxCollider AirspaceCollider;
        public float AirplaneColliderScale = 5.0f;
        public float AirspaceColliderScale = 50.0f;
        //////////////////////////////////

        //TRACKUP BOX RENDERER
        float vectorRenderePreFloat = 0.0f;
        GameObject VectorTrackupBoxBottom;
        Vector3 trackupBoxBottomCenter;
        GameObject VectorTrackupBoxParent;

        public float speed = 1.0f;

        public AirPlaneFlyer AFScript
        {
            get { return afScript; }
        }

        public float ReceivedTurnRadius
        {
            get { return receivedTurnRadius; }
            set { receivedTurnRadius = value; }
        }

        public float AirplaneToTrackupLineDistance
        {
            get { return airplaneToTrackupLineDistance; }
        }

        public float AirplaneToTrackupLineDotProduct
        {
            get { return airplaneToTrackupLineDotProduct; }
        }

        public float AirplaneToTrackupLineAngleDotProduct
        {
            get { return airplaneToTrackupLineAngleDotProduct; }
        }

        public Vector3 AirplaneToTrackupLineIntersectPoint
        {
            get { return airplaneToTrackupLineIntersectPoint; }
        }

        /// <summary>
        /// Returns heading-line end point 0 (airplane) or 1 (far end). An index above the last slot
        /// returns Vector3.zero instead of throwing; the array exists only once Start has run.
        /// </summary>
        public Vector3 getHeadingPoints(int index)
        {
            if(index > headingLineEndPositions.Length - 1)
            {
                return Vector3.zero;
            }
            return headingLineEndPositions[index];
        }

        public Transform MyTransform
        {
            get { return myTransform; }
            set
            {
                myTransform = value;
            }
        }

        public Transform AirplaneModelTransform
        {
            get { return airplaneModelTransform; }
        }

        public Transform FocusTransform
        {
            get { return focusTransform; }
        }

        public Transform TrackupObjectTransform
        {
            get { return trackupObjectTransform; }
        }

        public Transform TrackupAirplaneTransform
        {
            get { return trackupairplaneTransform; }
        }

        public float AirlaneToFlightPlanDistacne
        {
            get { return airplaneToFlightPDistance; }
        }

        /// <summary>
        /// Caches transforms before any Start runs, so other scripts can read MyTransform and the
        /// other transform properties early. In demo mode the trackup, received and target objects
        /// are looked up by scene name and replace what the Inspector assigned.
        /// </summary>
        void Awake()
        {
            if (ConfigurationFilesLoader.IsDemoMode)
            {
                TrackupObject = GameObject.Find("Trackup Object");
                TrackupAirplaneObject = GameObject.Find("Trackup Airplane Object");
                ReceivedObject = GameObject.Find("Received Position Object");
                AirplaneToObject = GameObject.Find("Airplane To Position Object");
            }

            myTransform = transform;
            airplaneModelTransform = AirplaneModel.transform;
            focusTransform = FocusObject.transform;
            trackupObjectTransform = TrackupObject.transform;
            trackupairplaneTransform = TrackupAirplaneObject.transform;
            receivedTransform = ReceivedObject.transform;
            airplaneToTransform = AirplaneToObject.transform;
            AirplaneSettingsPanel = GameObject.Find("Airplane Settings Panel");
        }
        /// <summary>
        /// Builds a flat unit quad, one unit wide across x from -0.5 to 0.5 and one unit long along
        /// z from 0 to 1, so that UpdateLineGo can stretch it to any width and length with
        /// localScale alone. It is kept hidden until Update decides the airplane is shown.
        /// </summary>
        private void createHeadingLineGo()
        {
            Vector3[] v = new Vector3[4];
            Vector2[] uv = new Vector2[4];
            v[0] = new Vector3(-0.5f, 0, 0);
            v[1] = new Vector3(0.5f, 0, 0);
            v[2] = new Vector3(-0.5f, 0, 1f);
            v[3] = new Vector3(0.5f, 0, 1f);
            uv[0] = new Vector2(1, 1);
            uv[1] = new Vector2(1, 1);
            uv[2] = new Vector2(1, 1);
            uv[3] = new Vector2(1, 1);

            // Each face is listed in both windings, so the quad is drawn from above and below
            // regardless of back-face culling.
            int[] t = {0,1,2,    2,1,0,    2,1,3,    3,1,2};
            
            Mesh m = new Mesh();
            m.vertices = v;
            m.uv = uv;
            m.triangles = t;
            headingLineGoMesh = m;
            headingLineGoVertices = v;
            headingLineGo = new GameObject();
            headingLineGo.name = "new Heading Line Go";
            headingLineGo.AddComponent<MeshFilter>();
            headingLineGo.AddComponent<MeshRenderer>();
            headingLineGo.setColor(Color.red);
            headingLineGo.SetActive(false);
            headingLineGo.GetComponent<MeshFilter>().mesh = m;
        }
        /// <summary>
        /// Demo mode runs physics every 0.01 s (100 steps per second) so the waypoint and flyer
        /// movement is smooth. Live mode sets a 10 s physics step, so FixedUpdate hardly runs
        /// there, and turns smoothing on at once. The heading line must exist before the first
        /// Update, which toggles it.
        /// </summary>
        void Start()
        {
            if (ConfigurationFilesLoader.IsDemoMode)
            {
                Time.fixedDeltaTime = 0.01f;
			}
			else
			{				
				Time.fixedDeltaTime = 10;
				IsSmoothing = true;
			}

            headingLineMmWidth = 0.75f;
            headingLineEndPositions = new Vector3[2];
            createHeadingLineGo();
            Airplane3rdPersonObject.SetActive(false);
            Airplane3rdPersonObject.GetComponent<SpriteRenderer>().color = AirplaneColor;
            AirplaneTopDownObject.SetActive(false);
            AirplaneTopDownObject.GetComponent<SpriteRenderer>().color = AirplaneColor;

            wpScript = GetComponent<WaypointsScript>();
            afScript = GetComponent<AirPlaneFlyer>();
            if (ConfigurationFilesLoader.IsDemoMode)
            {
                SetDemoMode();
            }
            else
            {
				// Live mode only: this watcher turns smoothing back on after the GPS has dropped
				// out and returned.
				StartCoroutine(checkIfGPS());
            }
            // Starts disabled; Update decides each frame in live mode whether it may be enabled.
            AirplaneCollider.enabled = false;
        }

        /// <summary>
        /// Places eight points every 45° on a circle of radius DemoWPDistance in the XZ plane at y
        /// = 0. For example, with a distance of 100, the point at i = 90 is r = π/2, giving (≈0, 0,
        /// 100), and i = 180 gives (-100, 0, ≈0).
        /// </summary>
        void SetCirclePathList()
        {
            circlePath = new List<Vector3>();
            double dist = ConfigurationFilesLoader.DemoManager_Instance.DemoWPDistance;
            for (double i = 0; i < 360; i += 45)
            {
                double r = i * Math.PI / 180;
                double x = dist * Math.Cos(r);
                double z = dist * Math.Sin(r);
                Vector3 pos = new Vector3((float)x, 0.0f, (float)z);
                circlePath.Add(pos);
            }
        }
        /// <summary>
        /// Returns the index of the circle waypoint closest to the airplane's current position,
        /// adding the WaypointParent position because the list holds local offsets. Squared
        /// distances avoid a square root and keep the same order. The starting minimum of 1,000,000
        /// equals a distance of 1000, so if every waypoint is farther than that, index 0 is
        /// returned.
        /// </summary>
        int FindNearestWaypoint()
        {
            float minDist = 1000000;
            int retIndex = 0;
            for (int i = 0; i < circlePath.Count; i++)
            {
                Vector3 pos = circlePath[i] + ConfigurationFilesLoader.DemoManager_Instance.WaypointParent.position;
                float dist = (pos - transform.position).sqrMagnitude;
                if (dist < minDist)
                {
                    minDist = dist;
                    retIndex = i;
                }
            }
            return retIndex;
        }
        /// <summary>
        /// Switches control to the waypoint follower and recentres the waypoint circle on the
        /// flight plan's centre before rebuilding the waypoint objects.
        /// </summary>
        void SetCirclePath()
        {
            wpScript.enabled = true;
            afScript.enabled = false;
            ConfigurationFilesLoader.DemoManager_Instance.WaypointParent.position = ConfigurationFilesLoader.FlyPlanLoader_Instance.FlightPlanCenterPos;
            SetPlaneFlightPath(circlePath);
        }
        /// <summary>
        /// Switches control to AirPlaneFlyer, feeds it the selected photos as the run path, and
        /// places the airplane before the run's first photo, facing along the run.
        /// </summary>
        void SetRunPath()
        {
            afScript.enabled = true;
            wpScript.enabled = false;
            runPath = new List<Vector3>();
            List<FlightPlanPhotoPosition> photoList = ConfigurationFilesLoader.TrackupView_Instance.SelectedPhotosList;
            for (int i = 0; i < photoList.Count; i++)
            {
                runPath.Add(photoList[i].GetFlatPosition());
            }

            Vector3 p1, p2;
            if (ConfigurationFilesLoader.SnapShotInteraction_Instance.IsStartPointSelected == false)
            {
                // The shared list is already in flying order (SetTrackupSelectedPhotos reversed it),
                // so a copy is reversed, and its last photo is the first one flown.
                photoList = new List<FlightPlanPhotoPosition>(photoList);
                photoList.Reverse();
                p1 = photoList.Last().GetFlatPosition();
                p2 = photoList.First().GetFlatPosition();
            }
            else
            {
                p1 = photoList.First().GetFlatPosition();
                p2 = photoList.Last().GetFlatPosition();
            }
            // The endpoints are pushed outward along the run by DemoRunStartOffset times its
            // length in x and z, so the airplane starts before the first photo and aims past the
            // last. For example, with p1 = (0,0,0), p2 = (0,0,100) and an offset of 0.1, direction
            // is (0,0,-100) and scale is (0,0,-10), giving p1 = (0,0,-10) and p2 = (0,0,110).
            Vector3 direction = p1 - p2;
            float offset = ConfigurationFilesLoader.DemoManager_Instance.DemoRunStartOffset;
            Vector3 scale = Vector3.Scale(direction , new Vector3(offset, 1, offset));
            p1 = p1 + scale;
            p2 = p2 - scale;

            afScript.SetTrackupPath(runPath);
            afScript.Speed = DemoRunSpeed;
            myTransform.position = p1;
            myTransform.LookAt(p2);
        }
        /// <summary>
        /// Sets up the circling demo flight. The order matters: the circle list must exist before
        /// SetCirclePath builds waypoint objects from it, and those objects must exist before the
        /// nearest index is chosen. The airplane is then put at the flight-plan centre, the end-run
        /// panel is hidden and the child "Cesna" model is cached for UpdateDemoRun.
        /// </summary>
        void SetDemoMode()
        {
            GetComponent<WaypointsScript>().enabled = true;
            AirplaneCollider = GetComponent<BoxCollider>();
            AirplaneCollider.enabled = false;
            SetCirclePathList();
            SetCirclePath();
            SetWaypointScript(FindNearestWaypoint(), DemoCircleSpeed, DemoCircleRotSpeed, DemoCircleAccuracy, true);
            myTransform.position = ConfigurationFilesLoader.FlyPlanLoader_Instance.FlightPlanCenterPos;

            NGUITools.SetActiveChildren(ConfigurationFilesLoader.StatusPanel_Instance.EndRunPanel, false);
            Demo3DModel = myTransform.FindChild("Cesna").transform.gameObject;
        }
        public void SetDemoAutoPilot()
        {
            SetCirclePath();
        }
        /// <summary>
        /// Hands control to AirPlaneFlyer at circling speed; no path is set here, so the flyer
        /// keeps whatever path it last had.
        /// </summary>
        public void SetDemoManualPilot()
        {
            afScript.enabled = true;
            wpScript.enabled = false;

            afScript.Speed = DemoCircleSpeed;
        }
        /// <summary>
        /// Rebuilds the waypoint GameObjects from scratch: old children are destroyed and the list
        /// is reset first, so repeated calls don't pile up waypoints. Each point is set as a
        /// localPosition under WaypointParent, so the path moves with the parent. The prefab's
        /// MeshCollider is removed from every copy.
        /// </summary>
        void SetPlaneFlightPath(List<Vector3> path)
        {
            ClearWaypoints();
            for (int i = 0; i < path.Count; i++)
            {
                GameObject go = Instantiate(ConfigurationFilesLoader.DemoManager_Instance.WaypointPrefab, path[i], Quaternion.identity);
                go.transform.parent = ConfigurationFilesLoader.DemoManager_Instance.WaypointParent;
                go.transform.localPosition = path[i];
                Destroy(go.GetComponent<MeshCollider>());
                wpScript.Waypoints.Add(go);
            }
        }
        void ClearWaypoints()
        {
            ConfigurationFilesLoader.DemoManager_Instance.WaypointParent.DestroyAllChildren();
            wpScript.Waypoints = new List<GameObject>();
            wpScript.waypointIndex = 0;
        }
        /// <summary>
        /// Starts a demo run along the selected photos: it records the start time, shows the
        /// temporary photos, builds the run path, sets non-looping run speeds on the waypoint
        /// script and attaches the camera to the airplane. It then turns on the photo colliders,
        /// hides the planned photos, zeroes the fired-photo count, resets the gauges and removes
        /// the trackup photo markers.
        /// </summary>
        public void EnterDemoRun()
        {
            DemoStartRunTime = Time.time;
            DemoStartRunTimeLeft = 0.1f;
            ConfigurationFilesLoader.FlyPlanLoader_Instance.TempPhotoParent.SetActive(true);
            SetRunPath();
            SetWaypointScript(0, DemoRunSpeed, DemoRunRotSpeed, DemoRunAccuracy, false);
            ConfigurationFilesLoader.CameraController_Instance.SetCameraParent(myTransform);
            ConfigurationFilesLoader.FlyPlanLoader_Instance.EnableDemoPhotoColliders(true);
            AirplaneCollider.enabled = false;
            ConfigurationFilesLoader.FlyPlanLoader_Instance.DisableDemoPlannedPhotos();
            ConfigurationFilesLoader.DemoManager_Instance.DemoRunCount = 0;
            SetGages();
            ConfigurationFilesLoader.FlyPlanLoader_Instance.RemoveTrackupPhotosXs();
        }
        /// <summary>
        /// Leaves a demo run. A server-side abort first starts the three-second aborted panel.
        /// Control returns to circling only when the trackup toolbar button is still enabled, and
        /// that button is then disabled, so a second call does nothing more.
        /// </summary>
        public void ExitDemoRun()
        {
            if (SnapShotInteraction.IsAbortLineFromServer)
            {
                StartCoroutine(ResetEndRunAborted());
            }

            if (ConfigurationFilesLoader.SnapShotButtonPanel_Instance.TrackupButton.ToolbarButton.enabled)
            {
                SetCirclePath();
                SetWaypointScript(FindNearestWaypoint(), DemoCircleSpeed, DemoCircleRotSpeed, DemoCircleAccuracy, true);
                ConfigurationFilesLoader.FlyPlanLoader_Instance.EnablePlannedPhotoColliders(false);
                ConfigurationFilesLoader.SnapShotButtonPanel_Instance.TrackupButton.ToolbarButton.enabled = false;
                ConfigurationFilesLoader.FlyPlanLoader_Instance.SubFlightPlan1.SubFlightPlanExitDemoRun();
                ConfigurationFilesLoader.FlyPlanLoader_Instance.DisableTempPhotos();
                ConfigurationFilesLoader.FlyPlanLoader_Instance.TempPhotoParent.SetActive(false);
                DemoManagerScript.IsDemoColliderSet = false;
            }
        }
        void SetWaypointScript(int index, float speed, float rotspeed, float accuracy, bool isloop)
        {
            wpScript.waypointIndex = index;
            wpScript.Speed = speed;
            wpScript.RotationSpeed = rotspeed;
            wpScript.Accuracy = accuracy;
            wpScript.IsLooping = isloop;
        }
        /// <summary>
        /// Puts the status and gauge panels at the starting values for a demo run: plan altitude 0,
        /// run altitude equal to the strip height, and cross-course readings of 80.
        /// </summary>
        void SetGages()
        {
            ConfigurationFilesLoader.StatusPanel_Instance.AltitudeDeviationIncrement = 100.0f;
            ConfigurationFilesLoader.StatusPanel_Instance.PlanAltitudeValue = 0;
            ConfigurationFilesLoader.StatusPanel_Instance.RunAltitudeValue = (int)FlyPlanStrip.Height;
            ConfigurationFilesLoader.StatusPanel_Instance.PlanAltitudeSourceText = ((int)FlyPlanStrip.Height).ToString();
            ConfigurationFilesLoader.StatusPanel_Instance.PlanAltValueSourceText = StatusPanelScript.Get3DigitNumberString(0) + "G";

            GagePanelScript.CourseDeviationValue = 0.0f;
            GagePanelScript.CourseDeviationIncrement = 50.0f;
            GagePanelScript.CrossCourseValue = 80.0f;
            GagePanelScript.CrossCourseSelectedRunValue = 80.0f;
        }
		
		/// <summary>
		/// Runs every frame for as long as the GPS stays active. After it sees the GPS inactive, it
		/// waits until the GPS returns, turns smoothing on and ends.
		/// </summary>
		IEnumerator checkIfGPS()
		{
			while(true)
			{
				if(ConfigurationFilesLoader.SnapShotInteraction_Instance.IsGPSActive == false)
				{
					yield return new WaitUntil(() => ConfigurationFilesLoader.SnapShotInteraction_Instance.IsGPSActive == true);
					IsSmoothing = true;
					break;
				}
				yield return null;
			}
		}

        /// <summary>
        /// After two seconds, copies whatever receivedPosition holds at that moment, not at the
        /// start of the wait, so the airplane's height follows a new position about two seconds
        /// late. Demo mode skips the copy.
        /// </summary>
        IEnumerator delayForPositionCopy()
        {
            yield return new WaitForSeconds(2.0f);
            if (ConfigurationFilesLoader.IsDemoMode == false)
            {
                receivedPositionCopy = receivedPosition;
            }
        }

        /// <summary>
        /// Per-frame driver. It offsets the model for the trackup box, sizes colliders, moves the
        /// airplane from received data in live mode, sets the visibility of the model, sprites and
        /// heading line, rescales to the camera distance, redraws the heading line and, in demo
        /// mode, advances the demo-run state.
        /// </summary>
        void Update()
        {
            // The trackup-box offset applies only in trackup mode while not running up and with
            // photo ticks and the trackup box both showing. In every other case the box reference
            // is dropped and the model's z offset is zeroed.
            if (ConfigurationFilesLoader.CameraController_Instance.IsTrackupMode == true
                && TrackUpViewScript.isRunningUp == false
				&& FlyPlanLoader.boolRecord.photoTicksShow == true
                && TrackUpViewScript.isTrackupBoxActive == true)
            {
                if (VectorTrackupBoxBottom == null)
                {
                    // The box is looked up by name on the first qualifying frame and used from the
                    // next frame on.
                    VectorTrackupBoxBottom = GameObject.Find("Vector Trackup Box Bottom");
                }
                else
                {
                    trackupBoxBottomCenter = VectorTrackupBoxBottom.GetComponent<MeshRenderer>().bounds.center;
                    TrackupPosOffset.z = airplaneModelTransform.InverseTransformPoint(trackupBoxBottomCenter).z * 0.0f;

                    airplaneModelTransform.localPosition = TrackupPosOffset;
                }
            }
            else
            {
                VectorTrackupBoxBottom = null;
                TrackupPosOffset.z = 0.0f;
                airplaneModelTransform.localPosition = TrackupPosOffset;
            }

            // The airplane collider's footprint follows the top-down sprite's scale times
            // AirplaneColliderScale, at a fixed height of 2. For example, a sprite scale of 3 with
            // the default 5 gives 15 × 2 × 15.
            AirplaneCollider.size = new Vector3(AirplaneTopDownObject.transform.localScale.x * AirplaneColliderScale, 2, AirplaneTopDownObject.transform.localScale.z * AirplaneColliderScale);
            AirspaceCollider.size = new Vector3(AirspaceColliderScale, 1, AirspaceColliderScale);
			
			if (ConfigurationFilesLoader.IsDemoMode == false)
			{
				// Without smoothing or a selected line, the airplane glides toward a point
				// slightly ahead of the received position, speed/100 units along its nose (speed
				// 50 gives 0.5 units). The trackup object glides toward its line projection at the
				// same time.
				if (IsSmoothing == false && IsMoving == false && ConfigurationFilesLoader.SnapShotInteraction_Instance.HasSelectedLine == false)
				{
					Vector3 projectedAirplanePosition = receivedPosition + myTransform.forward * speed / 100;
					StartCoroutine(MoveObject(myTransform, myTransform.position, projectedAirplanePosition, 200.0f));
					StartCoroutine(MoveObject(trackupObjectTransform, trackupObjectTransform.position, TrackupObjectPointOnLine, 200.0f));
				}
				// While smoothing is on, the camera transition flag is held set, which also makes
				// any MoveObject glide stop after its first step.
				if (IsSmoothing == true) //DISABLE TRANSITION
				{
					CameraControllerScript.isTransition = true;
				}
				// Work runs only on frames where the airplane isn't already at the received
				// position. The distance to the flight-plan centre is refreshed first and is read
				// through AirlaneToFlightPlanDistacne.
				if (myTransform.position != receivedPosition)
				{
					airplaneToFlightPDistance = Vector3.Distance(myTransform.position, ConfigurationFilesLoader.FlyPlanLoader_Instance.FlightPlanCenterPos);

					// Mid-meridian positions take their yaw from DisplayStatusEntryUpdater.
					// Latitude/longitude positions take it from the heading in the last packet.
					if (Position.type.Equals(Position.Types.MidMeridian))
					{
						ToPos = airplaneToPosition;
						myTransform.rotation = Quaternion.Euler(new Vector3(0.0f, DisplayStatusEntryUpdater.AirplaneHeading, 0.0f));
					}
					else if (Position.type.Equals(Position.Types.LatitudeLongitude))
					{
						myTransform.rotation = Quaternion.Euler(new Vector3(0.0f, receivedHeading, 0.0f));
					}

					if (ConfigurationFilesLoader.SnapShotInteraction_Instance.IsGPSActive)
					{
						// The projection is recomputed whenever the GPS is active. The airplane
						// and trackup object snap to the new points at once only when smoothing or
						// a selected line is active; otherwise the glide at the top of Update
						// moves them.
						TrackupObjectPointOnLine = Math3d.ProjectPointOnLineSegment(lineStart, lineEnd, receivedPosition);
						if(IsSmoothing || ConfigurationFilesLoader.SnapShotInteraction_Instance.HasSelectedLine)
						{
							myTransform.position = receivedPosition;
							trackupObjectTransform.position = TrackupObjectPointOnLine;
							airplaneToTrackupLineDistance = Vector3.Distance(receivedPosition, TrackupObjectPointOnLine);
							airplaneToTrackupLineDotProduct = Math3d.SignedDotProduct(receivedPosition, TrackupObjectPointOnLine, ConfigurationFilesLoader.CameraController_Instance.TrackupCamera.transform.localEulerAngles);
						}
					}

					receivedTransform.position = receivedPosition;
					airplaneToTransform.position = airplaneToPosition;
					prevPosition = receivedPosition;
				}

				// Each frame in which the copy still differs starts a delayed copy, so height
				// changes reach the airplane with a two-second lag.
				if (receivedPositionCopy != receivedPosition)
				{
					StartCoroutine(delayForPositionCopy());
				}

				GameObjectExtensions.SetPositionY(this.MyTransform.gameObject, receivedPositionCopy.y);
          }


            // The model and heading line are hidden in live mode while the GPS is inactive, and in
            // either mode while IsResetAirplane is false.
            if ((ConfigurationFilesLoader.SnapShotInteraction_Instance.IsGPSActive == false && ConfigurationFilesLoader.IsDemoMode == false) || IsResetAirplane == false)
            {
                AirplaneModel.SetActive(false);
                headingLineGo.SetActive(false);  
            }
            else
            {
                AirplaneModel.SetActive(true);
                // DrawHeadingLine only refreshes the mesh while it is active, so the mesh is
                // updated here before it is shown to avoid one frame of stale geometry.
                if (!headingLineGo.activeSelf)
                {
                    UpdateLineGoWidth();
                    UpdateLineGo();
                }
                headingLineGo.SetActive(true);
            }

            // The sprites are swapped only when the wanted view's sprite is inactive, that is, on
            // a view change. The sprite is not turned on while the displayer's showAirplane flag
            // is set. On frames with no change, the model's y offset is recomputed instead; for
            // example, a model y scale of 1 with the 0.0001 scaler gives (1 + 50) × 0.0001 =
            // 0.0051.
            if (ThirdPersonButtonScript.IsThirdPerson && Airplane3rdPersonObject.activeSelf == false)
            {
                if (!ConfigurationFilesLoader.AirplaneDisplayer_Instance.showAirplane)
                {
                    Airplane3rdPersonObject.SetActive(true);
                }
                AirplaneTopDownObject.SetActive(false);
            }
            else if (ThirdPersonButtonScript.IsThirdPerson == false && AirplaneTopDownObject.activeSelf == false)
            {
                Airplane3rdPersonObject.SetActive(false);
                if (!ConfigurationFilesLoader.AirplaneDisplayer_Instance.showAirplane)
                {
                    AirplaneTopDownObject.SetActive(true);
                }
            }
            else
            {
                PosOffset.y = (airplaneModelTransform.localScale.y + 50.0f) * PosOffsetScaler;
            }

			if(ConfigurationFilesLoader.IsDemoMode == false)
			{
				// In live mode, the airplane collider is off whenever strip or end-point colliders
				// are on, or run selection or run sequencing is active, and on otherwise.
				if (FlyPlanStrip.endPointCollidersEnabled || FlyPlanStrip.stripCollidersEnabled || RunSelectButtonScript.Instance.IsRunSelection || SequenceButtonScript.isRunSequence)
				{
					AirplaneCollider.enabled = false;
				}
				else
				{
					AirplaneCollider.enabled = true;
				}
			}

            // Outside trackup mode, the model and its collider are pushed forward along z by the
            // top-down sprite's z scale times PosOffsetZScaler, so the offset grows with the
            // sprite.
            if (ConfigurationFilesLoader.TrackupView_Instance.TrackUpMode == false)
            {
                PosOffset.z = AirplaneTopDownObject.transform.localScale.z * PosOffsetZScaler;
                AirplaneCollider.center = PosOffset;
                airplaneModelTransform.localPosition = PosOffset;
            }
            else
            {
            }

            airplaneModelTransform.localEulerAngles = RotOffset;
            // The sprite size tracks the camera distance so the airplane stays about the same size
            // on screen. For example, a distance of 200 with a Scaler of 0.01 gives 2; top-down
            // trackup multiplies that by 1.5 to get 3, which then falls inside the clamp of 0.1 to
            // 10.
            Scale = ConfigurationFilesLoader.CameraController_Instance.GetCameraDistance() * Scaler;

            if (ConfigurationFilesLoader.TrackupView_Instance.TrackUpMode == true && ThirdPersonButtonScript.IsThirdPerson == false)
            {
                Scale *= TrackupScaler;
            }
            else if (ConfigurationFilesLoader.TrackupView_Instance.TrackUpMode == true && ThirdPersonButtonScript.IsThirdPerson == true)
            {
                Scale *= ThirdPersonScaler;
            }

            if (ThirdPersonButtonScript.IsThirdPerson == false)
            {
                AirplaneTopDownObject.transform.localScale = Vector3.one * Mathf.Clamp(Scale, ScaleMin, ScaleMax);
            }
            else
            {
                Airplane3rdPersonObject.transform.localScale = Vector3.one * Mathf.Clamp(Scale, ScaleMin, ScaleMax);
            }

            // The sprites stay pinned to the model's origin; only their scale changes.
            AirplaneTopDownObject.transform.localPosition = Vector3.zero;
            Airplane3rdPersonObject.transform.localPosition = Vector3.zero;


            //HEADING LINE
            DrawHeadingLine();
            UpdateTakePictureTime();

            if (ConfigurationFilesLoader.SnapShotInteraction_Instance.IsRunStarted)
            {
                UpdateAirplaneTrackupObject();
            }

            // In demo mode the collider is re-centred on the airplane, overriding the offset
            // centre set above.
            if (ConfigurationFilesLoader.IsDemoMode)
            {
                AirplaneCollider.center = Vector3.zero;
                UpdateDemoRun();
            }
        }

        /// <summary>
        /// Matches the "Position Ring" child's tween target to the active sprite's scale times
        /// PositionRingScale, and hides the ring while a run is in progress.
        /// </summary>
        void UpdatePositionRing()
        {
            Transform t = airplaneModelTransform.FindChild("Position Ring");
            if (t != null)
            {
                Vector3 scale = Vector3.one;
                if (ThirdPersonButtonScript.IsThirdPerson == false)
                {
                    scale = AirplaneTopDownObject.transform.localScale;
                }
                else
                {
                    scale = Airplane3rdPersonObject.transform.localScale;
                }
                if (ConfigurationFilesLoader.SnapShotInteraction_Instance.IsRunStarted == true)
                {
                    t.gameObject.SetActive(false);
                }
                else
                {
                    if (!t.gameObject.activeSelf)
                    {
                        t.gameObject.SetActive(true);
                    }
                    NGUIExtensions.GetTweenScaleComponent(t.gameObject).to = scale * PositionRingScale;
                }
            }
        }
        /// <summary>
        /// When IsResetTargetMarker is set, the target marker is shown only in third-person view
        /// and then scaled to the model's scale times TargetMarkerScale.
        /// </summary>
        void UpdateTargetMarker()
        {
            if (IsResetTargetMarker == true)
            {
                if (ThirdPersonButtonScript.IsThirdPerson == true && TargetMarker.activeSelf == false)
                {
                    TargetMarker.SetActive(true);
                }
                else if (ThirdPersonButtonScript.IsThirdPerson == false && TargetMarker.activeSelf == true)
                {
                    TargetMarker.SetActive(false);
                }
                if (TargetMarker.activeSelf == true)
                {
                    targetmarkerTransform.localScale = airplaneModelTransform.localScale * TargetMarkerScale;
                }
            }
        }
        /// <summary>
        /// In demo mode, the trackup object follows the airplane's projection onto the strip line
        /// on each physics step, which Start sets to 0.01 s there.
        /// </summary>
        void FixedUpdate()
        {
            if (ConfigurationFilesLoader.IsDemoMode)
            {
                trackupObjectTransform.position = Math3d.ProjectPointOnLineSegment(lineStart, lineEnd, transform.position);
            } 
            else
            {
            }
        }
        /// <summary>
        /// Starts the completion sequence once, when the demo flyer reports completion during a
        /// run. DemoEndStarted blocks repeats until ResetEndRunComplete clears it.
        /// </summary>
        void LateUpdate()
        {
            if (ConfigurationFilesLoader.IsDemoMode && !DemoEndStarted && AirPlaneFlyer.IsComplete && ConfigurationFilesLoader.SnapShotInteraction_Instance.IsRunStarted)
            {
                DemoEndStarted = true;
                StartCoroutine(ResetEndRunComplete());
            }
        }
        /// <summary>
        /// Keeps the demo 3D model aligned and scaled with the top-down sprite, and feeds the
        /// airplane's yaw to both cross-course gauges.
        /// </summary>
        void UpdateDemoRun()
        {
            Demo3DModel.SetLocalPosition(Demo3DPosOffset);
            Demo3DModel.SetLocalEulers(Demo3DRotOffset);
            Demo3DModel.SetLocalScale(AirplaneTopDownObject.transform.localScale * Demo3DScaleOffset);

            GagePanelScript.CrossCourseSelectedRunValue = Mathf.Abs(myTransform.localEulerAngles.y);
            GagePanelScript.CrossCourseValue = Mathf.Abs(myTransform.localEulerAngles.y);

            // DemoStartRunTimeLeft holds the seconds since EnterDemoRun for the first
            // DemoStartRunTotalSeconds; after that it is computed and reset to 0 on every frame.
            DemoStartRunTimeLeft = Time.time - DemoStartRunTime;
            if (DemoStartRunTimeLeft >= DemoStartRunTotalSeconds)
            {
                DemoStartRunTimeLeft = 0;
            }
        }
        /// <summary>
        /// Shows the aborted-line panel for three seconds, reporting photos fired so far against
        /// those planned for the selected strip, then hides it and exits the run.
        /// </summary>
        IEnumerator ResetEndRunAborted()
        {
            NGUITools.SetActiveChildren(ConfigurationFilesLoader.StatusPanel_Instance.EndRunPanel, true);
            int lastrunID = (int)ConfigurationFilesLoader.SnapShotInteraction_Instance.SelectedStrip.id;
            int currentCount = ConfigurationFilesLoader.DemoManager_Instance.DemoRunCount;
            int lastrunCount = ConfigurationFilesLoader.SnapShotInteraction_Instance.SelectedStrip.GetCurrentPhotoCount();
            ConfigurationFilesLoader.StatusPanel_Instance.EndOfRuntTextColor = Color.black;
            ConfigurationFilesLoader.StatusPanel_Instance.EndOfRunBGColor = Color.yellow;
            ConfigurationFilesLoader.StatusPanel_Instance.EndOfRunText1 = "Line " + lastrunID + " aborted\n\n";
            ConfigurationFilesLoader.StatusPanel_Instance.EndOfRunText2 = currentCount + " photos fired out of " + lastrunCount + " photos planned";
            ConfigurationFilesLoader.StatusPanel_Instance.EndOfRunLabel.text = ConfigurationFilesLoader.StatusPanel_Instance.EndOfRunText1 + ConfigurationFilesLoader.StatusPanel_Instance.EndOfRunText2;
            ConfigurationFilesLoader.StatusPanel_Instance.EndOfRunSprite.width = ConfigurationFilesLoader.StatusPanel_Instance.EndOfRunLabel.width;
            ConfigurationFilesLoader.StatusPanel_Instance.EndOfRunSprite.height = ConfigurationFilesLoader.StatusPanel_Instance.EndOfRunLabel.height;
            yield return new WaitForSeconds(3);
            NGUITools.SetActiveChildren(ConfigurationFilesLoader.StatusPanel_Instance.EndRunPanel, false);
            ConfigurationFilesLoader.SnapShotInteraction_Instance.ExitRun();
        }
        /// <summary>
        /// Clears the flyer's completion flag first so LateUpdate can't fire again, then exits the
        /// run. It shows "standby" for 1 s, hides the panel for 1 s and shows the completed summary
        /// for 2 s, about four seconds in all, before allowing a new end sequence. The summary
        /// reports the planned count as the number fired.
        /// </summary>
        IEnumerator ResetEndRunComplete()
        {
            AirPlaneFlyer.IsComplete = false;
            ConfigurationFilesLoader.SnapShotInteraction_Instance.ExitRun();
            NGUITools.SetActiveChildren(ConfigurationFilesLoader.StatusPanel_Instance.EndRunPanel, true);
            int lastrunID = (int)ConfigurationFilesLoader.SnapShotInteraction_Instance.SelectedStrip.id;
            int lastrunCount = ConfigurationFilesLoader.SnapShotInteraction_Instance.SelectedStrip.GetCurrentPhotoCount();
            ConfigurationFilesLoader.StatusPanel_Instance.EndOfRuntTextColor = Color.black;
            ConfigurationFilesLoader.StatusPanel_Instance.EndOfRunBGColor = Color.yellow;
            string linefinished = "Line finished, please standby...";
            ConfigurationFilesLoader.StatusPanel_Instance.EndOfRunText1 = linefinished;
            ConfigurationFilesLoader.StatusPanel_Instance.EndOfRunLabel.text = ConfigurationFilesLoader.StatusPanel_Instance.EndOfRunText1;
            ConfigurationFilesLoader.StatusPanel_Instance.EndOfRunSprite.width = ConfigurationFilesLoader.StatusPanel_Instance.EndOfRunLabel.width;
            ConfigurationFilesLoader.StatusPanel_Instance.EndOfRunSprite.height = ConfigurationFilesLoader.StatusPanel_Instance.EndOfRunLabel.height;
            yield return new WaitForSeconds(1);
            NGUITools.SetActiveChildren(ConfigurationFilesLoader.StatusPanel_Instance.EndRunPanel, false);
            yield return new WaitForSeconds(1);
            NGUITools.SetActiveChildren(ConfigurationFilesLoader.StatusPanel_Instance.EndRunPanel, true);
            ConfigurationFilesLoader.StatusPanel_Instance.EndOfRunText1 = "Line " + lastrunID + " completed\n\n";
            ConfigurationFilesLoader.StatusPanel_Instance.EndOfRunText2 = lastrunCount + " photos fired out of " + lastrunCount + " photos planned";
            ConfigurationFilesLoader.StatusPanel_Instance.EndOfRunLabel.text = ConfigurationFilesLoader.StatusPanel_Instance.EndOfRunText1 + ConfigurationFilesLoader.StatusPanel_Instance.EndOfRunText2;
            ConfigurationFilesLoader.StatusPanel_Instance.EndOfRunSprite.width = ConfigurationFilesLoader.StatusPanel_Instance.EndOfRunLabel.width;
            ConfigurationFilesLoader.StatusPanel_Instance.EndOfRunSprite.height = ConfigurationFilesLoader.StatusPanel_Instance.EndOfRunLabel.height;
            yield return new WaitForSeconds(2);
            NGUITools.SetActiveChildren(ConfigurationFilesLoader.StatusPanel_Instance.EndRunPanel, false);
            DemoEndStarted = false;
        }
        /// <summary>
        /// Runs only while a run is in progress: the trackup airplane sits at the airplane's
        /// position but takes the trackup object's rotation, so it points along the strip line.
        /// </summary>
        void UpdateAirplaneTrackupObject()
        {
            trackupairplaneTransform.position = transform.position;
            trackupairplaneTransform.rotation = trackupObjectTransform.rotation;
        }

        /// <summary>
        /// Only packets whose header is exactly "plane" are handled; the header and data are joined
        /// with "|" so the parser sees one string.
        /// </summary>
        public void processAnUpdPacket(string header, string data)
        {
            if (string.Compare(header, "plane") == 0)
            {
                receivedPacket = header + "|" + data;
                updatePositionFromReceivedPacket();
            }
        }

        /// <summary>
        /// Splits the packet on commas and pipes, dropping empty pieces. The fields are: [0]
        /// header, [1]–[2] position, [3] heading, [4] turn radius, [5] GPS altitude, [6]
        /// turn-radius display flag, [7] speed over ground, [8] convergence, [9] camera minimum
        /// interval and [10] trigger interval. Fields missing from the end of the packet keep their
        /// earlier values.
        /// </summary>
        private void updatePositionFromReceivedPacket()
        {

            if (string.Compare(receivedPacket, string.Empty) == 0)
            {
                receivedPosition = Vector3.zero;
                return;
            }

            string[] split;

            // Fewer than three pieces makes the split[1] and split[2] lookups throw. A malformed
            // number or bool makes Parse throw, which leaves the fields after it unchanged for
            // this packet.
            split = receivedPacket.Split(new Char[] { ',', '|' }, StringSplitOptions.RemoveEmptyEntries);

            string headerString = split[0];

            if (string.Compare(headerString.Trim(), "plane") != 0)
            {
                return;
            }

            if (Position.type == Position.Types.MidMeridian)
            {
                receivedMMPosition = MidMeridianPosition.ParseStrings(split[1], split[2]);
            }

            // The airplane is always placed at the strip height, whatever altitude the packet
            // carries; the GPS altitude goes only into gpsAltitude.
            receivedPosition = Position.NormlizedToVector3(split[1], split[2]);
            receivedPosition.y = FlyPlanStrip.Height;

            if (split.Length >= 4)
            {
                receivedHeading = (float)double.Parse(split[3], CultureInfo.InvariantCulture);
            }
            if (split.Length >= 5)
            {
                receivedTurnRadius = (float)double.Parse(split[4], CultureInfo.InvariantCulture);
            }

            if (split.Length >= 6)
            {
                gpsAltitude = (float)double.Parse(split[5], CultureInfo.InvariantCulture);
            }

            if (split.Length >= 7)
            {
                receivedShowingTurningRadiusStatus = bool.Parse(split[6]);
            }

            if (split.Length >= 8)
            {
                receivedSpeedOverGround = (float)double.Parse(split[7], CultureInfo.InvariantCulture);
            }
            if (split.Length >= 9)
            {
                Convergence = (float)double.Parse(split[8], CultureInfo.InvariantCulture);
            }

            // These run even for short packets, so speed, the convergence offset and the
            // radius-circle flag are applied from whatever values are current.
            speed = receivedSpeedOverGround;
            Convergence += ConvergeOffset;
            ConfigurationFilesLoader.TurnRadidus_Instance.ResetRadiusCircles = receivedShowingTurningRadiusStatus;

            if (split.Length >= 10)
            {
                ConfigurationFilesLoader.FlyPlanLoader_Instance.confCamRecord.mininterval = int.Parse(split[9]);
            }

            if (split.Length >= 11)
            {
				ConfigurationFilesLoader.FlyPlanLoader_Instance.triggeringRecord.interval = int.Parse(split[10]);
            }

            // The course, altitude and cross-track deviation displays are refreshed from this
            // position only in trackup mode.
            if (ConfigurationFilesLoader.TrackupView_Instance.TrackUpMode)
            {
                ConfigurationFilesLoader.CourseDeviationDisplayer_Instance.updateBasedOnAirplanePosition();
                ConfigurationFilesLoader.AltitudeDeviationDisplayer_Instance.updateBasedOnAirplanePosition();
                ConfigurationFilesLoader.CrossTrackDeviationDisplayer_Instance.UpdateBasedOnAirplanePosition();
            }
        }

        /// <summary>
        /// Converts the heading line's 0.75 mm width to world units, for orthographic cameras only.
        /// The conversion is skipped when the ortho size and aspect match the last call; with a
        /// perspective camera the last width is kept.
        /// </summary>
        void UpdateLineGoWidth()
        {

            Camera c = ConfigurationFilesLoader.CameraController_Instance.GetCurrentViewingCamera();
            if (c.orthographic)
            {
                if (c.orthographic &&
                    previousCameraOrthoSize == c.orthographicSize &&
                    previousCameraAspect == c.aspect)
                {
                    return;
                }
                headingLineWidth = c.ConvertMilliMeterToWorldUnits(headingLineMmWidth);
                previousCameraAspect = c.aspect;
                previousCameraOrthoSize = c.orthographicSize;
            }
            else
            {
            }
        }
        /// <summary>
        /// Cache for UpdateLineGoWidth: the camera aspect and ortho size the current width was
        /// computed for.
        /// </summary>
        float previousCameraAspect;
        float previousCameraOrthoSize;
        /// <summary>
        /// Cache for UpdateLineGo: the last flat difference vector and the direction and length
        /// derived from it.
        /// </summary>
        float previousDirection = 0.0f;
        float previousLength = 0.0f;
        Vector3 previousDifference = new Vector3();

        /// <summary>
        /// Stretches and turns the unit quad from end point 0 to end point 1 in the XZ plane. The
        /// direction is atan2(dz, dx) in degrees minus 90, and the transform is turned by its
        /// negative about y. For example, a line along +z gives 90 − 90 = 0 and no turn; a line
        /// along +x gives 0 − 90 = −90, a turn of +90 that maps the quad's +z onto +x.
        /// </summary>
        private void UpdateLineGo()
        {
            Vector3 flatdifference = new Vector3(headingLineEndPositions[1].x - headingLineEndPositions[0].x,0,headingLineEndPositions[1].z - headingLineEndPositions[0].z);
            float direction;
            float length;
            // The angle and square root are recomputed only when the flat difference changes;
            // otherwise the cached values are reused.
            if (flatdifference.x != previousDifference.x || flatdifference.z != previousDifference.z)
            {
                direction = Mathf.Rad2Deg * Mathf.Atan2(headingLineEndPositions[1].z - headingLineEndPositions[0].z, headingLineEndPositions[1].x - headingLineEndPositions[0].x) - 90.0f;
                length = headingLineEndPositions[1].squaredDistanceToInXandZ(headingLineEndPositions[0]);
                length = Mathf.Sqrt(length);
                previousDifference = flatdifference;
                previousDirection = direction;
                previousLength = length;
            }
            else
            {
                direction = previousDirection;
                length = previousLength;
            }
            Transform hlTransofrm = headingLineGo.transform;
            // Rotation, position and scale are reset before rotating, because Rotate is relative
            // and would otherwise add to the last frame's angle.
            hlTransofrm.rotation = Quaternion.identity;
            hlTransofrm.position = Vector3.zero;
            hlTransofrm.localScale = Vector3.zero;
            // A y scale of 0 keeps the quad flat; x gives the width and z the length, since the
            // quad is one unit in each.
            hlTransofrm.localScale = new Vector3(headingLineWidth, 0, length);
            hlTransofrm.Rotate(new Vector3(0, -1 * direction,0));
            hlTransofrm.position = headingLineEndPositions[0];
        }

        /// <summary>
        /// Puts the heading line from the model's position, plus HeadingLineOffset, to lineLength
        /// units along the airplane's forward. The mesh is updated only while visible; Update
        /// refreshes it when it becomes visible.
        /// </summary>
        void DrawHeadingLine()
        {
            headingLineEndPositions[0] = airplaneModelTransform.position + HeadingLineOffset;
            headingLineEndPositions[1] = airplaneModelTransform.position + HeadingLineOffset + (myTransform.forward * lineLength);

            if (headingLineGo.activeSelf)
            {
                UpdateLineGoWidth();
                UpdateLineGo();
            }
        }

        void DrawAirplaneToTrackupLine()
        {
        }

        /// <summary>
        /// Places the trackup object at the start of the selected run, facing its end. It then
        /// builds the projection segment used by Update and FixedUpdate and snaps the object onto
        /// that segment at the airplane's projection.
        /// </summary>
        public void SetTrackupObject()
        {
            Vector3 strip_start = ConfigurationFilesLoader.SnapShotInteraction_Instance.SelectedStrip.GetFlatCurrentStartPosition();
            Vector3 strip_end = ConfigurationFilesLoader.SnapShotInteraction_Instance.SelectedStrip.GetFlatCurrentEndPosition();

            Vector3 tuo_s, tuo_e;
            // Normally the start and end follow the chosen start point of the strip. When the
            // plan's is_PSU_job flag is set, they are instead the midpoints of safe-zone corners
            // 1–4 and 2–3.
            if (FlyPlanLoader.globBoolRecord.is_PSU_job == false)
            {
                if (ConfigurationFilesLoader.SnapShotInteraction_Instance.IsStartPointSelected)
                {
                    tuo_s = strip_start;
                    tuo_e = strip_end;
                }
                else
                {
                    tuo_s = strip_end;
                    tuo_e = strip_start;
                }
            }
            else
            {
                tuo_s = (TrackUpViewScript.SafeZoneCorner1 * 0.5f) + (TrackUpViewScript.SafeZoneCorner4 * 0.5f);
                tuo_e = (TrackUpViewScript.SafeZoneCorner2 * 0.5f) + (TrackUpViewScript.SafeZoneCorner3 * 0.5f);
            }

            trackupObjectTransform.position = tuo_s;
            trackupObjectTransform.LookAt(tuo_e);

            Vector3 midPoint = ConfigurationFilesLoader.SnapShotInteraction_Instance.SelectedStrip.GetFlatCurrentMidPoint();
            Vector3 lineDirection = ConfigurationFilesLoader.SnapShotInteraction_Instance.SelectedStrip.GetFlatDirection();

            // The projection line runs LineLength strip lengths each way from the strip midpoint
            // (the flat direction is not normalised), so points beyond the strip still project onto it.
            lineStart = midPoint + lineDirection * ConfigurationFilesLoader.TrackupView_Instance.LineLength;
            lineEnd = midPoint + (-lineDirection * ConfigurationFilesLoader.TrackupView_Instance.LineLength);

            trackupObjectTransform.position = Math3d.ProjectPointOnLineSegment(lineStart, lineEnd, myTransform.position);
        }

        /// <summary>
        /// Moves a transform from startPos toward endPos over about time/100 seconds. With time
        /// 200, i grows by deltaTime/2 per frame, so at 60 fps it takes about 120 frames (two
        /// seconds). The move stops early if a camera transition begins, when i reaches 1, or as
        /// soon as the airplane isn't at the received position, and IsMoving is cleared either way.
        /// </summary>
        IEnumerator MoveObject(Transform thisTransform, Vector3 startPos, Vector3 endPos, float time)
        {
            IsMoving = true;
            float i = 0.0f;
            float rate = 100.0f;
            while (i <= 1.0f)
            {
                i += Time.deltaTime * rate / time;
                thisTransform.position = Vector3.Lerp(startPos, endPos, i);
                if (CameraControllerScript.isTransition == true || i>= 1 || myTransform.position != receivedPosition)
                {
                    break;
                }
                yield return 0;
            }
            IsMoving = false;
        }

        /// <summary>
        /// Returns the flat distance from the trackup object to the airplane, clamped to 0.5 to
        /// 50000. An airplane sitting on the line therefore reports 0.5, not 0.
        /// </summary>
        public float GetLineToAirplaneDistance()
        {
            Vector3 l = trackupObjectTransform.position;
            Vector3 a = myTransform.position;

            // Forces y values to be the same, incase there is somehow an offset
            // provided, being 50000 as the maximum distance.
            return Mathf.Clamp(UnityHelper.Distance(l, new Vector3(a.x, l.y, a.z)), 0.5f, 50000);
        }

        /// <summary>
        /// Ends the take-picture flash after takePictureTime seconds (1 s by default) from
        /// PlayTakePictureAnimation, but only while the trackup view's isTakePicture flag is still
        /// set.
        /// </summary>
        private void UpdateTakePictureTime()
        {
            if ((Time.time - prevtakePicture) > takePictureTime && ConfigurationFilesLoader.TrackupView_Instance.isTakePicture)
            {
                ResetTakePicture();
            }
        }

        /// <summary>
        /// Clears the flag and restores the normal colour. prevtakePicture returns to 0 until the
        /// next flash sets it again.
        /// </summary>
        private void ResetTakePicture()
        {
            ConfigurationFilesLoader.TrackupView_Instance.isTakePicture = false;
            SetNormalColor();
            prevtakePicture = 0.0f;
        }

        public void PlayTakePictureAnimation()
        {
            // performs a transitional flare animation of the positioning airplane, to make it seem
            // as a pulse-like effect of taking a picture.
            ConfigurationFilesLoader.TrackupView_Instance.isTakePicture = true;
            // Both sprites flash green, and the time is recorded so UpdateTakePictureTime can
            // revert them.
            SetAirplaneColor(RenderHelper.GetColor32(custom_colors.GREEN_4, 255));
            prevtakePicture = Time.time;
        }
        
        ///  COLOR
        public void SetAirplaneColor(Color color)
        {
            AirplaneTopDownObject.GetComponent<SpriteRenderer>().color = color;
            Airplane3rdPersonObject.GetComponent<SpriteRenderer>().color = color;
        }

        public void SetNormalColor()
        {
            AirplaneTopDownObject.GetComponent<SpriteRenderer>().color = AirplaneColor;
            Airplane3rdPersonObject.GetComponent<SpriteRenderer>().color = AirplaneColor;
        }
        /// <summary>
        /// Stores the new colour as the normal one and applies it at once; later flashes return to
        /// this colour.
        /// </summary>
        public void ChangeNormalColor(Color color)
        {
            AirplaneColor = color;
            SetNormalColor();
        }

    }
}
