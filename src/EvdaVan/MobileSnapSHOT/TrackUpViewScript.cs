/*
 * Runs a track-up camera view while a run is in progress. It takes the selected strip, the
 * airplane pose and the camera from ConfigurationFilesLoader singletons and redraws the overlay
 * lines around them: the trackup box, the safe-zone rectangle, the start and end lines, and three
 * markers. The static TrackupViewMode picks the camera distance and how the photos are styled.
 * Update reacts to it during camera transitions, and LateUpdate reacts when the mode copied into
 * TVMode differs from the last frame. SetTrackupCamera or EnterThirdPerson enters the view through
 * RenderTrackupView, and ExitTrackUpView restores the normal display. Start must run before
 * Update, because it creates the line objects that Update draws into.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Vectrosity;

namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// The static fields below (the safe-zone corners, TrackupRectPoints, the marker positions and
    /// the mode flags) are shared by every instance. This class reads the corners, rect points and
    /// marker positions and never computes them; Start only resets the marker positions.
    /// </summary>
    public class TrackUpViewScript : MonoBehaviour
    {
        /// <summary>
        /// Set to true at the end of every Update frame that runs with TrackUpMode on, and never
        /// cleared in this class.
        /// </summary>
        public bool HasBeenEnabled;

        public float takePictureTime = 1f;
        public float TrackupZoomDistance = 1f;

        private GameObject Airplane;

        /// <summary>
        /// Line width for the start and end lines, and for photo ticks in the online view when
        /// third person is off.
        /// </summary>
        public float SelectedLineWidth = 0.3f;
        /// <summary>
        /// Overwritten by UpdateTrackupPanel with OnLinePanelScaler or ThirdPersonPanelScaler in
        /// modes 4 to 6; the offline modes leave its last value in place.
        /// </summary>
        public float TrackupPanelScaler = 1f;
        public float OnLinePanelScaler = 0.0025f;
        public float ThirdPersonPanelScaler = 0.001f;

        private float prevtakePicture;
        /// <summary>
        /// While true, UpdateTrackupRect redraws the box every frame, and SetTrackupBoxLine draws
        /// it red at width 0.5 instead of gray.
        /// </summary>
        public bool isTakePicture = false;
        private Color normalAirplaneColor;


        public float OnLinePanelOffset = 0.1f;
        public float ThirdPersonPanelOffset = 0.3f;
        public float OffLinePanelOffset = 1f;
        /// <summary>
        /// The start and end lines are created in Start with two points each. UpdateStartEndLines
        /// then replaces their points every frame, so the zero points here are never drawn as final
        /// geometry.
        /// </summary>
        public VectorLine TrackupStartVectorLine;
        public VectorLine TrackupEndVectorLine;
        

        public GameObject ThirdPersonPanel;

        /// <summary>
        /// TrackupPanelOffset is set by UpdateTrackupPanel: OnLinePanelOffset or
        /// ThirdPersonPanelOffset in modes 4 to 6, and OffLinePanelOffset otherwise.
        /// </summary>
        public float TrackupPanelScale;
        public float TrackupPanelOffset;

        public float TrackupScaler = 1.0f;

        public float TrackupNormalScaler = 1.0f;
        public float TrackupThirdPersonScaler = 0.25f;

        /// <summary>
        /// These three values are cached from the selected strip by RenderTrackupView.
        /// SelectedPhotoSpacing later scales the panel offset and the third-person camera distance.
        /// </summary>
        public float SelectedLineLength;
        public int SelectedPhotoCount;
        public float SelectedPhotoSpacing;

        public float TrackupBoxLineWidth = 0.2f;
        public float BoxWidthScaler = 1f;
        public float BoxHeightScaler = 1f;
        public float BoxHeightOffset = 0.01f;

        private GameObject TrackupBoxParentObject;
        private GameObject TrackupBoxLeft;
        private GameObject TrackupBoxRight;
        private GameObject TrackupBoxTop;
        private GameObject TrackupBoxBottom;

        private VectorObjectExtend TrackupBoxLeft_VectorObjectExtend;
        private VectorObjectExtend TrackupBoxRight_VectorObjectExtend;
        private VectorObjectExtend TrackupBoxTop_VectorObjectExtend;
        private VectorObjectExtend TrackupBoxBottom_VectorObjectExtend;

        /// <summary>
        /// A static copy of whether the trackup box parent is active, refreshed as the first step
        /// of each Update.
        /// </summary>
        public static bool isTrackupBoxActive;

        //SafeZone
        private GameObject SafeZoneParentObject;
        private GameObject SafeZoneLeft;
        private GameObject SafeZoneRight;
        private GameObject SafeZoneTop;
        private GameObject SafeZoneBottom;

        private VectorObjectExtend SafeZoneLeft_VectorObjectExtend;
        private VectorObjectExtend SafeZoneRight_VectorObjectExtend;
        private VectorObjectExtend SafeZoneTop_VectorObjectExtend;
        private VectorObjectExtend SafeZoneBottom_VectorObjectExtend;


        public float SafeZoneLineWidth = 0.3f;
        public float TPSafeZoneLineWidth = 0.7f;
        /// <summary>
        /// SZWidth holds the shorter and SZLength the longer of the two safe-zone side lengths
        /// measured from SafeZoneCorner1. Demo mode replaces SZWidth with the demo manager's value.
        /// </summary>
        public float SZWidth;
        public float SZLength;

        public float SafeZonePosOffset = 0.05f;

        public float SafeZoneScaler = 1f;
        /// <summary>
        /// Recomputed in UpdateSafeZoneRect as half of SZWidth. It is the distance from the strip
        /// centreline to each long edge of the safe zone.
        /// </summary>
        public float SafeZoneSize = 0.25f;

        public float NormalSafeZoneSize = 0.25f;
        public float TPSafeZoneSize = 0.5f;

        /// <summary>
        /// Corners 1 and 4 form one short end of the safe zone and corners 2 and 3 the other; their
        /// midpoints are used as strip end points in several places.
        /// </summary>
        public static Vector3 SafeZoneCorner1;
        public static Vector3 SafeZoneCorner2;
        public static Vector3 SafeZoneCorner3;
        public static Vector3 SafeZoneCorner4;

        /// <summary>
        /// Instance copies of two static corners, refreshed in UpdateSafeZoneRect.
        /// </summary>
        public Vector3 SZCorner1;
        public Vector3 SZCorner2;


        VectorLine safeZoneRect;

        public float SafeZoneSizeOffset;

        //OnLine
        public float OnLineDistanceOffset = 1f;
        /// <summary>
        /// Recomputed each Update as SZWidth plus OnLineDistanceOffset, and used as the camera
        /// distance in online modes 4 to 6 and as the base of the third-person distance.
        /// </summary>
        public float OnLineDistance = 2f;
        public float OffLineDistance = 2f;
        /// <summary>
        /// Multiplied by 0.7 in the offline modes before it scales the line-to-airplane distance
        /// into a camera distance.
        /// </summary>
        public float OffLineDistScaler = 10f;

        //ZoomTo Airplane

        private float zoomTimeStep = 0;
        private bool isZoomToAirplane = false;

        //ViewMode

        public float ZoomSpeed = 0.5f;
        /// <summary>
        /// Read from the camera controller near the top of each trackup Update, so marker scaling
        /// and UpdateViewMode see this frame's value.
        /// </summary>
        private float cameraDistance;
        private float prevCameraDistance;

        /// <summary>
        /// Gates the whole per-frame trackup block in Update and the mode switch in LateUpdate. It
        /// is set by EnterTrackUpView and cleared by ExitTrackUpView.
        /// </summary>
        public bool TrackUpMode = false;

        //CameraOffset

        private bool isOnlineViewSetup = false;

        public float DemoOnLineCamOffset = 0.5f;
        public float OnLineCamOffset = 0.75f;
        /// <summary>
        /// Keeps the inspector value of OnLineCamOffset, so that Start can restore it when demo
        /// mode is off after the demo value replaced it.
        /// </summary>
        private float originalOnLineCamOffset;         
        public float OffLineCamOffset = 1.25f;
        public float OffLineCamOffsetScaler = 1f;
        public float CameraOffset;


        //OnLine/Offline

        //Planned Photo
        private bool isScalePlannedPhoto = false;
        public Vector3 StripScale = Vector3.one;

        /// <summary>
        /// FirstMarkerDistance, FirstPhotoPosition and LineDirection are recomputed by
        /// UpdateTrackupMarkers every trackup frame.
        /// </summary>
        public float FirstMarkerDistance;
        public Vector3 FirstPhotoPosition;
        public Vector3 LineDirection;

        /// <summary>
        /// Multiplies only the X and Z parts of the strip vector when the start and end lines are
        /// extended past the strip.
        /// </summary>
        public float StartEndLineScale = 10f;

        /// <summary>
        /// Set to SafeZoneSize times PhotoScaler by ScalePlannedPhotos. Update compares it with
        /// that product to decide whether to rescale.
        /// </summary>
        public float PhotoScale = 1f;
        /// <summary>
        /// Used as the scale for the two preview photos drawn by UpdateOfflineView.
        /// </summary>
        public float PhotoScalerOffLine = 0.1f;

        public float PhotoLineWidthScale = 0.25f;
        /// <summary>
        /// TPLineWidthScale is the trackup box width in third person, and demo mode overwrites it
        /// each frame. The min and max values bound the third-person photo tick width.
        /// </summary>
        public float TPLineWidthScale = 1.25f;
        public float TPPhotoLineWidthMin = 1f;
        public float TPPhotoLineWidthMax = 10f;
        public float PhotoScaler = 0.5f;
        /// <summary>
        /// Once true, every online view pass with photo ticks shown rebuilds SelectedPhotosList; no
        /// code in this class sets it back to false.
        /// </summary>
        public bool IsSetTrackupPhotosList = false;


        //Taken Photo
        public float TakenPhotoScale = 1f;
        public float TakenLineWidthScale = 1f;
        /// <summary>
        /// Multiplied by SafeZoneSize, with the size floored at 0.25, to get TakenPhotoScale in
        /// ScaleTrackUpPhotos.
        /// </summary>
        public float TakenPhotoScaler = 0.125f;

        public bool IsMileDistance = true;

        public Vector3 TrackupCamOffset;

        //Trackup Media

        //left =1, right = 2, top = 3, botton = 4
        public static Vector3[] TrackupRectPoints = new Vector3[5];
        /// <summary>
        /// When true, the longer side of the measured trackup rectangle becomes PhotoWidth, which
        /// is the box extent across the airplane's right axis.
        /// </summary>
        public static bool IsLongWidth = true;
        /// <summary>
        /// PhotoWidth and PhotoHeight are derived each Update and give the full across-track and
        /// along-track sizes of the trackup box.
        /// </summary>
        private float PhotoWidth;
        private float PhotoHeight;

        //Trackup Marker
        public float MarkerScaler= 0.05f;
        /// <summary>
        /// The marker scale is cameraDistance times MarkerScaler, or times this value in third
        /// person.
        /// </summary>
        public float TPMarkeScaler= 0.05f;
        public GameObject TrackupMarker1;
        /// <summary>
        /// Transforms cached in Start so that UpdateTrackupMarkers does not fetch them three times
        /// per frame.
        /// </summary>
        private Transform _trackupMarker1Transform;
        public GameObject TrackupMarker2;
        private Transform _trackupMarker2Transform;
        public GameObject TrackupMarker3;
        private Transform _trackupMarker3Transform;

        /// <summary>
        /// Static marker positions, reset to zero in Start. UpdateTrackupMarkers copies them onto
        /// the markers every trackup frame.
        /// </summary>
        public static Vector3 Marker1Pos;
        public static Vector3 Marker2Pos;
        public static Vector3 Marker3Pos;
        /// <summary>
        /// When true and the overview toolbar button is not toggled, UpdateTrackupMarkers
        /// re-activates markers that were hidden. ExitTrackUpView clears it.
        /// </summary>
        public bool newMarkerPos = false;

        /// <summary>
        /// Instance copies of the markers' final world positions after their Y has been overridden.
        /// </summary>
        public Vector3 TMarker1;
        public Vector3 TMarker2;
        public Vector3 TMarker3;

        //Line Start/End

        public float LineLength = 10000;
        Vector3 lineStart;
        Vector3 lineEnd;


        //Trackup ViewMode
        public static int TrackupViewMode = 0;
        /// <summary>
        /// A copy of the static TrackupViewMode taken late in each trackup Update. LateUpdate
        /// compares it with prevtrackupViewMode to detect a mode change.
        /// </summary>
        public int TVMode;
        /// <summary>
        /// LateUpdate overwrites this with TVMode at the end of every call. The -1 written by
        /// SetTrackupCamera is therefore replaced in the same LateUpdate when the call comes from
        /// there.
        /// </summary>
        int prevtrackupViewMode = 0;

        public static bool isTrackupView = true;
        /// <summary>
        /// isRunningUp is only ever cleared in this class. isCase6 is true only while
        /// UpdateViewMode is handling mode 6.
        /// </summary>
        public static bool isRunningUp = false;
        public static bool isCase6 = false;

        //PhotoGameObjects
        public int FirstPhotoIndex;
        public int LastPhotoIndex;

        //Ring Mode
        public bool IsPrevTrackupView = false;

        //PhotoMedia
        public bool IsUpdateHidePhotoXs = false;

        //ThirdPerson View
        public float ThirdDistanceScaler = 25f;
        /// <summary>
        /// Computed in EnterThirdPerson as OnLineDistance × SelectedPhotoSpacing ×
        /// ThirdDistanceScaler. UpdateViewMode reapplies it as the camera distance in modes 5 and 6
        /// when third person is on.
        /// </summary>
        public float ThirdViewDistance = 25f;

        //Normal View
        private bool showDebugGos = false;

        /// <summary>
        /// Five spheres for visualising the corners in the editor. UpdateSafeZoneRect moves entries
        /// 1 to 4 onto SafeZoneCorner1 to SafeZoneCorner4.
        /// </summary>
        private GameObject[] safeZoneDebugGos;


        /// <summary>
        /// Set when Update handles mode 5 during a transition, and cleared by the default branch of
        /// that switch.
        /// </summary>
        public bool isCase5 = false;

        //Speed View

        public UILabel ThirdRunDistanceLabel;
        public UILabel ThirdTimeLabel;

        /// <summary>
        /// The strip id recorded by the last SetTrackupSelectedPhotos. When the selected strip's id
        /// differs, the online view rebuilds SelectedPhotosList.
        /// </summary>
        public int SelectedID = 0;

        //Selected Strip Lines
        public List<FlightPlanPhotoPosition> SelectedPhotosList = new List<FlightPlanPhotoPosition>();
        /// <summary>
        /// While true, GetIsDrawn keeps activating the selected strip's photo lines and reports the
        /// photos as not drawn yet. SetTrackupSelectedPhotos sets it back to true.
        /// </summary>
        public bool isRefreshSelectedPhotos = true;
        /// <summary>
        /// Gates the per-photo styling loop and the pass over updated photos in both online view
        /// variants.
        /// </summary>
        public bool IsUpdateOnlinePhotos = true;

        //Camera Zoom
        private float previousCameraAspect;
        /// <summary>
        /// The camera state seen by the last UpdateBasedOnCameraZoom call that did not return
        /// early. Any difference from it marks both rectangles for a width redraw.
        /// </summary>
        private float previousCameraOrthoSize;
        private Camera previousCamera;
        private bool previousIsTrackup;


        #region Initializing

        public bool IsFirstRun = true;

        /// <summary>
        /// Builds every line object this view draws into and resets the shared marker state. Update
        /// relies on these objects, so they must exist before the first trackup frame.
        /// </summary>
        void Start()
        {
            // Both width flags start false here, but the first UpdateBasedOnCameraZoom call sets
            // them because previousCamera is still null.
            trackupBoxWidthChanged = false;
            safeZoneWidthChanged = false;

            // The debug spheres are only ever created in the editor; player builds force the flag
            // off before it is checked.
            if (!Application.isEditor)
            {
                showDebugGos = false;
            }
            
            if (showDebugGos)
            {
                safeZoneDebugGos = new GameObject[5];

                for (int i = 0; i < safeZoneDebugGos.Length; i++)
                {
                    safeZoneDebugGos[i] = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                    safeZoneDebugGos[i].transform.localScale = new Vector3(1, 1, 1);
                    safeZoneDebugGos[i].SetActive(true);
                    safeZoneDebugGos[i].name = "Safe Zone Vertices # " + i;
                    safeZoneDebugGos[i].transform.parent = transform;
                }

                safeZoneDebugGos[0].setColor(Color.black);
                safeZoneDebugGos[1].setColor(Color.red);
                safeZoneDebugGos[2].setColor(Color.green);
                safeZoneDebugGos[3].setColor(Color.blue);
                safeZoneDebugGos[4].setColor(Color.magenta);
            }

            originalOnLineCamOffset = OnLineCamOffset;
            // Demo mode forces view mode 6 and the demo camera offset. Otherwise the inspector
            // offset kept above is used.
            if (ConfigurationFilesLoader.IsDemoMode)
            {
                TrackupViewMode = 6; // airplane
                OnLineCamOffset = DemoOnLineCamOffset;
            }
            else
            {
                OnLineCamOffset = originalOnLineCamOffset;
            }

            // Cached at start; the rest of the class reads the airplane through
            // AirplaneController_Instance directly.
            Airplane = ConfigurationFilesLoader.AirplaneController_Instance.gameObject;

            //TrackupBox

            TrackupBoxParentObject = GameObject.Instantiate(
                ConfigurationFilesLoader.FlyPlanLoader_Instance.ParentObjectPrefab,
                new Vector3(0, 0, 0), Quaternion.identity);
            // The four box edge objects are parented here, so SetTrackupBoxActive can show or hide
            // all of them with one SetActive call.
            TrackupBoxParentObject.name = "Trackup Box Parent Object";

            TrackupBoxLeft = GameObject.Instantiate(ConfigurationFilesLoader.FlyPlanLoader_Instance.VectorLinePrefab);
            TrackupBoxLeft.transform.parent = TrackupBoxParentObject.transform;

            TrackupBoxRight = GameObject.Instantiate(ConfigurationFilesLoader.FlyPlanLoader_Instance.VectorLinePrefab);
            TrackupBoxRight.transform.parent = TrackupBoxParentObject.transform;

            TrackupBoxTop = GameObject.Instantiate(ConfigurationFilesLoader.FlyPlanLoader_Instance.VectorLinePrefab);
            TrackupBoxTop.transform.parent = TrackupBoxParentObject.transform;

            TrackupBoxBottom = GameObject.Instantiate(ConfigurationFilesLoader.FlyPlanLoader_Instance.VectorLinePrefab);
            TrackupBoxBottom.transform.parent = TrackupBoxParentObject.transform;

            Material LineMaterial = ConfigurationFilesLoader.FlyPlanLoader_Instance.LineMaterial;

            TrackupBoxLeft_VectorObjectExtend = TrackupBoxLeft.GetComponent<VectorObjectExtend>();
            TrackupBoxRight_VectorObjectExtend = TrackupBoxRight.GetComponent<VectorObjectExtend>();
            TrackupBoxTop_VectorObjectExtend = TrackupBoxTop.GetComponent<VectorObjectExtend>();
            TrackupBoxBottom_VectorObjectExtend = TrackupBoxBottom.GetComponent<VectorObjectExtend>();


            // Each edge is a two-point line. Its points, width and colour are replaced by
            // SetTrackupBoxLine whenever the box is redrawn.
            TrackupBoxLeft_VectorObjectExtend.InitLine(
                "Trackup Box Left", 2, TrackupBoxLineWidth, Color.gray, LineMaterial);
            TrackupBoxRight_VectorObjectExtend.InitLine(
                "Trackup Box Right", 2, TrackupBoxLineWidth, Color.gray, LineMaterial);
            TrackupBoxTop_VectorObjectExtend.InitLine(
                "Trackup Box Top", 2, TrackupBoxLineWidth, Color.gray, LineMaterial);
            TrackupBoxBottom_VectorObjectExtend.InitLine(
                "Trackup Box Bottom", 2, TrackupBoxLineWidth, Color.gray, LineMaterial);
          
            // The box stays hidden until UpdateViewMode enters online mode 4, 5 or 6.
            SetTrackupBoxActive(false);

            //Safe Zone
            SafeZoneParentObject = GameObject.Instantiate(
                ConfigurationFilesLoader.FlyPlanLoader_Instance.ParentObjectPrefab, new Vector3(0, -0.01f, 0), Quaternion.identity);

            // The safe-zone parent is placed 0.01 below the origin. Its four edges are also
            // lowered by SafeZonePosOffset in UpdateSafeZoneRect.
            SafeZoneParentObject.name = "Safe Zone Parent Object";

            SafeZoneLeft = GameObject.Instantiate(ConfigurationFilesLoader.FlyPlanLoader_Instance.VectorLinePrefab);
            SafeZoneLeft.transform.parent = SafeZoneParentObject.transform;

            SafeZoneRight = GameObject.Instantiate(ConfigurationFilesLoader.FlyPlanLoader_Instance.VectorLinePrefab);
            SafeZoneRight.transform.parent = SafeZoneParentObject.transform;

            SafeZoneTop = GameObject.Instantiate(ConfigurationFilesLoader.FlyPlanLoader_Instance.VectorLinePrefab);
            SafeZoneTop.transform.parent = SafeZoneParentObject.transform;

            SafeZoneBottom = GameObject.Instantiate(ConfigurationFilesLoader.FlyPlanLoader_Instance.VectorLinePrefab);
            SafeZoneBottom.transform.parent = SafeZoneParentObject.transform;

            SafeZoneLeft_VectorObjectExtend = SafeZoneLeft.GetComponent<VectorObjectExtend>();
            SafeZoneRight_VectorObjectExtend = SafeZoneRight.GetComponent<VectorObjectExtend>();
            SafeZoneTop_VectorObjectExtend = SafeZoneTop.GetComponent<VectorObjectExtend>();
            SafeZoneBottom_VectorObjectExtend = SafeZoneBottom.GetComponent<VectorObjectExtend>();

            // The starting width of 0.2 is replaced on the first redraw by SafeZoneLineWidth, or
            // by TPSafeZoneLineWidth in third person.
            SafeZoneLeft_VectorObjectExtend.InitLine("Safe Zone Left", 2, 0.2f, Color.cyan, LineMaterial);
            SafeZoneRight_VectorObjectExtend.InitLine("Safe Zone Right", 2, 0.2f, Color.cyan, LineMaterial);
            SafeZoneTop_VectorObjectExtend.InitLine("Safe Zone Top", 2, 0.2f, Color.cyan, LineMaterial);
            SafeZoneBottom_VectorObjectExtend.InitLine("Safe Zone Bottom", 2, 0.2f, Color.cyan, LineMaterial);


            //Trackup Markers
            //start line
            TrackupStartVectorLine = new VectorLine("TrackupStartVectorLine", new Vector3[2] { Vector3.zero, Vector3.zero }, LineMaterial, 10.0f, LineType.Continuous, Joins.Weld);
            // The start line is green and the end line red. Their colour is set on the renderer's
            // material, so later width changes keep it.
            TrackupStartVectorLine.vectorObject.GetComponent<Renderer>().material.color = custom_colors.GREEN_4.GetColor32();
            TrackupStartVectorLine.lineWidth = 0.25f;
            // Parenting under this object keeps both lines in the scene hierarchy beside the
            // script that redraws them.
            TrackupStartVectorLine.vectorObject.transform.parent = transform;
            TrackupStartVectorLine.Draw3D();

            TrackupEndVectorLine = new VectorLine("TrackupEndVectorLine", new Vector3[2] { Vector3.zero, Vector3.zero }, LineMaterial, 10.0f, LineType.Continuous, Joins.Weld);
            TrackupEndVectorLine.vectorObject.GetComponent<Renderer>().material.color = custom_colors.RED_4.GetColor32();
            TrackupEndVectorLine.lineWidth = 0.25f;
            TrackupEndVectorLine.vectorObject.transform.parent = transform;
            TrackupEndVectorLine.Draw3D();

            // The markers are inspector references, and they must be assigned before Start runs
            // because their transforms are read here.
            _trackupMarker1Transform = TrackupMarker1.transform;
            _trackupMarker2Transform = TrackupMarker2.transform;
            _trackupMarker3Transform = TrackupMarker3.transform;

            // The marker positions are static, so values from an earlier instance would stay in
            // place without this reset.
            Marker1Pos = default(Vector3);
            Marker2Pos = default(Vector3);
            Marker3Pos = default(Vector3);
            // Markers stay hidden until RenderTrackupView shows them on entering the view.
            SetTrackupMarkers(false);
            
            newMarkerPos = false;


            // Hides the third-person labels until EnterTrackUpView or EnterThirdPerson turns them
            // on.
            EnableThirdPersonInfo(false);

            ConfigurationFilesLoader.FlyPlanLoader_Instance.CheckUpdatePhotoXs();
        }
        #endregion Initializing

        #region Updating

        /// <summary>
        /// Each frame this leaves the run when none is active, refreshes trackup geometry and
        /// scaling while TrackUpMode is on, then re-applies photo styling during camera
        /// transitions. The transition switch runs even when TrackUpMode is off.
        /// </summary>
        void Update()
        {
            // Refreshed before the early return, so other code reading the static flag sees the
            // box state even on frames that exit the run.
            isTrackupBoxActive = TrackupBoxParentObject.activeSelf;

            // Outside demo mode, the absence of an active run sends the camera to auto overview
            // and exits the run; nothing else is done this frame.
            if (!GlobalVariables.runInProgress && !ConfigurationFilesLoader.IsDemoMode)
            {
                ConfigurationFilesLoader.CameraController_Instance.SetAutoOverviewViewMode();
                ConfigurationFilesLoader.SnapShotInteraction_Instance.ExitRun();
                return;
            }

            ConfigurationFilesLoader.FlyPlanLoader_Instance.CheckTempPhotosIDs();
            
            // The overview script is switched off every frame while this view runs, so it cannot
            // drive the scene at the same time.
            if (ConfigurationFilesLoader.Overview_Instance.enabled)
            {
                ConfigurationFilesLoader.Overview_Instance.enabled = false;
            }

            cameraDistance = ConfigurationFilesLoader.CameraController_Instance.GetCameraDistance();

            if (TrackUpMode)
            {
                // Scaling needs a selected strip. The panel, markers, lines and view-mode updates
                // below read SelectedStrip whether or not this check passed.
                if (ConfigurationFilesLoader.SnapShotInteraction_Instance.SelectedStrip != null)
                {    
                    // GetIsDrawn is evaluated first and changes state as it runs. When it returns
                    // false, the rescale still happens if PhotoScale no longer matches
                    // SafeZoneSize × PhotoScaler. SafeZoneSize at this point still holds the value
                    // computed in the previous frame's UpdateSafeZoneRect.
                    if (GetIsDrawn() || PhotoScale != SafeZoneSize * PhotoScaler)
                    {
                        ScalePlannedPhotos();
                        ScaleTrackUpPhotos();
                        ScaleSafeZone();
                    }

                    ScaleTrackupMarkers();
                }

                // UpdateViewMode runs here, before OnLineDistance is recomputed below, so camera
                // distances use the previous frame's OnLineDistance.
                UpdateTrackupPanel();
                UpdateTrackupMarkers();
                UpdateStartEndLines();
                UpdateViewMode();

                //SafeZone Dimensions
                float dis14 = UnityHelper.Distance(SafeZoneCorner1, SafeZoneCorner4);
                float dis13 = UnityHelper.Distance(SafeZoneCorner1, SafeZoneCorner3);

                // Example: if corner 1 to corner 4 is 3 and corner 1 to corner 3 is 40, then
                // SZWidth becomes 3 and SZLength becomes 40.
                if (dis14 < dis13)
                {
                    SZWidth = dis14;
                    SZLength = dis13;
                }
                else
                {
                    SZWidth = dis13;
                    SZLength = dis14;
                }

                //Calculating Trackup Dimensions

                //first point - Top-Left
                float width = UnityHelper.Distance(TrackupRectPoints[0], TrackupRectPoints[3]);
                float height = UnityHelper.Distance(TrackupRectPoints[0], TrackupRectPoints[1]);

                // Sides are measured from rect point 0 to points 3 and 1. Example with width 2 and
                // height 5: if IsLongWidth is true, PhotoWidth is 5 and PhotoHeight 2; otherwise
                // PhotoWidth is 2 and PhotoHeight 5.
                if (IsLongWidth)
                {
                    if (width < height)
                    {
                        PhotoWidth = height;
                        PhotoHeight = width;
                    }
                    else
                    {
                        PhotoWidth = width;
                        PhotoHeight = height;
                    }
                }
                else
                {
                    if (width < height)
                    {
                        PhotoWidth = width;
                        PhotoHeight = height;
                    }
                    else
                    {
                        PhotoWidth = height;
                        PhotoHeight = width;
                    }
                }

                // Demo mode makes the box square, using the demo safe-zone width for both sides,
                // and supplies its own third-person box line width.
                if (ConfigurationFilesLoader.IsDemoMode)
                {
                    SZWidth = ConfigurationFilesLoader.DemoManager_Instance.DemoSZWidth;
                    TPLineWidthScale =
                        ConfigurationFilesLoader.DemoManager_Instance.DemoTPLineWidthScale;
                    PhotoWidth = SZWidth;
                    PhotoHeight = SZWidth;
                }

                // Example: with SZWidth 3 and OnLineDistanceOffset 1, OnLineDistance is 4.
                OnLineDistance = SZWidth + OnLineDistanceOffset;

                // This must run before the two rectangle updates, because it raises the
                // width-changed flags they read to force a redraw.
                UpdateBasedOnCameraZoom();

                //draw Trackup Rectangle
                UpdateTrackupRect();

                //draw SafeZone Rectangle
                UpdateSafeZoneRect();

                // TVMode is copied after all drawing, so LateUpdate in this frame compares the
                // mode Update actually used.
                TVMode = TrackupViewMode;

                UpdateThirdPersonPanel();

                prevCameraDistance = cameraDistance;

                HasBeenEnabled = true;
            }
            //animate when view changed

            if (CameraControllerScript.isTransition)
            {
                // While the camera controller reports a transition, the current mode's styling is
                // applied again every frame. Mode 3 and unknown modes use the offline preview,
                // mode 5 starts the coroutine, mode 6 styles synchronously, and modes 1, 2, 4 and
                // 7 do nothing.
                switch (TrackupViewMode)
                {
                    case 1:
                        //Inside Ring
                        break;
                    case 2:
                        //Outside Ring
                        break;
                    //Ring View

                    case 3:

                        UpdateOfflineView();

                        isRunningUp = false;
                        break;

                    case 4:

                        isRunningUp = false;
                        break;

                    case 5:

                        isRunningUp = false;
                        isCase5 = true;

                        // The coroutine spreads the photo styling over several frames by yielding
                        // between photos.
                        StartCoroutine(UpdateOnlineViewCR());
                        break;

                    case 6:
                        isRunningUp = false;
                        UpdateOnlineView();
                        break;

                    case 7:
                        break;

                    default:
                        // Unlisted modes, including 0, also show the turn radius before drawing
                        // the offline preview.
                        isCase5 = false;

                        ConfigurationFilesLoader.TurnRadidus_Instance.ShowTurnRadius();
                        
                        UpdateOfflineView();
                        break;
                }
            }
        }

        /// <summary>
        /// Sets both width-changed flags when the VectorLine camera's projection state changes.
        /// UpdateTrackupRect and UpdateSafeZoneRect then redraw even if their geometry did not
        /// move.
        /// </summary>
        private void UpdateBasedOnCameraZoom()
        {
            Camera cam = ConfigurationFilesLoader.CameraController_Instance.VectorLineCamera;
            // The early return needs an orthographic camera, so a perspective camera raises both
            // flags on every call. It also needs the same camera, trackup toggle, orthographic
            // size and aspect as last time.
            if (cam.orthographic
                && cam == previousCamera
                && previousIsTrackup == ConfigurationFilesLoader.SnapShotButtonPanel_Instance.TrackupButton.IsTrackup
                && previousCameraOrthoSize == cam.orthographicSize
                && previousCameraAspect == cam.aspect)
            {
                return;
            }

            // The new state is stored only on calls that did not return early.
            previousCameraAspect = cam.aspect;
            previousCameraOrthoSize = cam.orthographicSize;
            previousCamera = cam;
            previousIsTrackup = ConfigurationFilesLoader.SnapShotButtonPanel_Instance.TrackupButton.IsTrackup;

            trackupBoxWidthChanged = true;
            safeZoneWidthChanged = true;
        }

        /// <summary>
        /// Acts once per mode change, when TVMode differs from the last LateUpdate, while trackup
        /// is on and third person is off. prevtrackupViewMode is updated at the end whether or not
        /// the switch ran, so a change seen during third person is consumed without any action.
        /// </summary>
        private void LateUpdate()
        {
            if (TrackUpMode && !ThirdPersonButtonScript.IsThirdPerson && prevtrackupViewMode != TVMode)
            {
                switch (TrackupViewMode)
                {
                    case 1:
                        //Inside Ring
                        isRunningUp = false;
                        break;
                    case 2:
                        //Outside Ring
                        isRunningUp = false;
                        break;
                    //Ring View

                    case 3:

                        // Mode 3 re-enters the trackup camera at the current distance between the
                        // strip line and the airplane, then refreshes the photo X markers.
                        SetTrackupCamera(ConfigurationFilesLoader.AirplaneController_Instance.GetLineToAirplaneDistance());
                        ConfigurationFilesLoader.FlyPlanLoader_Instance.CheckUpdatePhotoXs();

                        isRunningUp = false;
                        break;

                    // Mode 4 starts the frame-spread online styling and marks the online photos
                    // for updating.
                    case 4:

                        isRunningUp = false;
                        StartCoroutine(UpdateOnlineViewCR());
                        ConfigurationFilesLoader.FlyPlanLoader_Instance.CheckUpdatePhotoXs();
                        ConfigurationFilesLoader.TrackupView_Instance.IsUpdateOnlinePhotos = true;
                        break;

                    case 5:

                        // Mode 5 raises the transition flag, so Update's transition switch starts
                        // the online coroutine on the following frames.
                        CameraControllerScript.isTransition = true;
                        isRunningUp = false;
                        ConfigurationFilesLoader.TrackupView_Instance.IsUpdateOnlinePhotos = true;
                        break;


                    case 6:

                        isRunningUp = false;
                        break;

                    case 7:
                        // Mode 7 re-enters the camera at OnLineDistance and styles synchronously,
                        // but only while chaining is on.
                        if (FlyPlanLoader.boolRecord.chaining)
                        {   
                            SetTrackupCamera(OnLineDistance);
                            UpdateOnlineView();
                        }
                        break;

                    default:
                        // Unlisted modes re-enter the camera at the line-to-airplane distance,
                        // like mode 3, but without refreshing the X markers.
                        SetTrackupCamera(ConfigurationFilesLoader.AirplaneController_Instance.GetLineToAirplaneDistance());

                        break;
                }
            }
            prevtrackupViewMode = TVMode;
        }

        #endregion Updating

        #region LateUpdating

        /// <summary>
        /// Copies the two status panel labels into the third-person labels. When the second label
        /// has no colon, the labels are swapped. Example: label 1 "12:30" and label 2 "4.2" give
        /// distance "4.2" and time "12:30". When neither label has a colon they are swapped anyway.
        /// </summary>
        private void UpdateThirdPersonPanel()
        {
            string distancelabel = ConfigurationFilesLoader.StatusPanel_Instance.TrackupLabel1.text;
            string timelabel = ConfigurationFilesLoader.StatusPanel_Instance.TrackupLabel2.text;
            if (!timelabel.Contains(":"))
            {
                distancelabel = ConfigurationFilesLoader.StatusPanel_Instance.TrackupLabel2.text;
                timelabel = ConfigurationFilesLoader.StatusPanel_Instance.TrackupLabel1.text;
               
            }
            ThirdRunDistanceLabel.text = distancelabel;
            ThirdTimeLabel.text = timelabel;
        }

        private void UpdateViewMode()
        {
            // Example: with a camera distance of 40 and a scaler of 1, the offset is 40.
            OffLineCamOffset = cameraDistance * OffLineCamOffsetScaler;

            // Chooses the camera distance and the box visibility for each mode on every trackup
            // frame. Modes 2 and 3 use offline distances and hide the box, while modes 4 to 6 use
            // online distances and show it.
            switch (TrackupViewMode)
            {
                //Ring View => Not Used
                case 1:
                    break;

                case 2:
                    //Offline View
                    isCase6 = false;
                    // Example: with a line-to-airplane distance of 5 and OffLineDistScaler 10, the
                    // camera distance is 5 × (10 × 0.7) = 35.
                    OffLineDistance = ConfigurationFilesLoader.AirplaneController_Instance.GetLineToAirplaneDistance();
                    SetTrackupCameraSettings(OffLineDistance * (OffLineDistScaler * 0.7f), OffLineCamOffset);

                    isScalePlannedPhoto = false;

                    // The activeSelf check avoids calling SetActive every frame once the box is
                    // already hidden.
                    if (TrackupBoxParentObject != null && TrackupBoxParentObject.activeSelf)
                    {
                        SetTrackupBoxActive(false);
                    }
                    break;
                case 3:
                    //First Ring=> OffLine View

                    isCase6 = false;
                    OffLineDistance = ConfigurationFilesLoader.AirplaneController_Instance.GetLineToAirplaneDistance();
                    SetTrackupCameraSettings(OffLineDistance * (OffLineDistScaler * 0.7f), OffLineCamOffset);

                    isScalePlannedPhoto = false;

                    if (TrackupBoxParentObject != null && TrackupBoxParentObject.activeSelf)
                    {
                        SetTrackupBoxActive(false);
                    }

                    break;

                //Fly Ring /Online Mode
                case 4:
                    //Outside Ring
                    if (CameraControllerScript.isTransition)
                    {
                        // During a transition this starts a new styling coroutine on every frame
                        // that mode 4 is handled.
                        StartCoroutine(UpdateOnlineViewCR());
                    }

                    SetTrackupCameraSettings(OnLineDistance, OnLineCamOffset);
                    
                    isCase6 = false;
                    // Online modes mark planned photos for scaling and make the trackup box
                    // visible.
                    isScalePlannedPhoto = true; 

                    if (TrackupBoxParentObject != null && !TrackupBoxParentObject.activeSelf)
                    {
                        SetTrackupBoxActive(true);
                    }

                    break;

                //Trackup View /Online Mode
                case 5:

                    isCase6 = false;
                    // Third person uses ThirdViewDistance with a zero offset. Otherwise the online
                    // distance and offset are used.
                    if (ThirdPersonButtonScript.IsThirdPerson)
                    {
                        SetTrackupCameraSettings(ThirdViewDistance, 0);
                    }
                    else
                    {
                        SetTrackupCameraSettings(OnLineDistance, OnLineCamOffset);
                    }

                    isScalePlannedPhoto = true;

                    if (TrackupBoxParentObject != null && !TrackupBoxParentObject.activeSelf)
                    {
                        SetTrackupBoxActive(true);
                    }

                    break;

                case 6:

                    // Mode 6 matches mode 5 except that it raises the static isCase6 flag.
                    isCase6 = true;
                    if (ThirdPersonButtonScript.IsThirdPerson)
                    {
                        SetTrackupCameraSettings(ThirdViewDistance, 0);
                    }
                    else
                    {
                        SetTrackupCameraSettings(OnLineDistance, OnLineCamOffset);
                    }

                    isScalePlannedPhoto = true;

                    if (TrackupBoxParentObject != null && !TrackupBoxParentObject.activeSelf)
                    {
                        SetTrackupBoxActive(true);
                    }

                    break;

                case 7:

                    break;

                default:
                    break;
            }
        }
        /// <summary>
        /// Shows or hides the three markers and places them on their static positions at strip
        /// height, each turned toward the strip's first-photo midpoint. It also updates
        /// LineDirection and FirstMarkerDistance.
        /// </summary>
        private void UpdateTrackupMarkers()
        {
            // Only marker 1's active state is checked, and it stands for all three; the three are
            // always switched together here.
            if (ConfigurationFilesLoader.SnapShotButtonPanel_Instance.OverviewButton.ToolbarButton.toggled && ConfigurationFilesLoader.TrackupView_Instance.TrackUpMode)
            {
                if (TrackupMarker1.activeSelf)
                {
                    TrackupMarker1.SetActive(false);
                    TrackupMarker2.SetActive(false);
                    TrackupMarker3.SetActive(false);
                }
            }
            else if (ConfigurationFilesLoader.TrackupView_Instance.newMarkerPos && !TrackupMarker1.activeSelf)
            {
                TrackupMarker1.SetActive(true);
                TrackupMarker2.SetActive(true);
                TrackupMarker3.SetActive(true);
            }
            
            // FirstPhotoPosition is the midpoint of corners 1 and 4 in both branches. The only
            // difference is that LineDirection is reversed for multi-photo strips when the start
            // point is not selected. Single-photo strips use the selected direction either way.
            if (ConfigurationFilesLoader.SnapShotInteraction_Instance.IsStartPointSelected)
            {
                FirstPhotoPosition = (SafeZoneCorner1 * 0.5f) + (SafeZoneCorner4 * 0.5f);

                if (!ConfigurationFilesLoader.SnapShotInteraction_Instance.SelectedStrip.isSinglePhotoStrip)
                {
                    LineDirection = ConfigurationFilesLoader.SnapShotInteraction_Instance.SelectedStrip.GetFlatDirection();
                }
                else
                {
                    LineDirection = ConfigurationFilesLoader.SnapShotInteraction_Instance.SelectedStrip.GetFlatSelectedDirection();
                }
            }
            else
            {
                FirstPhotoPosition = (SafeZoneCorner1 * 0.5f) + (SafeZoneCorner4 * 0.5f);

                if (!ConfigurationFilesLoader.SnapShotInteraction_Instance.SelectedStrip.isSinglePhotoStrip)
                {
                    LineDirection = ConfigurationFilesLoader.SnapShotInteraction_Instance.SelectedStrip.GetFlatDirection() * -1;
                }
                else
                {
                    LineDirection = ConfigurationFilesLoader.SnapShotInteraction_Instance.SelectedStrip.GetFlatSelectedDirection();
                }
            }
            
            // Each marker takes its static position but its Y is replaced with
            // FlyPlanStrip.Height, so all three sit on the strip plane.
            _trackupMarker1Transform.position = Marker1Pos;
            _trackupMarker1Transform.SetPositionY(FlyPlanStrip.Height);
            _trackupMarker2Transform.position = Marker2Pos;
            _trackupMarker2Transform.SetPositionY(FlyPlanStrip.Height);
            _trackupMarker3Transform.position = Marker3Pos;
            _trackupMarker3Transform.SetPositionY(FlyPlanStrip.Height);

            // LookAt sets the marker's heading toward the first photo. The local X rotation is
            // then forced to 90 degrees, replacing the pitch LookAt produced.
            _trackupMarker1Transform.LookAt(FirstPhotoPosition);
            _trackupMarker2Transform.LookAt(FirstPhotoPosition);
            _trackupMarker3Transform.LookAt(FirstPhotoPosition);

            _trackupMarker1Transform.SetLocalEulerX(90f);
            _trackupMarker2Transform.SetLocalEulerX(90f);
            _trackupMarker3Transform.SetLocalEulerX(90f);

            TMarker1 = _trackupMarker1Transform.position;
            TMarker2 = _trackupMarker2Transform.position;
            TMarker3 = _trackupMarker3Transform.position;

            // Measured from marker 1's final position, after its height override, to the
            // first-photo midpoint.
            FirstMarkerDistance = UnityHelper.Distance(TMarker1, FirstPhotoPosition);
        }

        /// <summary>
        /// Draws the green start line and red end line along the strip and extends them past its
        /// ends. Which line extends past which end depends on the selected direction.
        /// </summary>
        private void UpdateStartEndLines()
        {
            Vector3 startPosition;
            Vector3 endPosition;

            // Normal jobs use the strip's current flat start and end. PSU jobs use the midpoints
            // of the safe-zone short ends.
            if (!FlyPlanLoader.globBoolRecord.is_PSU_job)
            {
                startPosition = ConfigurationFilesLoader.SnapShotInteraction_Instance.SelectedStrip.GetFlatCurrentStartPosition();
                endPosition = ConfigurationFilesLoader.SnapShotInteraction_Instance.SelectedStrip.GetFlatCurrentEndPosition();
            }
            else
            {
                startPosition = (SafeZoneCorner1 * 0.5f) + (SafeZoneCorner4 * 0.5f);
                endPosition = (SafeZoneCorner2 * 0.5f) + (SafeZoneCorner3 * 0.5f);
            }

            if (FlyPlanLoader.globBoolRecord.is_PSU_job)
            {
                // For PSU jobs the start moves to the midpoint of the segment. Example: start
                // (0,0,0) and end (0,0,10) give start (0,0,5).
                startPosition = (startPosition * 0.5f) + (endPosition * 0.5f);
            }

            TrackupStartVectorLine.points3 = new Vector3[2] { startPosition, endPosition };
            TrackupEndVectorLine.points3 = new Vector3[2] { startPosition, endPosition };

            // Example: start (0,0,0), end (0,0,10), StartEndLineScale 10 gives dir (0,0,-10) and
            // shift (0,0,-100). With the start point selected, the green line runs from (0,0,0) to
            // (0,0,-90) and the red line from (0,0,100) to (0,0,10). Without it, the colours swap
            // sides.
            Vector3 dir = startPosition - endPosition;
            Vector3 shift = Vector3.Scale(dir, new Vector3(StartEndLineScale, 1, StartEndLineScale));

            //startposition

            if (ConfigurationFilesLoader.SnapShotInteraction_Instance.IsStartPointSelected || FlyPlanLoader.globBoolRecord.is_PSU_job)
            {
                // The point arrays were just assigned, so these in-place edits change the geometry
                // that Draw3D renders below.
                TrackupStartVectorLine.points3[1] += shift;
                TrackupEndVectorLine.points3[0] -= shift;
            }
            else
            {
                shift = Vector3.Scale(dir, new Vector3(StartEndLineScale, 1, StartEndLineScale));
                TrackupStartVectorLine.points3[0] -= shift;
                TrackupEndVectorLine.points3[1] += shift;
            }

            float width = SelectedLineWidth;

            TrackupStartVectorLine.lineWidth = width;
            TrackupEndVectorLine.lineWidth = width;

            TrackupStartVectorLine.Draw3D();
            TrackupEndVectorLine.Draw3D();

            // With the old run-select script, the selected strip's own vector line is hidden each
            // frame so it does not overlap these lines.
            if (!ConfigurationFilesLoader.UseNewRunSelectScript)
            {
                ConfigurationFilesLoader.SnapShotInteraction_Instance.SelectedVectorStrip.active = false;
            }
        }

        /// <summary>
        /// The last safe-zone inputs that were drawn. All start at zero, so the first call with a
        /// non-zero strip counts as changed.
        /// </summary>
        private Vector3 previousAdjustedStartPosition;
        private Vector3 previousAdjustedEndPosition;
        private Vector3 previousDirection;
        private Vector3 previousPerpdirection;

        /// <summary>
        /// Redraws the four cyan safe-zone edges around the selected strip's centreline, but only
        /// when the strip geometry or the camera zoom state changed. It also derives SafeZoneSize
        /// from SZWidth.
        /// </summary>
        private void UpdateSafeZoneRect()
        {
            // Both ends are lowered by SafeZonePosOffset, so the safe zone renders just below the
            // strip line.
            Vector3 startPosition = ConfigurationFilesLoader.SnapShotInteraction_Instance.SelectedStrip.GetFlatCurrentStartPosition() - (Vector3.up * SafeZonePosOffset);
            Vector3 endPosition = ConfigurationFilesLoader.SnapShotInteraction_Instance.SelectedStrip.GetFlatCurrentEndPosition() - (Vector3.up * SafeZonePosOffset);
            Vector3 direction = Vector3.Normalize(ConfigurationFilesLoader.SnapShotInteraction_Instance.SelectedStrip.GetFlatDirection());
            // Rotating the flat strip direction 90 degrees about Y gives the horizontal
            // perpendicular used to offset the long edges.
            Vector3 perpdirection = Quaternion.Euler(0, 90, 0) * direction;

            bool changedValues = false;
            // Vector3.Equals compares components exactly, so any tiny float change in the strip
            // geometry triggers a redraw.
            if (
                !previousAdjustedStartPosition.Equals(startPosition)
                || !previousAdjustedEndPosition.Equals(endPosition)
                || !previousDirection.Equals(direction)
                || !previousPerpdirection.Equals(perpdirection)
            )
            {
                previousAdjustedStartPosition = startPosition;
                previousAdjustedEndPosition = endPosition;
                previousDirection = direction;
                previousPerpdirection = perpdirection;

                changedValues = true;
            }

            bool drawChange;
            float width = 1f;
            if (!ThirdPersonButtonScript.IsThirdPerson)
            {
                width = SafeZoneLineWidth;
            }
            else
            { 
                width = TPSafeZoneLineWidth;
            }

            // SafeZoneSize ends up as half of SZWidth. Example: SZWidth 6 gives offset 3 and size
            // 3, so each long edge lies 3 from the centreline and the zone is 6 wide.
            SafeZoneSizeOffset = SZWidth * 0.5f;
            SafeZoneSize = (SZWidth) - (SafeZoneSizeOffset);

            if (showDebugGos)
            {
                safeZoneDebugGos[1].transform.position = SafeZoneCorner1;
                safeZoneDebugGos[2].transform.position = SafeZoneCorner2;
                safeZoneDebugGos[3].transform.position = SafeZoneCorner3;
                safeZoneDebugGos[4].transform.position = SafeZoneCorner4;
            }

            // A camera zoom or projection change forces a redraw even when the strip has not
            // moved, because line widths depend on the view.
            drawChange = changedValues || safeZoneWidthChanged;

            // The bare GameObject test relies on Unity's bool conversion, which is false for a
            // destroyed or missing object.
            if (SafeZoneLeft && drawChange)
            {
                // The left and right edges run parallel to the strip at minus and plus the
                // perpendicular offset. The top edge crosses the start point and the bottom edge
                // crosses the end point.
                Vector3[] points = new Vector3[2] { 
                    (startPosition - ((perpdirection * SafeZoneSize))), 
                    (endPosition - ((perpdirection * SafeZoneSize))) 
                };

                SafeZoneLeft_VectorObjectExtend.SetLine(points, width, Color.cyan);
            }

            if (SafeZoneRight && drawChange)
            {
                Vector3[] points = new Vector3[2] { 
                    (startPosition + ((perpdirection * SafeZoneSize))), 
                    (endPosition + ((perpdirection * SafeZoneSize))) 
                };

                SafeZoneRight_VectorObjectExtend.SetLine(points, width, Color.cyan);
            }

            if (SafeZoneTop && drawChange)
            {
                Vector3[] points = new Vector3[2] { 
                    (startPosition - ((perpdirection * SafeZoneSize))), 
                    (startPosition + ((perpdirection * SafeZoneSize))) 
                };
                
                SafeZoneTop_VectorObjectExtend.SetLine(points, width, Color.cyan);
            }

            if (SafeZoneBottom && drawChange)
            {
                Vector3[] points = new Vector3[2] { 
                    (endPosition - ((perpdirection * SafeZoneSize))), 
                    (endPosition + ((perpdirection * SafeZoneSize))) 
                };

                SafeZoneBottom_VectorObjectExtend.SetLine(points, width, Color.cyan);
            }

            // The zoom flag is cleared only after a redraw has used it.
            if (drawChange)
            {
                safeZoneWidthChanged = false;
            }

            SZCorner1 = SafeZoneCorner1;
            SZCorner2 = SafeZoneCorner2;
        }

        private VectorLine tuRect;

        /// <summary>
        /// The four corners of the last drawn trackup box, used to skip redraws when the airplane
        /// has not moved.
        /// </summary>
        private Vector3 previousTopLeft;
        private Vector3 previousTopRight;
        private Vector3 previousBottomLeft;
        private Vector3 previousBottomRight;
        private bool previousIsTakePicture;

        /// <summary>
        /// Builds the trackup box around the airplane, raised by BoxHeightOffset. PhotoWidth spans
        /// the airplane's right axis and PhotoHeight its forward axis. Example: airplane at the
        /// origin facing +Z, PhotoWidth 4, PhotoHeight 2 gives topLeft (-2,h,1), topRight (2,h,1),
        /// bottomLeft (-2,h,-1) and bottomRight (2,h,-1).
        /// </summary>
        private void UpdateTrackupRect()
        {
            Vector3 airplanePosition = new Vector3(ConfigurationFilesLoader.AirplaneController_Instance.transform.position.x,
                ConfigurationFilesLoader.AirplaneController_Instance.transform.position.y + BoxHeightOffset,
                ConfigurationFilesLoader.AirplaneController_Instance.transform.position.z);

            Vector3 direction = ConfigurationFilesLoader.AirplaneController_Instance.MyTransform.forward;
            Vector3 perpdirection = ConfigurationFilesLoader.AirplaneController_Instance.MyTransform.right;
            bool drawChange;

            float TrackupBoxWidth = PhotoWidth;
            float TrackupBoxLength = PhotoHeight;

            float halfTrackupBoxWidth = TrackupBoxWidth * 0.5f;
            float halfTrackupBoxLength = TrackupBoxLength * 0.5f;

            Vector3 topLeft = airplanePosition - (perpdirection * halfTrackupBoxWidth) + (direction * halfTrackupBoxLength);
            Vector3 topRight = airplanePosition + (perpdirection * halfTrackupBoxWidth) + (direction * halfTrackupBoxLength);
            Vector3 bottomLeft = airplanePosition - (perpdirection * halfTrackupBoxWidth) - (direction * halfTrackupBoxLength);
            Vector3 bottomRight = airplanePosition + (perpdirection * halfTrackupBoxWidth) - (direction * halfTrackupBoxLength);

            // An active picture flag forces a redraw every frame, so the red highlight in
            // SetTrackupBoxLine stays applied while it is set.
            if (
                !previousTopLeft.Equals(topLeft)
                || !previousTopRight.Equals(topRight)
                || !previousBottomLeft.Equals(bottomLeft)
                || !previousBottomRight.Equals(bottomRight)
                || isTakePicture
            )
            {
                drawChange = true;
                previousTopLeft = topLeft;
                previousTopRight = topRight;
                previousBottomLeft = bottomLeft;
                previousBottomRight = bottomRight;
                previousIsTakePicture = isTakePicture;
            }
            else
            {
                drawChange = false;
            }

            if (trackupBoxWidthChanged || drawChange)
            {
                // Each edge object gets one segment: topLeft–topRight, topLeft–bottomLeft,
                // bottomLeft–bottomRight, and topRight–bottomRight.
                SetTrackupBoxLine(TrackupBoxLeft_VectorObjectExtend, topLeft, topRight);
                SetTrackupBoxLine(TrackupBoxRight_VectorObjectExtend, topLeft, bottomLeft);
                SetTrackupBoxLine(TrackupBoxTop_VectorObjectExtend, bottomLeft, bottomRight);
                SetTrackupBoxLine(TrackupBoxBottom_VectorObjectExtend, topRight, bottomRight);
            }
        }
        
        /// <summary>
        /// Both flags are cleared in Start and raised by UpdateBasedOnCameraZoom whenever the
        /// camera state changes.
        /// </summary>
        private bool trackupBoxWidthChanged;
        private bool safeZoneWidthChanged;

        #endregion LateUpdating

        #region Methods


        /// <summary>
        /// Chooses the panel offset and scaler. Online modes 4 to 6 derive the offset from
        /// OnLineDistance, and other modes use the fixed offline offset. Example with
        /// OnLineDistance 4: a photo spacing of 0.5 gives 4 × 0.5 × 0.1 = 0.2, and a spacing of 2
        /// gives 2.
        /// </summary>
        private void UpdateTrackupPanel()
        {
            Vector3 airplanePosition = ConfigurationFilesLoader.AirplaneController_Instance.MyTransform.position;

            if (TVMode == 4 || TVMode == 5 || TVMode == 6)
            {
                if (SelectedPhotoSpacing < 1f)
                {
                    OnLinePanelOffset = (OnLineDistance * 0.5f) * 0.10f;
                }
                else
                { 
                    OnLinePanelOffset = OnLineDistance * 0.5f;
                }

                if (!ThirdPersonButtonScript.IsThirdPerson)
                {
                    TrackupPanelOffset = OnLinePanelOffset;
                    TrackupPanelScaler = OnLinePanelScaler;
                }
                else
                {
                    TrackupPanelOffset = ThirdPersonPanelOffset;
                    TrackupPanelScaler = ThirdPersonPanelScaler;
                }
            }
            else
            {
                TrackupPanelOffset = OffLinePanelOffset;
            }
        }
        /// <summary>
        /// Reports whether the selected strip's photo lines are all drawn, and switches them on as
        /// a side effect. With the old strip displayers it also re-activates the strip's fly line.
        /// With the old tick displayers it reports true right away.
        /// </summary>
        private bool GetIsDrawn()
        {
            FlyPlanStrip selectedStrip = ConfigurationFilesLoader.SnapShotInteraction_Instance.SelectedStrip;

            if (!ConfigurationFilesLoader.UseNewStripDisplayers)
            {
                if (!selectedStrip.FlyLine.active)
                {
                    selectedStrip.FlyLine.active = true;
                }
            }

            if (!ConfigurationFilesLoader.UseNewPhotoTickDisplayers)
            {
                return true;
            }
            
            // isDrawnCount counts only the lines this call switched on. Lines that were already
            // active or have no photoLine are not counted.
            int isDrawnCount = 0;

            if (isRefreshSelectedPhotos)
            {
                //preview on offline mode
                for (int i = selectedStrip.firstPhotoIndex; i < selectedStrip.lastPhotoIndex + 1; i++)
                {
                    if (ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions[i].photoLine != null)
                    {
                        if (!ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions[i].photoLine.active)
                        {
                            ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions[i].photoLine.active = true;
                            isDrawnCount++;
                        }
                    }
                }
                // Refreshing stops only in a call where the number of lines it activated equals
                // the strip's current photo count.
                if (isDrawnCount == selectedStrip.GetCurrentPhotoCount())
                {
                    isRefreshSelectedPhotos = false;
                }
            }

            return !isRefreshSelectedPhotos;
        }
        /// <summary>
        /// Styles the selected strip's photos for the online view in a single frame, and is the
        /// synchronous twin of UpdateOnlineViewCR. With photo ticks on it restyles each selected
        /// photo and updates or hides the X markers of updated photos. With ticks off it
        /// deactivates the selected photo lines.
        /// </summary>
        private void UpdateOnlineView()
        {
            Color color = Color.blue;
            int index = 0;

            if (ConfigurationFilesLoader.FlyPlanLoader_Instance.IsStartEndEnabled)
            {
                ConfigurationFilesLoader.FlyPlanLoader_Instance.EnableStarEndPoints(false);
            }

            // The first styling pass runs only when there are no temporary photos. It builds the
            // photo list if it is empty, and again under chaining.
            if (ConfigurationFilesLoader.FlyPlanLoader_Instance.TempPhotoParent.transform.childCount == 0)
            {
                if (SelectedPhotosList.Count == 0)
                {
                    SetTrackupSelectedPhotos();
                    IsSetTrackupPhotosList = true;
                }
                if(FlyPlanLoader.boolRecord.chaining)
                {
                    SetTrackupSelectedPhotos();
                }

                // Each photo of the list is styled, alternating blue and orange.
                for (int i = 0; i < SelectedPhotosList.Count; i++)
                {
                    if (index % 2 == 0)
                    {
                        color = Color.blue;
                    }
                    else
                    {
                        color = custom_colors.ORANGE_1.GetColor32();
                    }

                    SelectedPhotosList[i].SetTrackUpView(PhotoScale, SelectedLineWidth, color);
                    index++;
                }
            }

            if (FlyPlanLoader.boolRecord.chaining)
            {
                IsSetTrackupPhotosList = true;
            }

            index = 0;

            SetSelectedStrip(true);

            if (FlyPlanLoader.boolRecord.photoTicksShow)
            {
                // The list is rebuilt when the flag is set or the selected strip changed since the
                // last build. SetTrackupSelectedPhotos records the new id.
                if (IsSetTrackupPhotosList || (SelectedID != ((int)ConfigurationFilesLoader.SnapShotInteraction_Instance.SelectedStrip.id)))
                {
                    SetTrackupSelectedPhotos();
                }

                // If the leg's planned-photo parent has no children, the cached photoLine
                // references are dropped before styling.
                if (ConfigurationFilesLoader.FlyPlanLoader_Instance.GetSubFlightPlanPlannedPhotosParent(
                    ConfigurationFilesLoader.SnapShotInteraction_Instance.SelectedStrip.legId
                ).childCount == 0)
                {
                    ResetSelectedPhotoList();
                }

                if (IsUpdateOnlinePhotos)
                {
                    for (int i = 0; i < SelectedPhotosList.Count; i++)
                    {
                        // Styling stops as soon as the camera controller leaves trackup mode, so a
                        // view exit in the middle of the loop leaves the rest untouched.
                        if (!ConfigurationFilesLoader.CameraController_Instance.IsTrackupMode)
                        {
                            break;
                        }


                        FlightPlanPhotoPosition photo = SelectedPhotosList[i];

                        // For multi-photo strips, a run with MSL data and use_photo_msl turned on
                        // makes every tick blue. Otherwise the colour alternates by position:
                        // index 0 blue, 1 orange, 2 blue. Single-photo strips style only index 1
                        // and switch the other ticks off.
                        if (!ConfigurationFilesLoader.SnapShotInteraction_Instance.SelectedStrip.isSinglePhotoStrip)
                        {
                            if (ConfigurationFilesLoader.FlyPlanLoader_Instance.selectedRun.hasMslData && ConfigurationFilesLoader.FlyPlanLoader_Instance.confNavRecord.use_photo_msl)
                            {
                                color = Color.blue;
                            }
                            else if (index % 2 == 0)
                            {   
                                color = Color.blue;
                            }
                            else
                            {
                                color = custom_colors.ORANGE_1.GetColor32();
                            }
                        }
                        else
                        {
                            if (index == 1)
                            {   
                                color = Color.blue;
                            }
                        }

                        if (!ThirdPersonButtonScript.IsThirdPerson)
                        {
                            if (!ConfigurationFilesLoader.SnapShotInteraction_Instance.SelectedStrip.isSinglePhotoStrip)
                            {   
                                photo.SetTrackUpView(PhotoScale, SelectedLineWidth, color);
                            }
                            else
                            {
                                if (index == 1)
                                {
                                    photo.SetTrackUpView(PhotoScale, SelectedLineWidth, color);
                                }
                                else
                                {
                                    photo.EnablePhotoTick(false);
                                }
                            }
                        }
                        else
                        {
                            // In third person the tick width is the horizontal distance from the
                            // camera to the photo, clamped. Example with min 1 and max 10: a
                            // distance of 25 gives 10, 0.4 gives 1, and 6 gives 6.
                            Vector3 cameraPosition = ConfigurationFilesLoader.CameraController_Instance.GetCameraPosition();
                            Vector3 photoPosition = photo.GetFlatPosition();

                            //find the plane
                            Vector3 planePosition = new Vector3(cameraPosition.x, photoPosition.y, cameraPosition.z);
                            float distance = UnityHelper.Distance(photoPosition, planePosition);

                            // Demo mode replaces the clamp bounds with the demo manager's values
                            // before each clamp.
                            if (ConfigurationFilesLoader.IsDemoMode)
                            {
                                TPPhotoLineWidthMin = ConfigurationFilesLoader.DemoManager_Instance.DemoTPLineWidthMin;
                                TPPhotoLineWidthMax = ConfigurationFilesLoader.DemoManager_Instance.DemoTPLineWidthMax;
                            }

                            float width = Mathf.Clamp(distance, TPPhotoLineWidthMin, TPPhotoLineWidthMax);

                            if (!ConfigurationFilesLoader.SnapShotInteraction_Instance.SelectedStrip.isSinglePhotoStrip)
                            {
                                photo.SetTrackUpView(PhotoScale, width, color);
                            }
                            else
                            {
                                if (index == 1)
                                {
                                    photo.SetTrackUpView(PhotoScale, width, color);
                                }
                                else
                                {
                                    photo.EnablePhotoTick(false);
                                }
                            }
                        }
                        index++;
                    }

                    // Updated photos from UpdateIndexMin onward are split by run. Photos whose
                    // takeRunIndex differs from TotalRuns have their X marker and box hidden, and
                    // photos from that run get their X line updated.
                    List<FlightPlanPhotoPosition> tmpupdated = ConfigurationFilesLoader.FlyPlanLoader_Instance.photoUpdatePositions;
                    for (int i = ConfigurationFilesLoader.FlyPlanLoader_Instance.UpdateIndexMin; i < tmpupdated.Count; i++)
                    {
                        if (!ConfigurationFilesLoader.CameraController_Instance.IsTrackupMode)
                        {
                            break;
                        }

                        FlightPlanPhotoPosition photo = tmpupdated[i];
                        if (photo.takeRunIndex != ConfigurationFilesLoader.Instance.TotalRuns)
                        {
                            photo.HideTrackupXPhotoPosition();
                            photo.HideUpdatedPhoto();
                        }
                        else
                        {
                            photo.UpdateTrackupPhotoXLine();
                        }
                    }
                }
            }
            else
            {
                // With photo ticks hidden, every listed photo that still has a line has it
                // deactivated instead of styled.
                foreach (FlightPlanPhotoPosition photo in SelectedPhotosList)
                {
                    if (photo.photoLine != null)
                    {
                        photo.photoLine.active = false;
                    }
                }
            }

            isOnlineViewSetup = true;
        }

        /// <summary>
        /// Does the same work as UpdateOnlineView spread across frames. It yields once after hiding
        /// the start and end points and once after each photo it styles or updates. The loops read
        /// SelectedPhotosList and its Count on every pass, so a list replaced between yields is
        /// picked up partway through. Unlike the synchronous version, it does not stop when trackup
        /// mode ends.
        /// </summary>
        private IEnumerator UpdateOnlineViewCR()
        {
            Color color = Color.blue;
            int index = 0;

            if (ConfigurationFilesLoader.FlyPlanLoader_Instance.IsStartEndEnabled)
            {
                ConfigurationFilesLoader.FlyPlanLoader_Instance.EnableStarEndPoints(false);
            }

            // Yields one frame before touching the photo list, so the start and end points are
            // already hidden when styling begins.
            yield return null;

            if (ConfigurationFilesLoader.FlyPlanLoader_Instance.TempPhotoParent.transform.childCount == 0)
            {
                if (SelectedPhotosList.Count == 0)
                {
                    SetTrackupSelectedPhotos();
                    IsSetTrackupPhotosList = true;
                }

                if (FlyPlanLoader.boolRecord.chaining)
                {
                    SetTrackupSelectedPhotos();
                }

                for (int i = 0; i < SelectedPhotosList.Count; i++)
                {
                    if (index % 2 == 0)
                    {
                        color = Color.blue;
                    }
                    else
                    {
                        color = custom_colors.ORANGE_1.GetColor32();
                    }

                    // Waits a frame before each photo in the first pass, so styling a long strip
                    // is spread over as many frames as there are photos.
                    yield return null;

                    SelectedPhotosList[i].SetTrackUpView(PhotoScale, SelectedLineWidth, color);
                    index++;
                }
            }

            if (FlyPlanLoader.boolRecord.chaining)
            {
                IsSetTrackupPhotosList = true;
            }

            index = 0;

            SetSelectedStrip(true);

            if (FlyPlanLoader.boolRecord.photoTicksShow)
            {
                if (IsSetTrackupPhotosList || (SelectedID != ((int)ConfigurationFilesLoader.SnapShotInteraction_Instance.SelectedStrip.id)))
                {
                    SetTrackupSelectedPhotos();
                }

                if (ConfigurationFilesLoader.FlyPlanLoader_Instance.GetSubFlightPlanPlannedPhotosParent(
                    ConfigurationFilesLoader.SnapShotInteraction_Instance.SelectedStrip.legId
                ).childCount == 0)
                {
                    ResetSelectedPhotoList();
                }

                if (IsUpdateOnlinePhotos)
                {
                    for (int i = 0; i < SelectedPhotosList.Count; i++)
                    {
                        FlightPlanPhotoPosition photo = SelectedPhotosList[i];

                        if (!ConfigurationFilesLoader.SnapShotInteraction_Instance.SelectedStrip.isSinglePhotoStrip)
                        {
                            if (ConfigurationFilesLoader.FlyPlanLoader_Instance.selectedRun.hasMslData && ConfigurationFilesLoader.FlyPlanLoader_Instance.confNavRecord.use_photo_msl)
                            {
                                color = Color.blue;
                            }
                            else if (index % 2 == 0)
                            {
                                color = Color.blue;
                            }
                            else
                            {
                                color = custom_colors.ORANGE_1.GetColor32();
                            }
                        }
                        else
                        {
                            if (index == 1)
                            {
                                color = Color.blue;
                            }
                        }

                        if (!ThirdPersonButtonScript.IsThirdPerson)
                        {
                            if (!ConfigurationFilesLoader.SnapShotInteraction_Instance.SelectedStrip.isSinglePhotoStrip)
                            {
                                photo.SetTrackUpView(PhotoScale, SelectedLineWidth, color);
                            }
                            else
                            {
                                if (index == 1)
                                {
                                    photo.SetTrackUpView(PhotoScale, SelectedLineWidth, color);
                                }
                                else
                                {
                                    photo.EnablePhotoTick(false);
                                }
                            }
                        }
                        else
                        {
                            
                            Vector3 cameraPosition = ConfigurationFilesLoader.CameraController_Instance.GetCameraPosition();
                            Vector3 photoPosition = photo.GetFlatPosition();

                            //find the plane
                            Vector3 planePosition = new Vector3(cameraPosition.x, photoPosition.y, cameraPosition.z);
                            float distance = UnityHelper.Distance(photoPosition, planePosition);

                            if (ConfigurationFilesLoader.IsDemoMode)
                            {
                                TPPhotoLineWidthMin = ConfigurationFilesLoader.DemoManager_Instance.DemoTPLineWidthMin;
                                TPPhotoLineWidthMax = ConfigurationFilesLoader.DemoManager_Instance.DemoTPLineWidthMax;
                            }

                            float width = Mathf.Clamp(distance, TPPhotoLineWidthMin, TPPhotoLineWidthMax);

                            if (!ConfigurationFilesLoader.SnapShotInteraction_Instance.SelectedStrip.isSinglePhotoStrip)
                            {
                                photo.SetTrackUpView(PhotoScale, width, color);
                            }
                            else
                            {
                                if (index == 1)
                                {
                                    photo.SetTrackUpView(PhotoScale, width, color);
                                }
                                else
                                {
                                    photo.EnablePhotoTick(false);
                                }
                            }
                        }

                        // Each styled photo costs one frame. A strip with 30 photos needs at least
                        // 30 frames for this loop alone.
                        yield return null;

                        index++;
                    }

                    List<FlightPlanPhotoPosition> tmpupdated = ConfigurationFilesLoader.FlyPlanLoader_Instance.photoUpdatePositions;
                    for (int i = ConfigurationFilesLoader.FlyPlanLoader_Instance.UpdateIndexMin; i < tmpupdated.Count; i++)
                    {
                        FlightPlanPhotoPosition photo = tmpupdated[i];
                        if (photo.takeRunIndex != ConfigurationFilesLoader.Instance.TotalRuns)
                        {
                            photo.HideTrackupXPhotoPosition();
                            photo.HideUpdatedPhoto();
                            yield return null;
                        }
                        else
                        {
                            photo.UpdateTrackupPhotoXLine();
                            yield return null;
                        }
                    }
                }
            }
            else
            {
                foreach (FlightPlanPhotoPosition photo in SelectedPhotosList)
                {
                    if (photo.photoLine != null)
                    {
                        photo.photoLine.active = false;
                    }
                }
            }

            isOnlineViewSetup = true;
        }

        private void CheckSelectedPhotoList()
        {
        }

        /// <summary>
        /// Only drops the photoLine references. The line objects are not deactivated, and later
        /// null checks skip these photos.
        /// </summary>
        private void ResetSelectedPhotoList()
        {
            foreach (FlightPlanPhotoPosition photo in SelectedPhotosList)
            {   
                photo.photoLine = null;
            }
        }

        /// <summary>
        /// Switches to the offline preview. It hides the start and end points and the selected
        /// strip, turns off the selected photos' lines, and draws only the first two photos from
        /// GetFirstLastPhotos in blue at the offline scale.
        /// </summary>
        private void UpdateOfflineView()
        {
            if (ConfigurationFilesLoader.FlyPlanLoader_Instance.IsStartEndEnabled)
            {
                ConfigurationFilesLoader.FlyPlanLoader_Instance.EnableStarEndPoints(false);
            }

            Color color = Color.blue;

            SetSelectedStrip(false);

            foreach (FlightPlanPhotoPosition photo in SelectedPhotosList)
            {
                if (photo.photoLine != null)
                {
                    photo.photoLine.active = false;
                }
            }

            List<FlightPlanPhotoPosition> preview_offline = ConfigurationFilesLoader.SnapShotInteraction_Instance.GetFirstLastPhotos();

            if (preview_offline.Count > 0)
            {
                // Elements 0 and 1 are both read whenever the list is not empty.
                preview_offline[0].SetTrackUpView(PhotoScalerOffLine, PhotoLineWidthScale, color);
                preview_offline[1].SetTrackUpView(PhotoScalerOffLine, PhotoLineWidthScale, color);
            }

            isOnlineViewSetup = true;
        }

        #endregion Methods

        #region Setting Methods

        /// <summary>
        /// Rebuilds SelectedPhotosList from the interaction script and records the strip id. It
        /// also restarts GetIsDrawn's line refresh. The list is reversed in place when the start
        /// point is not selected, matching the reversed LineDirection used for the markers.
        /// </summary>
        public void SetTrackupSelectedPhotos()
        {
            isRefreshSelectedPhotos = true;
            SelectedID = ((int)ConfigurationFilesLoader.SnapShotInteraction_Instance.SelectedStrip.id);
            SelectedPhotosList = ConfigurationFilesLoader.SnapShotInteraction_Instance.GetSelectedPhotos();
            
            if (!ConfigurationFilesLoader.SnapShotInteraction_Instance.IsStartPointSelected)
            {
                SelectedPhotosList.Reverse();
            }
        }
        private void SetTrackupCameraSettings(float distance, float offset)
        {
            ConfigurationFilesLoader.CameraController_Instance.SetCameraDistance(distance);
        }
     

        private void SetSelectedStrip(bool enable)
        {
            ConfigurationFilesLoader.FlyPlanLoader_Instance.EnableSelectedStrip(enable);
        }

        private void SetTrackupMarkers(bool enabled)
        {
            TrackupMarker1.SetActive(enabled);
            TrackupMarker2.SetActive(enabled);
            TrackupMarker3.SetActive(enabled);
        }

        private void SetStartAndEndLines(bool enabled)
        {
            TrackupStartVectorLine.active = enabled;
            TrackupEndVectorLine.active = enabled;
        }

        private void SetZone(GameObject zone, bool isOn)
        {   isOn=false;
            zone.transform.FindChild("Left").transform.FindChild("Start").GetComponent<MeshRenderer>().enabled = isOn;
            zone.transform.FindChild("Left").transform.FindChild("End").GetComponent<MeshRenderer>().enabled = isOn;
            zone.transform.FindChild("Left").transform.FindChild("Side").GetComponent<MeshRenderer>().enabled = isOn;
            zone.transform.FindChild("Right").transform.FindChild("Start").GetComponent<MeshRenderer>().enabled = isOn;
            zone.transform.FindChild("Right").transform.FindChild("End").GetComponent<MeshRenderer>().enabled = isOn;
            zone.transform.FindChild("Right").transform.FindChild("Side").GetComponent<MeshRenderer>().enabled = isOn;
        }

        /// <summary>
        /// Sets the line's active state, material colour, width and points without calling Draw3D,
        /// so the change appears only on the line's next draw.
        /// </summary>
        private void SetSafeZoneLine(VectorLine szLine, float lineWidth, Vector3[] points, Color color)
        {
            szLine.active = true;
            szLine.vectorObject.GetComponent<Renderer>().material.color = color;
            szLine.lineWidth = lineWidth;
            szLine.points3 = points;
        }

        /// <summary>
        /// Gray at TrackupBoxLineWidth by default, or TPLineWidthScale in third person. An active
        /// picture turns the edge red at width 0.5, whether or not third person is on.
        /// </summary>
        private void SetTrackupBoxLine(VectorObjectExtend lineObject, Vector3 point1, Vector3 point2)
        {
            Color color = Color.gray;
            float width = TrackupBoxLineWidth;

            if (ThirdPersonButtonScript.IsThirdPerson)
            {
                width = TPLineWidthScale;
            }

            if (isTakePicture)
            {
                color = Color.red;
                width = 0.5f;
            }

            if (lineObject != null)
            {
                Vector3[] points = new Vector3[2] { point1, point2 };
                lineObject.SetLine(points, width, color);
            }
        }

        /// <summary>
        /// The null check covers calls made before Start has created the box parent.
        /// </summary>
        private void SetTrackupBoxActive(bool enable)
        {
            if (TrackupBoxParentObject != null)
            {
                TrackupBoxParentObject.SetActive(enable);
            }
        }

        private float getSafeZonScaleRatio()
        {
            return SelectedPhotoSpacing;
        }

        /// <summary>
        /// Shows or hides the four cyan safe-zone edges together through their shared parent.
        /// </summary>
        private void SetSafezone(bool enable)
        {
            if (SafeZoneParentObject != null)
            {
                SafeZoneParentObject.SetActive(enable);
            }
        }

        private void ScaleSafeZone()
        {
        }

        private void ScalePlannedPhotos()
        {
            // Example: a SafeZoneSize of 2 and a PhotoScaler of 0.5 give PhotoScale 1, applied
            // with PhotoLineWidthScale to every planned photo of the strip.
            PhotoScale = SafeZoneSize * PhotoScaler;

            // Up to and including lastPhotoIndex, as GetIsDrawn's loop.
            for (int i = ConfigurationFilesLoader.SnapShotInteraction_Instance.SelectedStrip.firstPhotoIndex; i <= ConfigurationFilesLoader.SnapShotInteraction_Instance.SelectedStrip.lastPhotoIndex; i++)
            {
                ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions[i].ScalePhotoPosition(PhotoScale, PhotoLineWidthScale);
            }
        }

        public void ScaleTrackUpPhotos()
        {
            float lineWidthScale = ConfigurationFilesLoader.TrackupView_Instance.TakenLineWidthScale;

            // SafeZoneSize is floored at 0.25 before scaling. Example with TakenPhotoScaler 0.125:
            // a size of 0.1 gives 0.03125, and a size of 2 gives 0.25.
            if (SafeZoneSize < 0.25f)
            {
                TakenPhotoScale = 0.25f * TakenPhotoScaler;
            }
            else
            {
                TakenPhotoScale = SafeZoneSize * TakenPhotoScaler;
            }

            List<FlightPlanPhotoPosition> trackupPhotos = GetTrackupPhotos();

            for (int i = 0; i < trackupPhotos.Count; i++)
            {
                trackupPhotos[i].ScaleTrackupPhotoPosition(TakenPhotoScale, lineWidthScale);
            }
        }
        
        /// <summary>
        /// Markers grow linearly with camera distance, so they stay about the same size on screen.
        /// Example: distance 100 × 0.05 gives a uniform scale of 5.
        /// </summary>
        private void ScaleTrackupMarkers()
        {
            float scale = 1;
            if (!ThirdPersonButtonScript.IsThirdPerson)
            {
                scale = cameraDistance * MarkerScaler;
            }
            else
            {
                scale = cameraDistance*TPMarkeScaler;
            }

            TrackupMarker1.transform.localScale = new Vector3(scale, scale, scale);
            TrackupMarker2.transform.localScale = new Vector3(scale, scale, scale);
            TrackupMarker3.transform.localScale = new Vector3(scale, scale, scale);
        }

        private void TurnOffStrips()
        {
            ConfigurationFilesLoader.FlyPlanLoader_Instance.EnableStrips(false);
        }
        /// <summary>
        /// Hides every kind of planned, taken and updated photo overlay, plus the lidar lines and
        /// temporary photos, before the trackup overlays are drawn.
        /// </summary>
        private void TurnOffPhotos()
        {
            ConfigurationFilesLoader.FlyPlanLoader_Instance.EnablePlannedPhotoTicks(false);
            ConfigurationFilesLoader.FlyPlanLoader_Instance.EnableTakenPhotoBoxes(false);
            ConfigurationFilesLoader.FlyPlanLoader_Instance.EnableUpdatedPhotoBoxes(false);
            ConfigurationFilesLoader.FlyPlanLoader_Instance.EnableUpdatedPhotoXs(false);
            ConfigurationFilesLoader.FlyPlanLoader_Instance.EnableLidarLines(false);
            ConfigurationFilesLoader.FlyPlanLoader_Instance.DisableTempPhotos();
        }
        private void TurnOffTrackUpPhotos()
        {
            ConfigurationFilesLoader.FlyPlanLoader_Instance.EnableTrackupPhotos(false);
        }

        /// <summary>
        /// Toggles every child of the third-person panel through NGUITools, leaving the panel
        /// object itself as it is.
        /// </summary>
        private void EnableThirdPersonInfo(bool enable)
        {
            NGUITools.SetActiveChildren(ThirdPersonPanel, enable);
        }
        public void SetTrackupPanelScale(float scale)
        {
            int totalcharacternum = ThirdRunDistanceLabel.text.Length + ThirdTimeLabel.text.Length;

            if (ThirdPersonButtonScript.IsThirdPerson && totalcharacternum>15)
            {
                scale -=0.25f*scale; 
            }

        }
        /// <summary>
        /// Entry point into the trackup view. It resets the online setup flag and the LateUpdate
        /// mode memory, and switches the airplane and camera controller to trackup. It then puts
        /// the camera on the airplane at the given distance and targets it. EnterTrackUpView turns
        /// the per-frame logic on before the flight plan is refreshed for the view.
        /// </summary>
        public void SetTrackupCamera(float distance)
        {
            isOnlineViewSetup = false;
            prevtrackupViewMode = -1;
            
            ConfigurationFilesLoader.AirplaneController_Instance.SetTrackupObject();
            ConfigurationFilesLoader.CameraController_Instance.SetTrackupCamera();

            ConfigurationFilesLoader.CameraController_Instance.SetCameraPosition(
                ConfigurationFilesLoader.AirplaneController_Instance.MyTransform.position
            );
            ConfigurationFilesLoader.CameraController_Instance.SetCameraDistance(distance);
            ConfigurationFilesLoader.CameraController_Instance.SetCameraTarget(ConfigurationFilesLoader.AirplaneController_Instance.MyTransform);

            EnterTrackUpView();
            
            ConfigurationFilesLoader.FlyPlanLoader_Instance.UpdateTrackupviewFlightPlan();
        }

        /// <summary>
        /// Setting TrackUpMode turns on Update's per-frame trackup block from the next frame.
        /// </summary>
        private void EnterTrackUpView()
        {
            TrackUpMode = true;
            EnableThirdPersonInfo(true);
            RenderTrackupView();
            CameraOffset = OnLineCamOffset;
        }

        /// <summary>
        /// Switches the camera to the third-person trackup camera aimed at the airplane's focus
        /// transform. Example: OnLineDistance 4, SelectedPhotoSpacing 2 and ThirdDistanceScaler 25
        /// give 50 and then a ThirdViewDistance of 200. The camera is set to -200 here, while
        /// UpdateViewMode later sets +200 in modes 5 and 6.
        /// </summary>
        public void EnterThirdPerson()
        {
            isOnlineViewSetup = false;
            ConfigurationFilesLoader.CameraController_Instance.SetTrackupTPCamera();

            ConfigurationFilesLoader.CameraController_Instance.SetCameraPosition(
                ConfigurationFilesLoader.AirplaneController_Instance.MyTransform.position
            );

            ConfigurationFilesLoader.CameraController_Instance.SetCameraTarget(ConfigurationFilesLoader.AirplaneController_Instance.FocusTransform);

            float dScaler = (SelectedPhotoSpacing * ThirdDistanceScaler);

            ThirdViewDistance = OnLineDistance * dScaler;
            ConfigurationFilesLoader.CameraController_Instance.SetCameraDistance(-ThirdViewDistance);

            EnableThirdPersonInfo(true);

            RenderTrackupView();           
            CameraOffset = 0f;
        }

        /// <summary>
        /// Caches the selected strip's length, photo count and spacing, then replaces the normal
        /// flight plan display with the trackup overlays. Background lines are shown only when the
        /// first one is marked for trackup, and the method ends by scaling the flight plan and
        /// flagging the photo Xs for update.
        /// </summary>
        private void RenderTrackupView()
        {
            //Selected Line
            SelectedLineLength = ConfigurationFilesLoader.SnapShotInteraction_Instance.SelectedStrip.GetFlatCurrentLength();
            SelectedPhotoCount = ConfigurationFilesLoader.SnapShotInteraction_Instance.SelectedStrip.GetCurrentPhotoCount();
            SelectedPhotoSpacing = ConfigurationFilesLoader.SnapShotInteraction_Instance.SelectedStrip.GetCurrentPhotoSpacing();

            TurnOffStrips();
            TurnOffPhotos();
                        
            SetStartAndEndLines(true);

            SetTrackupMarkers(true);

            SetSafezone(true);
            EnabelSafeZone(true);
            
            ConfigurationFilesLoader.FlyPlanLoader_Instance.EnableStripSeqNumbers(false);
            ConfigurationFilesLoader.FlyPlanLoader_Instance.EnableStripNumbers(false);
            ConfigurationFilesLoader.FlyPlanLoader_Instance.EnableStarEndPoints(false);
           
            // The Count check keeps the first-element lookup from running on an empty list; with
            // no background lines they are disabled.
            if (ConfigurationFilesLoader.BackgroundLoader_Instance.lines.Count > 0 && ConfigurationFilesLoader.BackgroundLoader_Instance.lines[0].showInTrackup)
            {
                ConfigurationFilesLoader.FlyPlanLoader_Instance.EnableBackgroundLines(true);
            }
            else
            {
                ConfigurationFilesLoader.FlyPlanLoader_Instance.EnableBackgroundLines(false);
            }

            ConfigurationFilesLoader.BackgroundLoader_Instance.DelayUpdateBackgroundLines(0.25f);

            if (!ConfigurationFilesLoader.IsDemoMode && FlyPlanLoader.boolRecord.StripSegmentPlan)
            {
                ConfigurationFilesLoader.FlyPlanLoader_Instance.DelayTrackupBackgroundUpdate(0.25f);
            }

            DrawTrackupPhotos();
            ConfigurationFilesLoader.FlyPlanLoader_Instance.EnableTempPhotos();

            ConfigurationFilesLoader.ObjectScaler_Instance.ScaleFlightPlan();

            IsUpdateHidePhotoXs = true;
        }

        /// <summary>
        /// Undoes RenderTrackupView. Clearing TrackUpMode stops the per-frame block, and clearing
        /// newMarkerPos stops UpdateTrackupMarkers from showing the markers again. Strips, numbers,
        /// start and end points and background lines are restored, and a delayed redraw runs as a
        /// coroutine on this component.
        /// </summary>
        public void ExitTrackUpView()
        {
            EnableThirdPersonInfo(false);
            
            ConfigurationFilesLoader.AirplaneController_Instance.SetNormalColor();

            TrackUpMode = false;

            SetStartAndEndLines(false);
            SetTrackupMarkers(false);
            ConfigurationFilesLoader.TrackupView_Instance.newMarkerPos = false;
            SetTrackupBoxActive(false);

            SetSafezone(false);
            EnabelSafeZone(false);

            SetStripsAndPhotosNormalView();

            ConfigurationFilesLoader.FlyPlanLoader_Instance.EnableStripNumbers(true);
            ConfigurationFilesLoader.FlyPlanLoader_Instance.EnableStrips(true);
            ConfigurationFilesLoader.FlyPlanLoader_Instance.EnableStarEndPoints(true);
            ConfigurationFilesLoader.FlyPlanLoader_Instance.EnableBackgroundLines(true);

            ConfigurationFilesLoader.FlyPlanLoader_Instance.DisableTempPhotos();

            if (!ConfigurationFilesLoader.IsDemoMode && FlyPlanLoader.boolRecord.StripSegmentPlan)
            {
                ConfigurationFilesLoader.FlyPlanLoader_Instance.HideTrackupBackgrounds();
            }

            TurnOffTrackUpPhotos();

            ConfigurationFilesLoader.ObjectScaler_Instance.ScaleFlightPlan();

            StartCoroutine(ConfigurationFilesLoader.ObjectScaler_Instance.DelayForceRedraw(0.25f));
        }

        /// <summary>
        /// Displays an X marker for each photo in the list returned by GetTrackupPhotos.
        /// </summary>
        private void DrawTrackupPhotos()
        {
            List<FlightPlanPhotoPosition> trackupPhotos = GetTrackupPhotos();

            for (int i = 0; i < trackupPhotos.Count; i++)
            {
                FlightPlanPhotoPosition photo = trackupPhotos[i];
                photo.DisplayTrackupXPhotoPosition();
            }
        }

        /// <summary>
        /// A linear search, by equality, through the list GetTrackupPhotos returns.
        /// </summary>
        public bool IsCurrentRunPhoto(FlightPlanPhotoPosition photo)
        {
            List<FlightPlanPhotoPosition> trackupPhotos = GetTrackupPhotos();

            for (int i = 0; i < trackupPhotos.Count; i++)
            {
                FlightPlanPhotoPosition trackupPhoto = trackupPhotos[i];

                if (photo == trackupPhoto)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the whole update list. The trimmed copy built below is not what gets returned.
        /// </summary>
        public List<FlightPlanPhotoPosition> GetTrackupPhotos()
        {
            List<FlightPlanPhotoPosition> tmupdate = ConfigurationFilesLoader.FlyPlanLoader_Instance.photoUpdatePositions;
            List<FlightPlanPhotoPosition> ret = new List<FlightPlanPhotoPosition>(tmupdate.Count);

            int i = ConfigurationFilesLoader.FlyPlanLoader_Instance.UpdateIndexMin;

            if (i > 0)
            {
                i--;
            }

            if (
                tmupdate.Count != 0 
                && tmupdate[tmupdate.Count - 1].updateStatus == FlightPlanPhotoPosition.UpdateStatus.Current
            )
            {   
                ret.Add(tmupdate[tmupdate.Count - 1]);
            }

            return tmupdate;
        }

        /// <summary>
        /// Resets every strip and every photo position to the normal view with the loader's
        /// PhotoLineWidth, not only the selected strip.
        /// </summary>
        private void SetStripsAndPhotosNormalView()
        {
            foreach (var theStrip in ConfigurationFilesLoader.FlyPlanLoader_Instance.strips)
            {
                theStrip.SetNormalView(ConfigurationFilesLoader.FlyPlanLoader_Instance.PhotoLineWidth);
            }

            for (int i = 0; i < ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions.Count; i++)
            {
                var thePhotoScript = ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions[i];

                thePhotoScript.SetNormalView(ConfigurationFilesLoader.FlyPlanLoader_Instance.PhotoLineWidth);
            }
        }

        /// <summary>
        /// Walks every object tagged SafeZone. When enabling, SetZone receives true only for the
        /// object named "Safe Zone " followed by the selected strip's id, and false for all others.
        /// When disabling, every object receives false.
        /// </summary>
        private void EnabelSafeZone(bool enable)
        {
            GameObject[] szObjects = GameObject.FindGameObjectsWithTag("SafeZone");
            foreach (GameObject szObject in szObjects)
            {
                if (enable)
                {
                    if (!szObject.name.Equals("Safe Zone " + ((int)ConfigurationFilesLoader.SnapShotInteraction_Instance.SelectedStrip.id)))
                    {
                        SetZone(szObject, false);
                    }
                    else
                    {
                        SetZone(szObject, true);
                    }
                }
                else
                {
                    SetZone(szObject, enable);
                }
            }
        }

        #endregion Setting Methods
    }
}
