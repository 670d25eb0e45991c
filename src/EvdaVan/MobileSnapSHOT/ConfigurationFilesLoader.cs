/*
 * Finds or creates every scene component the mobile client needs and publishes each one through a
 * public static field, so other scripts can reach them without searching the scene. Awake runs
 * Init, which looks objects up by name or builds new ones, then either connects to the server or,
 * in demo mode, hands control to the demo manager. Start applies the text settings for the current
 * display mode and lays out the panels for the closest matching screen resolution. Each frame,
 * Update shows any queued message, recentres the camera once and saves the demo files once.
 * LoadConfigurationFiles, which nothing in this class calls, reads the flight-plan, background,
 * airspace and other data files, and OnGUI shows a build-compatibility notice until the user taps
 * it.
 */
namespace EvdaVan.MobileSnapSHOT
{
    using System;
    using System.Threading;
    using UnityEngine;
    using UnityEngine.SceneManagement;

    /// <summary>
    /// Scene bootstrapper whose static fields act as a shared registry. They stay set for the life
    /// of the app domain, and each call to Awake overwrites them, so Instance and the registry
    /// always refer to the object that ran Awake most recently.
    /// </summary>
    public class ConfigurationFilesLoader : MonoBehaviour
    {
        /// <summary>
        /// Private and true by default. Only LoadConfigurationFiles reads it, where it decides
        /// whether the files are first fetched over TCP.
        /// </summary>
        private bool getConfigurationFilesFromSnapShot_static = true;
        /// <summary>
        /// Defaults to false, so LoadConfigurationFiles skips airspaces unless the serialized value
        /// is switched on in the scene.
        /// </summary>
        public bool loadAirspaces_static;
        /// <summary>
        /// True by default. When false, LoadConfigurationFiles leaves BackgroundLoader untouched.
        /// </summary>
        public bool loadBackgeround_static = true;
        public bool loadDemData_static;
        /// <summary>
        /// True by default. When false, LoadConfigurationFiles skips loading VOR positions.
        /// </summary>
        public bool loadVorPosition_static = true;
        /// <summary>
        /// Set in Awake before Init runs, so components that Init touches can already reach this
        /// object through it.
        /// </summary>
        public static ConfigurationFilesLoader Instance;
        public static bool runInsideEditor;
        /// <summary>
        /// This field and the other network statics, plus FerryPlanLoader, BuildRequirement,
        /// FeatureLoader, OffTrackLimitDisplayer and DriftAngleDisplayer, are only looked up when
        /// IsDemoMode is false. In demo mode they keep whatever value they had before.
        /// </summary>
        public static TcpFileRequester TcpFileRequester_Instance;
        public static TcpInteraction TcpInteraction_Instance;
        public static UdpPacketProcessor UdpPacketProcessor_Instance;
        public static BuildRequirement BuildRequirement_Instance;
        /// <summary>
        /// InitializeNetworkConnections clears it first and sets it only from the server build
        /// check. OnGUI keeps showing the notice while it is false.
        /// </summary>
        public bool buildCompatable;
        /// <summary>
        /// Filled through the out parameter of the build check. If it is still empty when the
        /// notice is drawn, acknowledgeClientIncompatibleDialogue stores a default text in it.
        /// </summary>
        public string buildMessage;
        /// <summary>
        /// Becomes true on the frame the notice button is clicked, and from then on OnGUI stops
        /// drawing the notice.
        /// </summary>
        public bool buildMessageAcknowledged;
        public static FeatureLoader FeatureLoader_Instance;
        public static FlyPlanLoader FlyPlanLoader_Instance;
        public static ConfDisp ConfDisp_Instance;
        public static BoundingBox BoundingBox_Instance;
        public static FerryPlanLoader FerryPlanLoader_Instance;
        public static BackgroundLoader BackgroundLoader_Instance;
        public static MmHeightMapLoader MmHeightMapLoader_Instance;
        public static OffTrackLimitDisplayer OffTrackLimitDisplayer_Instance;
        public static MslTrianglesDisplayer MslTrianglesDisplayer_Instance;
        public static AltitudeDeviationDisplayer AltitudeDeviationDisplayer_Instance;
        public static CourseDeviationDisplayer CourseDeviationDisplayer_Instance;
        public static CrossTrackDeviationDisplayer CrossTrackDeviationDisplayer_Instance;
        public static AirspacesLoader AirspaceLoader_Instance;
        public static SnapShotInteraction SnapShotInteraction_Instance;
        public static AirplaneControllerScript AirplaneController_Instance;
        public static AirplaneDisplayer AirplaneDisplayer_Instance;
        public static TurnRadiusScript TurnRadidus_Instance;
        public static DriftAngleDisplayer DriftAngleDisplayer_Instance;
        public static CameraControllerScript CameraController_Instance;
        public static OverviewScript Overview_Instance;
        public static TrackUpViewScript TrackupView_Instance;
        public static CameraTransitionScript CameraTransition_Instance;
        public static ToolBar1 ToolBar_Instance;
        public static SnapShotPanelManagerScript SnapShotPanelManager_Instance;
        public static SnapShotStaticPanelScript SnapShotStaticPanel_Instance;
        public static SnapShotButtonScript SnapShotButtonPanel_Instance;
        public static StatusPanelScript StatusPanel_Instance;
        public static GagePanelScript GagePanel_Instance;
        public static SimulatorPanelScript SimulatorPanel_Instance;
        public static ObjectScaleScript ObjectScaler_Instance;
        public static VorManagerScript VorManager_Instance;
        public static MessagePanelScript MessagePanel_Instance;
        public static NavigationPanelScript NavigationPanel_Instance;
        public static PhotoPanelScript PhotoPanel_Instance;
        public static VorWaypointTextsDisplayer VorWaypointTexts_Instance;
        public static EndPointTriangleCreator EndPointTriangleCreator_Instance;
        public GameObject RestartPanel;
        public static MslSmallPlanePanelScript MslSmallPlanePanel_Instance;
        public static MslSideProfilePanelScript MslSideProfilePanelScript_Instance;
        public static MslLinesScript MslLinesScript_Instance;
        /// <summary>
        /// These private flags only become true when Init assigns them, just before the matching
        /// check. As written, the displayers created there therefore stay active. Read-only static
        /// properties at the end of the class expose them.
        /// </summary>
        private static bool useNewStripDisplayers;
        private static bool useNewStripEndTriangleDisplayers;
        private static bool useNewSingleShotPhotoDisplayers;
        private static bool useNewOverviewPhotoTriggerDisplayer;
        private static bool useNewRunSelectScript;
        public static OverviewStripDisplayer OverviewStripDisplayer_Instance;
        public static OverviewStripEndpointDisplayer OverviewStripEndpointDisplayer_Instance;
        public static RunAdjustScript RunAdjustScript_Instance;
        public static OverviewSingleShotPhotoDisplayer OverviewSingleShotPhotoDisplayer_Instance;
        public static OverviewPhotoTriggerDisplayer OverviewPhotoTriggerDisplayer_Instance;
        public static RunSelectScript RunSelectScript_Instance;
        public static RunSequenceScript RunSequenceScript_Instance;
        private static bool useNewPhotoTickDisplayers;
        public static OverviewPhotoTickDisplayer OverviewPhotoTickDisplayer_Instance;
        public static TrackupPhotoTickDisplayer TrackupPhotoTickDisplayer_Instance;
        /// <summary>
        /// Captured in Awake so that other code can compare Thread.CurrentThread against the Unity
        /// main thread.
        /// </summary>
        public static Thread mainGuiThread = null;
        /// <summary>
        /// Update sets this on every frame, so it reads false until the first Update after Awake.
        /// </summary>
        private static bool snapShotSceneLoaded;
        private string PanelSettingString;
        /// <summary>
        /// Init sets it once InitializeNetworkConnections has been called in non-demo mode.
        /// </summary>
        public static bool HasConnected = false;
        /// <summary>
        /// Chooses which settings resource LoadMobileSettings reads. Any mode not listed there
        /// falls back to the pilot file.
        /// </summary>
        public mobile_display_modes DisplayMode;
        /// <summary>
        /// Delay in seconds, counted from Start, before Update recentres the camera.
        /// </summary>
        private float resetCameraTimer = 0.25f;
        /// <summary>
        /// Written by SetResolutionSetting together with currentPanelSetting, so both always name
        /// the same size class.
        /// </summary>
        public ScreenSettings CurrentScreenSetting;
        /// <summary>
        /// Only IncrementTotalsRuns and IncrementTotalAborts change these two counters. Read-only
        /// properties expose them.
        /// </summary>
        private int totalRuns;
        private int totalAborts;
        private bool isRunTried;
        /// <summary>
        /// Time.time recorded in Start. Update measures the camera-reset delay from this value.
        /// </summary>
        private float prevresetCameraTimer;
        /// <summary>
        /// Set once the camera has been recentred, which keeps the reset from running again.
        /// </summary>
        private bool isCameraReset;
        /// <summary>
        /// ResetMessageBox sets this flag and msgInfo, and Update then shows the message and clears
        /// the flag on its next frame.
        /// </summary>
        public bool isResetMessage;
        private MessageBoxInfo msgInfo;
        [SerializeField]
        private PanelConfigScript currentPanelSetting;
        public PanelConfigScript SmallScreenSettings;
        public PanelConfigScript MediumScreenSettings;
        public PanelConfigScript LargeScreenSettings;
        /// <summary>
        /// Candidate resolutions searched for the one nearest the screen. The medium and large
        /// lists only classify the chosen entry, and an entry found in neither is treated as small.
        /// </summary>
        public System.Collections.Generic.List<PanelResolutionScript> ResolutionSettingList;
        public System.Collections.Generic.List<PanelResolutionScript> MediumResolutionSettings;
        public System.Collections.Generic.List<PanelResolutionScript> LargeResolutionSettings;
        /// <summary>
        /// Read by Init during Awake, so it must be set before this component awakes to change
        /// which objects are looked up.
        /// </summary>
        public static bool IsDemoMode = false;
        public static DemoManagerScript DemoManager_Instance;
        public GameObject DemoManagerPrefab;
        public GameObject DemoAirplaneControllerPrefab;
        /// <summary>
        /// True by default, which makes the first Update save the demo flight-plan files once and
        /// then clear the flag.
        /// </summary>
        public bool SaveDemoFile = true;
        /// <summary>
        /// Set when RemoveCubesFromScene destroys at least one object.
        /// </summary>
        private bool isCubesRemoved;

        /// <summary>
        /// Each call creates a new root GameObject named objectName and adds a component of type T
        /// to it, so calling Init again creates duplicates instead of reusing objects. The
        /// component is fetched back with GetComponent rather than taken from AddComponent's return
        /// value.
        /// </summary>
        private T Add_Instance_Objects<T>(string objectName) where T: Component
        {
            GameObject child = new GameObject(objectName);
            child.AddComponent<T>();
            return child.GetComponent<T>();
        }

        /// <summary>
        /// Puts the device and runtime into a known state before anything else runs: plain log
        /// lines without stack traces, portrait orientation, the screen kept awake and the main
        /// thread recorded. It then publishes Instance and builds the registry through Init.
        /// </summary>
        private void Awake()
        {
            // Only messages of type Log lose their stack traces. Warnings and errors keep theirs.
            Application.SetStackTraceLogType(LogType.Log, StackTraceLogType.None);
            Debug.Log("ConfigurationFilesLoader.Awake (): SystemInfo.deviceName: " + SystemInfo.deviceName);
            Debug.Log("ConfigurationFilesLoader.Awake (): SystemInfo.deviceUniqueIdentifier: " + SystemInfo.deviceUniqueIdentifier);
            Screen.orientation = ScreenOrientation.Portrait;
            // -1 is Unity's SleepTimeout.NeverSleep value, which stops the screen from dimming or
            // locking. It is assigned again after Init.
            Screen.sleepTimeout = -1;
            mainGuiThread = Thread.CurrentThread;
            runInsideEditor = Application.isEditor;
            Debug.Log("ConfigurationFilesLoader.Awake()");
            Instance = this;
            this.Init();
            Screen.sleepTimeout = -1;
        }

        /// <summary>
        /// GameObject.Find only returns active objects. If a name below is missing or inactive,
        /// GetComponent is called on null, throws, and ends Init early, which leaves every later
        /// static unset. Lookups run in order, so an object that is needed must be active when the
        /// scene starts.
        /// </summary>
        public void Init()
        {
            if (!IsDemoMode)
            {
                TcpFileRequester_Instance = GameObject.Find("Tcp File Requester").GetComponent<TcpFileRequester>();
                TcpInteraction_Instance = GameObject.Find("Tcp Interaction").GetComponent<TcpInteraction>();
                UdpPacketProcessor_Instance = GameObject.Find("UdpPacketProcessor").GetComponent<UdpPacketProcessor>();
                FerryPlanLoader_Instance = GameObject.Find("Ferry Plan Loader").GetComponent<FerryPlanLoader>();
                BuildRequirement_Instance = GameObject.Find("Build Requirement").GetComponent<BuildRequirement>();
                FeatureLoader_Instance = GameObject.Find("Feature Loader").GetComponent<FeatureLoader>();
                OffTrackLimitDisplayer_Instance = GameObject.Find("Selected Run's Off Track Limit Displayer").GetComponent<OffTrackLimitDisplayer>();
                DriftAngleDisplayer_Instance = GameObject.Find("Drift Angle Displayer").GetComponent<DriftAngleDisplayer>();
            }
            FlyPlanLoader_Instance = GameObject.Find("Flyplan Loader").GetComponent<FlyPlanLoader>();
            // Initialised straight after the lookup, before any flight-plan file is loaded through
            // this loader.
            FlyPlanLoader_Instance.metaRecord.init();
            BackgroundLoader_Instance = GameObject.Find("Background Loader").GetComponent<BackgroundLoader>();
            // Built at runtime rather than found in the scene.
            MmHeightMapLoader_Instance = this.Add_Instance_Objects<MmHeightMapLoader>("MmHeightMap Loader");
            AirspaceLoader_Instance = GameObject.Find("AirspaceLoader").GetComponent<AirspacesLoader>();
            SnapShotInteraction_Instance = GameObject.Find("SnapShot Interaction").GetComponent<SnapShotInteraction>();
            AirplaneController_Instance = GameObject.Find("Airplane Controller").GetComponent<AirplaneControllerScript>();
            // The airplane controller object carries both the controller and the turn-radius
            // script. The camera controller object carries three view scripts.
            TurnRadidus_Instance = GameObject.Find("Airplane Controller").GetComponent<TurnRadiusScript>();
            CameraController_Instance = GameObject.Find("Camera Controller").GetComponent<CameraControllerScript>();
            Overview_Instance = GameObject.Find("Camera Controller").GetComponent<OverviewScript>();
            TrackupView_Instance = GameObject.Find("Camera Controller").GetComponent<TrackUpViewScript>();
            CameraTransition_Instance = GameObject.Find("Camera Transition Panel").GetComponent<CameraTransitionScript>();
            ToolBar_Instance = GameObject.Find("ToolBar").GetComponent<ToolBar1>();
            SnapShotPanelManager_Instance = GameObject.Find("Snap Shot Panel Manager").GetComponent<SnapShotPanelManagerScript>();
            SnapShotStaticPanel_Instance = GameObject.Find("Snap Shot Static Panel").GetComponent<SnapShotStaticPanelScript>();
            SnapShotButtonPanel_Instance = GameObject.Find("Snap Shot Button Panel").GetComponent<SnapShotButtonScript>();
            StatusPanel_Instance = GameObject.Find("Status Panel").GetComponent<StatusPanelScript>();
            GagePanel_Instance = GameObject.Find("Gage Clipped Panel").GetComponent<GagePanelScript>();
            SimulatorPanel_Instance = GameObject.Find("Simulator Panel").GetComponent<SimulatorPanelScript>();
            ObjectScaler_Instance = GameObject.Find("Object Scaler").GetComponent<ObjectScaleScript>();
            VorManager_Instance = GameObject.Find("VOR Manager").GetComponent<VorManagerScript>();
            // Detaching the VOR manager makes it a root object. From then on it no longer follows
            // the transform or the active state of its former parent.
            VorManager_Instance.transform.parent = null;
            if (!VorManager_Instance.gameObject.activeInHierarchy)
            {
                VorManager_Instance.gameObject.SetActive(true);
            }
            MessagePanel_Instance = GameObject.Find("Message Panel").GetComponent<MessagePanelScript>();
            NavigationPanel_Instance = GameObject.Find("Navigation Panel").GetComponent<NavigationPanelScript>();
            PhotoPanel_Instance = GameObject.Find("Photo Panel").GetComponent<PhotoPanelScript>();
            // Each flag is assigned just before the object it governs is created and checked.
            useNewStripDisplayers = true;
            useNewStripEndTriangleDisplayers = true;
            useNewSingleShotPhotoDisplayers = true;
            useNewOverviewPhotoTriggerDisplayer = true;
            useNewRunSelectScript = true;
            OverviewStripDisplayer_Instance = this.Add_Instance_Objects<OverviewStripDisplayer>("Overview Strip Displayer - new");
            OverviewStripEndpointDisplayer_Instance = this.Add_Instance_Objects<OverviewStripEndpointDisplayer>("Overview Strip Endpoint Triangle Displayer - new");
            RunAdjustScript_Instance = this.Add_Instance_Objects<RunAdjustScript>("Overview Strip Adjuster - new");
            OverviewSingleShotPhotoDisplayer_Instance = this.Add_Instance_Objects<OverviewSingleShotPhotoDisplayer>("Overview Single Shot Photo Displayer - new");
            OverviewPhotoTriggerDisplayer_Instance = this.Add_Instance_Objects<OverviewPhotoTriggerDisplayer>("Overview Photo Trigger Displayer - new");
            // When a flag is false, the matching object is still created and registered, but
            // deactivated. Callers can therefore still reach it through its static field.
            if (!UseNewStripDisplayers)
            {
                OverviewStripDisplayer_Instance.gameObject.SetActive(false);
            }
            // Endpoint triangles and run adjustment are switched off together by the same flag.
            if (!UseNewStripEndTriangleDisplayer)
            {
                OverviewStripEndpointDisplayer_Instance.gameObject.SetActive(false);
                RunAdjustScript_Instance.gameObject.SetActive(false);
            }
            if (!UseNewSingleShotPhotoDisplayers)
            {
                OverviewSingleShotPhotoDisplayer_Instance.gameObject.SetActive(false);
            }
            if (!UseNewOverviewPhotoTriggerDisplayer)
            {
                OverviewPhotoTriggerDisplayer_Instance.gameObject.SetActive(false);
            }
            // MSL, run-selection and airplane displayers are always created, whatever the flags
            // say.
            MslTrianglesDisplayer_Instance = this.Add_Instance_Objects<MslTrianglesDisplayer>("MSL Triangles Displayer");
            MslSmallPlanePanel_Instance = this.Add_Instance_Objects<MslSmallPlanePanelScript>("MSL Small Plane Panel");
            MslSideProfilePanelScript_Instance = this.Add_Instance_Objects<MslSideProfilePanelScript>("MSL Side Profile Panel Script");
            MslLinesScript_Instance = this.Add_Instance_Objects<MslLinesScript>("MSL Line Script");
            RunSelectScript_Instance = this.Add_Instance_Objects<RunSelectScript>("Run Select Script");
            RunSequenceScript_Instance = this.Add_Instance_Objects<RunSequenceScript>("Run Sequence Script");
            AirplaneDisplayer_Instance = this.Add_Instance_Objects<AirplaneDisplayer>("Airplane Displayer - new");
            useNewPhotoTickDisplayers = true;
            OverviewPhotoTickDisplayer_Instance = this.Add_Instance_Objects<OverviewPhotoTickDisplayer>("Overview Photo Ticks Displayer");
            TrackupPhotoTickDisplayer_Instance = this.Add_Instance_Objects<TrackupPhotoTickDisplayer>("Trackup Photo Ticks Displayer");
            // Both photo-tick displayers, overview and track-up, share one flag.
            if (!UseNewPhotoTickDisplayers)
            {
                OverviewPhotoTickDisplayer_Instance.gameObject.SetActive(false);
                TrackupPhotoTickDisplayer_Instance.gameObject.SetActive(false);
            }
            if (!UseNewRunSelectScript)
            {
                RunSelectScript_Instance.gameObject.SetActive(false);
            }
            CrossTrackDeviationDisplayer_Instance = this.Add_Instance_Objects<CrossTrackDeviationDisplayer>("Cross Track Deviation Displayer");
            AltitudeDeviationDisplayer_Instance = this.Add_Instance_Objects<AltitudeDeviationDisplayer>("Altitude Deviation Displayer");
            CourseDeviationDisplayer_Instance = this.Add_Instance_Objects<CourseDeviationDisplayer>("Course Deviation Displayer");
            // Same steps as Add_Instance_Objects, written out inline for these two objects.
            GameObject instanceObject = new GameObject("Vor Waypoint Texts Displayer");
            instanceObject.AddComponent<VorWaypointTextsDisplayer>();
            VorWaypointTexts_Instance = instanceObject.GetComponent<VorWaypointTextsDisplayer>();
            instanceObject = new GameObject("End Point Triangle Creator");
            instanceObject.AddComponent<EndPointTriangleCreator>();
            EndPointTriangleCreator_Instance = instanceObject.GetComponent<EndPointTriangleCreator>();
            // Only one of the two branches runs: the server connection or the demo manager.
            if (!IsDemoMode)
            {
                this.InitializeNetworkConnections();
                HasConnected = true;
            }
            else
            {
                // The Network object is turned off in demo scenes. A "Demo Manager" object must
                // exist, or its GetComponent below throws.
                GameObject networkObject = GameObject.Find("Network");
                if (networkObject != null)
                {
                    Debug.Log("Disable the (Network) GameObject in demo scene!");
                    networkObject.SetActive(false);
                }
                // Find only returns an active object, so the demo manager must be active in the
                // demo scene.
                GameObject demoManagerObject = GameObject.Find("Demo Manager");
                DemoManager_Instance = demoManagerObject.GetComponent<DemoManagerScript>();
                // Demo initialisation starts only after every registry field above has been
                // filled.
                DemoManager_Instance.InitDemoMode();
            }
        }

        /// <summary>
        /// Returns true only when every step inside the try completes. Any exception is logged and
        /// turns the result into false, which skips the remaining steps. All three connections are
        /// opened before the build check, and the build check happens before the flight-plan and
        /// panel-data requests and the feature-version test.
        /// </summary>
        public bool InitializeNetworkConnections()
        {
            Debug.Log("=========================== START A NEW SESSION ========================================");
            // Clears the run flag at the start of each session.
            GlobalVariables.runInProgress = false;
            FileLogger.outputDebugLog(string.Empty, false);
            Debug.Log("Initializing Network Connections ..........");
            bool connected = false;
            // Keeps the player updating while the app is not in focus.
            Application.runInBackground = true;
            // Cleared first, so an exception before the build check leaves the build marked
            // incompatible.
            this.buildCompatable = false;
            try
            {
                TcpFileRequester_Instance.connectToTcpServer();
                TcpInteraction_Instance.connectToTcpServer();
                UdpPacketProcessor_Instance.ConnectToServer();
                Debug.Log("Initializing Network Connections .......... Done");
                // If this call throws, buildCompatable keeps the false it was given above, and
                // buildMessage keeps its earlier value.
                this.buildCompatable = BuildRequirement_Instance.isBuildCompatibleWithServer(out this.buildMessage);
                Debug.Log("InitializeNetworkConnections(): buildCompatable: " + this.buildCompatable);
                // Two commands are sent to the server, flight plan first and then panel data.
                TcpInteraction_Instance.openLoadedFlightPlanCommand();
                TcpInteraction_Instance.requestAllPanelDataCommand();
                // A server build whose combined value is at least that of "1.4.2" counts as
                // supporting missed-trigger retrieval. A server at 1.4.2 exactly takes this
                // branch, and any lower build takes the else branch.
                if (BuildVersion.parseVersionString("1.4.2").combined <= BuildRequirement_Instance.serverBuildVersion.combined)
                {
                    // The verified flag is set in both branches, so it records that the check has
                    // run. The second flag holds the result of the check.
                    FlyPlanLoader_Instance.verifiedServerSupportMissedTriggerRetrieval = true;
                    FlyPlanLoader_Instance.serverSupportMissedTriggerRetrieval = true;
                    Debug.Log("Server can support retrieval of missed photo triggers. ");
                }
                else
                {
                    FlyPlanLoader_Instance.verifiedServerSupportMissedTriggerRetrieval = true;
                    FlyPlanLoader_Instance.serverSupportMissedTriggerRetrieval = false;
                    Debug.LogErrorFormat("<b>Server cannot support retrieval of missed photo triggers. Server build: " + BuildRequirement_Instance.serverBuildVersion.versionString + "</b>");
                }
                // Reached only after every call above has returned without throwing.
                connected = true;
            }
            catch (Exception exception)
            {
                Debug.LogError(exception);
                Debug.LogError(exception.StackTrace);
                connected = false;
            }
            return connected;
        }

        /// <summary>
        /// Each loader runs inside its own try/catch. A failure is logged and the next loader still
        /// runs, so one bad file does not stop the rest from loading. The order is fixed: map
        /// centre, flight plans, ferry plans, display configuration, bounding box, backgrounds,
        /// height map, airspaces, VOR positions and toolbar.
        /// </summary>
        public void LoadConfigurationFiles()
        {
            // The configuration files are requested from the server before anything below reads
            // them; demo mode has no server and reads the files kept for it.
            if (this.getConfigurationFilesFromSnapShot_static && !IsDemoMode)
            {
                TcpFileRequester_Instance.getConfigurationFiles();
            }
            Debug.Log("Load configuration files........");
            try
            {
                // Runs first, ahead of every loader below.
                MidMeridianPosition.initializeCenter();
            }
            catch (Exception exception)
            {
                Debug.LogError(exception);
                Debug.LogError(exception.StackTrace);
            }
            try
            {
                FlyPlanLoader_Instance.LoadFlyPlanFiles();
            }
            catch (Exception exception)
            {
                Debug.LogError(exception);
                Debug.LogError(exception.StackTrace);
            }
            // Ferry plans are skipped in demo mode, because FerryPlanLoader_Instance is not looked
            // up there.
            if (!IsDemoMode)
            {
                try
                {
                    FerryPlanLoader_Instance.LoadFerryPlanFiles();
                }
                catch (Exception exception)
                {
                    Debug.LogError(exception);
                    Debug.LogError(exception.StackTrace);
                }
            }
            try
            {
                // Each call creates a new object that replaces the static one, and the same holds
                // for BoundingBox below. If the load throws, the new, partly filled object stays
                // in the field.
                ConfDisp_Instance = new ConfDisp();
                ConfDisp_Instance.LoadFromFile();
            }
            catch (Exception exception)
            {
                Debug.LogError(exception);
                Debug.LogError(exception.StackTrace);
            }
            try
            {
                BoundingBox_Instance = new BoundingBox();
                BoundingBox_Instance.loadFromFile();
            }
            catch (Exception exception)
            {
                Debug.LogError(exception);
                Debug.LogError(exception.StackTrace);
            }
            try
            {
                if (this.loadBackgeround_static)
                {
                    BackgroundLoader_Instance.LoadBackgrounds();
                }
            }
            catch (Exception exception)
            {
                Debug.LogError(exception);
                Debug.LogError(exception.StackTrace);
            }
            try
            {
                Debug.Log("LoadConfigurationFiles (): before call MmHeightMapLoader_Instance.readMmHeightMap()");
                // The height-map loader is the one Init created at runtime rather than found in
                // the scene.
                MmHeightMapLoader_Instance.readMmHeightMap();
                Debug.Log("LoadConfigurationFiles (): after call MmHeightMapLoader_Instance.readMmHeightMap()");
            }
            catch (Exception exception)
            {
                Debug.LogError(exception);
                Debug.LogError(exception.StackTrace);
            }
            Debug.Log("After load background");
            try
            {
                if (this.loadAirspaces_static)
                {
                    AirspaceLoader_Instance.LoadAirspaces();
                }
            }
            catch (Exception exception)
            {
                Debug.LogError(exception);
                Debug.LogError(exception.StackTrace);
            }
            try
            {
                if (this.loadVorPosition_static)
                {
                    VorManager_Instance.LoadVorPositions();
                }
            }
            catch (Exception exception)
            {
                Debug.LogError(exception);
                Debug.LogError(exception.StackTrace);
            }
            try
            {
                ToolBar_Instance.LoadToolBar();
            }
            catch (Exception exception)
            {
                Debug.LogError(exception);
                Debug.LogError(exception.StackTrace);
            }
            // Unlike the steps above, this call is not wrapped, so an exception here leaves the
            // method before the memory streams below are disposed.
            DisplayStatusEntryMover.initializeEntries();
            Debug.Log("Load configuration files........Done. ");
            if (!IsDemoMode)
            {
                // Runs last, after every loader above has finished, and only when the files were
                // fetched from the server.
                TcpFileRequester_Instance.disposeMemoryStreams();
            }
        }

        /// <summary>
        /// Draws the notice as a word-wrapped button and returns true only on the frame it is
        /// clicked. On a 1080 by 1920 screen the button sits at x 50, y 1440, is 810 wide and 470
        /// high, because it uses 75% of the width and the bottom quarter of the height less 10
        /// pixels.
        /// </summary>
        private bool acknowledgeClientIncompatibleDialogue()
        {
            // Copies the skin's Button style so the font size and wrapping changes do not affect
            // other buttons.
            GUIStyle style = new GUIStyle(GUI.skin.GetStyle("Button"));
            style.fontSize = 24;
            style.wordWrap = true;
            Rect position = new Rect(50f, Screen.height * 0.75f, Screen.width * 0.75f, (Screen.height * 0.25f) - 10f);
            // The default text is written into the field, so later frames reuse it instead of
            // building it again.
            if (this.buildMessage == string.Empty)
            {
                this.buildMessage = "Client app has not verified with the server on build compatibility.\n";
                this.buildMessage = this.buildMessage + "Please check snapSHOT server menu 4-Config-->23-Mobile device server for server build version ";
                this.buildMessage = this.buildMessage + "and contact TRACK'AIR. ";
            }
            return GUI.Button(position, this.buildMessage, style);
        }

        /// <summary>
        /// Unity may call OnGUI several times a frame. The notice is drawn on each call until the
        /// button is clicked, and never in demo mode.
        /// </summary>
        private void OnGUI()
        {
            if (!IsDemoMode && !this.buildCompatable && !this.buildMessageAcknowledged)
            {
                this.buildMessageAcknowledged = this.acknowledgeClientIncompatibleDialogue();
            }
        }

        /// <summary>
        /// FindObjectsOfType only returns active objects, so inactive objects named "Cube" survive.
        /// The name match is exact and case-sensitive, and Destroy takes effect at the end of the
        /// frame.
        /// </summary>
        private void RemoveCubesFromScene()
        {
            foreach (GameObject sceneObject in FindObjectsOfType(typeof(GameObject)) as GameObject[])
            {
                if (sceneObject.name == "Cube")
                {
                    Destroy(sceneObject);
                    this.isCubesRemoved = true;
                }
            }
        }

        /// <summary>
        /// Only stores the message. Update displays it through the message panel on its next frame.
        /// </summary>
        public void ResetMessageBox(string title, string message)
        {
            this.isResetMessage = true;
            this.msgInfo.Title = title;
            this.msgInfo.Message = message;
        }

        /// <summary>
        /// Reads one "key:value" setting per line. For example, "ButtonCount:5" splits into
        /// ["ButtonCount","5"] and sets TopButtonCount to 5. Empty lines are skipped. Anything
        /// after a second colon is ignored, and a non-empty line with no colon throws when
        /// settings[1] is read.
        /// </summary>
        private void ConfigureDisplaySettings(TextAsset file)
        {
            char[] separator = new char[] { '\n' };
            // Splitting on '\n' alone leaves any '\r' at the end of each value. The int, float and
            // bool parse calls below accept trailing whitespace, so such values still parse.
            string[] lines = file.text.Split(separator);
            foreach (string line in lines)
            {
                if (!string.IsNullOrEmpty(line))
                {
                    char[] keyValueSeparator = new char[] { ':' };
                    string[] settings = line.Split(keyValueSeparator);
                    this.InitDisplaySettings(settings);
                }
            }
        }

        /// <summary>
        /// Matches the key exactly, so a key with leading spaces or different case falls through,
        /// and unknown keys are ignored. A value that fails to parse throws a FormatException,
        /// which ends the read of the rest of the file.
        /// </summary>
        private void InitDisplaySettings(string[] settings)
        {
            string value = settings[1];
            switch (settings[0])
            {
                case "ButtonCount":
                    SnapShotStaticPanel_Instance.TopButtonCount = int.Parse(value);
                    break;

                case "ButtonIconScale":
                    SnapShotButtonPanel_Instance.ButtonIconScale = float.Parse(value);
                    break;

                case "ToolsTabPanelEnabled":
                    // Find only sees active objects, so an already hidden panel can't be
                    // re-enabled through this key.
                    if (GameObject.Find("Tools Tab Panel") != null)
                    {
                        GameObject.Find("Tools Tab Panel").SetActive(bool.Parse(value));
                    }
                    break;

                case "SimulationButtonEnabled":
                    SnapShotButtonPanel_Instance.SimulationButton.SetActive(bool.Parse(value));
                    break;

                case "GPSButtonEnabled":
                    SnapShotButtonPanel_Instance.GPSButton.SetActive(bool.Parse(value));
                    break;

                // The visible panel and the configuration toggle are set from the same value so
                // the two stay consistent. The navigation panel below is handled the same way.
                case "PhotoPanelEnabled":
                    StatusPanel_Instance.PhotoStatusPanel.SetActive(bool.Parse(value));
                    UIConfigCommands.Instance.ConfigPhotoPanel.IsEnabled = bool.Parse(value);
                    break;

                case "NavigationPanelEnabled":
                    StatusPanel_Instance.NavigationStatusPanel.SetActive(bool.Parse(value));
                    UIConfigCommands.Instance.ConfigNavigationPanel.IsEnabled = bool.Parse(value);
                    break;

                case "HeadingPanelEnabled":
                    GagePanel_Instance.HeadingPanel.SetActive(bool.Parse(value));
                    break;

                case "CrossTrackPanelEnabled":
                    GagePanel_Instance.CrossTrackPanel.SetActive(bool.Parse(value));
                    break;

                case "StopRunButtonEnabled":
                    SnapShotButtonPanel_Instance.StopRunButton.SetActive(bool.Parse(value));
                    break;

                case "PhotoFlagButtonEnabled":
                    SnapShotButtonPanel_Instance.PhotoFlagButton.SetActive(bool.Parse(value));
                    break;

                case "TriggerCameraButtonEnabled":
                    SnapShotButtonPanel_Instance.TriggerCameraButton.SetActive(bool.Parse(value));
                    break;

                case "CopyrightEnabled":
                    SnapShotStaticPanel_Instance.CopyrightPanel.SetActive(bool.Parse(value));
                    break;
            }
        }

        public void IncrementTotalAborts()
        {
            this.totalAborts++;
        }

        public void IncrementTotalsRuns()
        {
            this.totalRuns++;
        }

        /// <summary>
        /// A missing resource makes Resources.Load return null, and ConfigureDisplaySettings then
        /// throws when it reads file.text.
        /// </summary>
        private void LoadMobileSettings()
        {
            TextAsset file;
            switch (this.DisplayMode)
            {
                case mobile_display_modes.PILOT:
                    file = (TextAsset) Resources.Load("MobileSnapSHOTSettings_PILOT");
                    break;

                case mobile_display_modes.PILOT_SIM_CTRLS:
                    file = (TextAsset) Resources.Load("MobileSnapSHOTSettings_SIM");
                    break;

                case mobile_display_modes.PILOT_MASTER_CTRLS:
                    file = (TextAsset) Resources.Load("MobileSnapSHOTSettings_MASTER");
                    break;

                default:
                    file = (TextAsset) Resources.Load("MobileSnapSHOTSettings_PILOT");
                    break;
            }
            this.ConfigureDisplaySettings(file);
        }

        /// <summary>
        /// Sum of the absolute width and height gaps to the current screen. For a 1080 by 1920
        /// screen and a 1080 by 2160 entry, the result is 0 + 240 = 240.
        /// </summary>
        private int ResolutionDifference(int width, int height)
        {
            int widthDifference = Math.Abs(Screen.width - width);
            int heightDifference = Math.Abs(Screen.height - height);
            return (widthDifference + heightDifference);
        }

        /// <summary>
        /// Reapplies the default positions and scales for the current size class and then saves
        /// them, unlike SetPanelConfigs, which loads saved settings afterwards. Only the panels
        /// named in the switch are touched.
        /// </summary>
        public void ResetPanels()
        {
            this.SetResolutionSetting();
            foreach (ConfigPanelInfo info in this.currentPanelSetting.PanelInfoContainer.DefaultConfigList)
            {
                switch (info.PanelName)
                {
                    case "Heading Panel":
                        // The heading panel keeps its current active state, but the configuration
                        // toggle takes the default's enabled value.
                        this.currentPanelSetting.PanelInfoContainer.SetupPanel(GagePanel_Instance.HeadingPanel, info.Position, info.Scale, GagePanel_Instance.HeadingPanel.activeSelf);
                        GagePanel_Instance.HeadingPanelSize = info.Scale;
                        UIConfigCommands.Instance.ConfigHeadingPanel.IsEnabled = info.Enabled;
                        break;

                    case "Cross Track Panel":
                        this.currentPanelSetting.PanelInfoContainer.SetupPanel(GagePanel_Instance.CrossTrackPanel, info.Position, info.Scale, GagePanel_Instance.CrossTrackPanel.activeSelf);
                        break;

                    case "Altitude Deviation Panel":
                        this.currentPanelSetting.PanelInfoContainer.SetupPanel(GagePanel_Instance.AltitudeDeviationPanel, info.Position, info.Scale, info.Enabled);
                        GagePanel_Instance.AltitudeDeviationSize = info.Scale;
                        UIConfigCommands.Instance.ConfigAltitudeDeviationPanel.IsEnabled = info.Enabled;
                        break;

                    case "Course Deviation Panel":
                        this.currentPanelSetting.PanelInfoContainer.SetupPanel(GagePanel_Instance.CourseDeviationPanel, info.Position, info.Scale, info.Enabled);
                        GagePanel_Instance.CourseDeviationSize = info.Scale;
                        UIConfigCommands.Instance.ConfigCourseDeviationPanel.IsEnabled = info.Enabled;
                        break;

                    case "Cross Course Panel":
                        // The cross-course panel is always laid out disabled, whatever the default
                        // says.
                        this.currentPanelSetting.PanelInfoContainer.SetupPanel(GagePanel_Instance.CrossCoursePanel, info.Position, info.Scale, false);
                        break;

                    case "Run Select Panel":
                        // Only the run-select scale is reset here. Its pixel offset is left as it
                        // is.
                        this.currentPanelSetting.PanelInfoContainer.SetPanelScale(RunSelectButtonScript.Instance.gameObject, info.Scale);
                        break;

                    case "Navigation Panel":
                        if (NavigationPanel_Instance != null)
                        {
                            NavigationPanel_Instance.SetPanelScale(info.Scale);
                        }
                        break;

                    case "Photo Panel":
                        if (PhotoPanel_Instance != null)
                        {
                            PhotoPanel_Instance.SetPanelScale(info.Scale);
                        }
                        break;
                }
            }
            SaveLoadSettings.SaveMobileSettings();
        }

        /// <summary>
        /// Applies the defaults for every panel named below, then calls
        /// SaveLoadSettings.LoadMobileSettings last. The cross-track and cross-course cases do
        /// nothing, so those panels keep their scene layout here.
        /// </summary>
        private void SetPanelConfigs()
        {
            this.SetResolutionSetting();
            foreach (ConfigPanelInfo info in this.currentPanelSetting.PanelInfoContainer.DefaultConfigList)
            {
                switch (info.PanelName)
                {
                    case "Heading Panel":
                        this.currentPanelSetting.PanelInfoContainer.SetupPanel(GagePanel_Instance.HeadingPanel, info.Position, info.Scale, GagePanel_Instance.HeadingPanel.activeSelf);
                        GagePanel_Instance.HeadingPanelSize = info.Scale;
                        UIConfigCommands.Instance.ConfigHeadingPanel.IsEnabled = info.Enabled;
                        break;

                    case "Cross Track Panel":
                        break;

                    case "Altitude Deviation Panel":
                        this.currentPanelSetting.PanelInfoContainer.SetupPanel(GagePanel_Instance.AltitudeDeviationPanel, info.Position, info.Scale, info.Enabled);
                        GagePanel_Instance.AltitudeDeviationSize = info.Scale;
                        UIConfigCommands.Instance.ConfigAltitudeDeviationPanel.IsEnabled = info.Enabled;
                        break;

                    case "Course Deviation Panel":
                        this.currentPanelSetting.PanelInfoContainer.SetupPanel(GagePanel_Instance.CourseDeviationPanel, info.Position, info.Scale, info.Enabled);
                        GagePanel_Instance.CourseDeviationSize = info.Scale;
                        UIConfigCommands.Instance.ConfigCourseDeviationPanel.IsEnabled = info.Enabled;
                        break;

                    case "Cross Course Panel":
                        break;

                    case "Run Select Panel":
                        // The offset is applied before the scale for both the run-select and the
                        // abort-line panel.
                        this.currentPanelSetting.PanelInfoContainer.SetPanelPixelOffset(RunSelectButtonScript.Instance.gameObject, info.PixelOffset);
                        this.currentPanelSetting.PanelInfoContainer.SetPanelScale(RunSelectButtonScript.Instance.gameObject, info.Scale);
                        break;

                    case "Top Status Label":
                        this.currentPanelSetting.PanelInfoContainer.SetPanelScale(SnapShotStaticPanel_Instance.TopStatusLabel, info.Scale);
                        break;

                    case "Gage Options Panel":
                        this.currentPanelSetting.PanelInfoContainer.SetPanelScale(StatusOptionButtonScript.Instance.GagePanelOptionsMenu, info.Scale);
                        break;

                    case "Simulator Panel":
                        this.currentPanelSetting.PanelInfoContainer.SetPanelScale(SimulatorPanel_Instance.gameObject, info.Scale);
                        break;

                    case "Trackup Third Person Panel":
                        this.currentPanelSetting.PanelInfoContainer.SetPanelScale(TrackupView_Instance.ThirdPersonPanel, info.Scale);
                        break;

                    case "Abort Line Panel":
                        this.currentPanelSetting.PanelInfoContainer.SetPanelPixelOffset(SnapShotButtonPanel_Instance.AbortLineButton, info.PixelOffset);
                        this.currentPanelSetting.PanelInfoContainer.SetPanelScale(SnapShotButtonPanel_Instance.AbortLineButton, info.Scale);
                        break;

                    case "Exit Confirm Panel":
                        this.currentPanelSetting.PanelInfoContainer.SetPanelScale(SnapShotStaticPanel_Instance.ExitConfirmPanel, info.Scale);
                        break;

                    case "Run Select Message Panel":
                        this.currentPanelSetting.PanelInfoContainer.SetPanelScale(RunSelectButtonScript.Instance.RunSelectMessage, info.Scale);
                        break;

                    case "Navigation Panel":
                        if (NavigationPanel_Instance != null)
                        {
                            NavigationPanel_Instance.SetPanelScale(info.Scale);
                        }
                        break;

                    case "Photo Panel":
                        if (PhotoPanel_Instance != null)
                        {
                            PhotoPanel_Instance.SetPanelScale(info.Scale);
                        }
                        break;

                    case "Navigation Options Panel":
                        if (NavigationPanel_Instance != null)
                        {
                            NavigationPanel_Instance.SetPanelOptionsScale(info.Scale);
                        }
                        break;

                    case "Photo Options Panel":
                        if (PhotoPanel_Instance != null)
                        {
                            PhotoPanel_Instance.SetPanelOptionsScale(info.Scale);
                        }
                        break;

                    case "End Run Panel":
                        this.currentPanelSetting.PanelInfoContainer.SetPanelScale(StatusPanel_Instance.EndRunPanel, info.Scale);
                        break;

                    // Both ferry panels are skipped in demo mode, because FerryPlanLoader_Instance
                    // is not looked up there.
                    case "Ferry 2D Labels Panel":
                        if (!IsDemoMode)
                        {
                            this.currentPanelSetting.PanelInfoContainer.SetPanelScale(FerryPlanLoader_Instance.parentFerryList, info.Scale);
                        }
                        break;

                    case "Ferry Load Panel":
                        if (!IsDemoMode)
                        {
                            this.currentPanelSetting.PanelInfoContainer.SetPanelScale(FerryPlanLoader_Instance.FerryLoadPanel, info.Scale);
                        }
                        break;

                    case "Airplane Settings Panel":
                        this.currentPanelSetting.PanelInfoContainer.SetPanelScale(StatusOptionButtonScript.Instance.AirplaneSettingsMenu, info.Scale);
                        break;

                    case "Config Top Panel":
                        this.currentPanelSetting.PanelInfoContainer.SetPanelScale(UIConfigCommands.Instance.ConfigTopPanel, info.Scale);
                        break;

                    case "Tooltip Panel":
                        this.currentPanelSetting.PanelInfoContainer.SetPanelScale(ToolTipManager.Instance.ToolTipPanel, info.Scale);
                        break;
                }
            }
            SaveLoadSettings.LoadMobileSettings();
        }

        /// <summary>
        /// Picks the resolution entry nearest the screen and maps it to a size class. With a 1080
        /// by 1920 screen, entries of 720 by 1280 (difference 1000) and 1080 by 2160 (difference
        /// 240) give index 1. Strict less-than keeps the first of any tied entries. Because the
        /// best difference starts at 10000, entries at least that far off never win and index stays
        /// 0. An empty list throws at the indexing below.
        /// </summary>
        private void SetResolutionSetting()
        {
            int index = 0;
            int bestDifference = 10000;
            for (int i = 0; i < this.ResolutionSettingList.Count; i++)
            {
                int screenWidth = this.ResolutionSettingList[i].ScreenWidth;
                int screenHeight = this.ResolutionSettingList[i].ScreenHeight;
                int difference = this.ResolutionDifference(screenWidth, screenHeight);
                if (difference < bestDifference)
                {
                    bestDifference = difference;
                    index = i;
                }
            }
            PanelResolutionScript closestResolution = this.ResolutionSettingList[index];
            // 0 means small, 1 medium and 2 large. Membership is tested with Equals against the
            // entry that was chosen.
            int sizeClass = 0;
            for (int j = 0; j < this.MediumResolutionSettings.Count; j++)
            {
                PanelResolutionScript mediumResolution = this.MediumResolutionSettings[j];
                if (closestResolution.Equals(mediumResolution))
                {
                    sizeClass = 1;
                    break;
                }
            }
            // The large list is searched after the medium list and overwrites sizeClass. An entry that
            // appears in both lists is therefore treated as LARGE.
            for (int k = 0; k < this.LargeResolutionSettings.Count; k++)
            {
                PanelResolutionScript largeResolution = this.LargeResolutionSettings[k];
                if (closestResolution.Equals(largeResolution))
                {
                    sizeClass = 2;
                    break;
                }
            }
            // Small is the fallback whenever the chosen entry is in neither list.
            if (sizeClass == 0)
            {
                this.currentPanelSetting = this.SmallScreenSettings;
                this.CurrentScreenSetting = ScreenSettings.SMALL;
            }
            else if (sizeClass == 1)
            {
                this.currentPanelSetting = this.MediumScreenSettings;
                this.CurrentScreenSetting = ScreenSettings.MEDIUM;
            }
            else
            {
                this.currentPanelSetting = this.LargeScreenSettings;
                this.CurrentScreenSetting = ScreenSettings.LARGE;
            }
        }

        /// <summary>
        /// Runs after every Awake, so Init's registry is already filled. The mode text settings are
        /// applied before the panel layout, and the camera-reset delay starts counting here.
        /// </summary>
        private void Start()
        {
            this.LoadMobileSettings();
            this.SetPanelConfigs();
            this.prevresetCameraTimer = Time.time;
            this.RemoveCubesFromScene();
        }

        private void Update()
        {
            snapShotSceneLoaded = true;
            // Blocks the main thread for 40 ms every frame, so each frame takes at least that
            // long. That is at most 25 frames per second.
            Thread.Sleep(40);
            if (this.isResetMessage)
            {
                // Shown from Update rather than from ResetMessageBox, so the panel is touched
                // during the frame loop.
                MessagePanel_Instance.ResetOKMessageBox(this.msgInfo.Title, this.msgInfo.Message);
                this.isResetMessage = false;
            }
            // Runs once, as soon as more than 0.25 s has passed since Start.
            // FlightPlanCenterObject must exist by then, or the call throws and is not tried
            // again.
            if (!this.isCameraReset && ((Time.time - this.prevresetCameraTimer) > this.resetCameraTimer))
            {
                this.isCameraReset = true;
                CameraController_Instance.SetCameraCenterArea();
                CameraController_Instance.SetCameraTarget(FlyPlanLoader_Instance.FlightPlanCenterObject.transform);
            }
            if (this.SaveDemoFile)
            {
                // With the default value this runs on the first frame only. Clearing the flag
                // stops it from running again.
                DemoManagerScript.SaveDemoFlightPlanFiles();
                this.SaveDemoFile = false;
            }
        }

        /// <summary>
        /// Plain stored flag. Nothing in this class reads or sets it.
        /// </summary>
        public bool IsRunTried
        {
            get
            {
                return this.isRunTried;
            }
            set
            {
                this.isRunTried = value;
            }
        }

        /// <summary>
        /// Holds whichever size-class setting SetResolutionSetting chose last.
        /// </summary>
        public PanelConfigScript CurrentPanelSetting
        {
            get
            {
                return this.currentPanelSetting;
            }
        }

        /// <summary>
        /// Each of these static properties returns the flag Init set, and all of them read false
        /// before Init runs.
        /// </summary>
        public static bool UseNewStripDisplayers
        {
            get
            {
                return useNewStripDisplayers;
            }
        }

        public static bool UseNewStripEndTriangleDisplayer
        {
            get
            {
                return useNewStripEndTriangleDisplayers;
            }
        }

        public static bool UseNewSingleShotPhotoDisplayers
        {
            get
            {
                return useNewSingleShotPhotoDisplayers;
            }
        }

        public static bool UseNewOverviewPhotoTriggerDisplayer
        {
            get
            {
                return useNewOverviewPhotoTriggerDisplayer;
            }
        }

        public static bool UseNewRunSelectScript
        {
            get
            {
                return useNewRunSelectScript;
            }
        }

        public static bool UseNewPhotoTickDisplayers
        {
            get
            {
                return useNewPhotoTickDisplayers;
            }
        }

        /// <summary>
        /// Lets other code tell whether Update has run at least once since the app started.
        /// </summary>
        public static bool SnapShotSceneLoaded
        {
            get
            {
                return snapShotSceneLoaded;
            }
        }

        public int TotalRuns
        {
            get
            {
                return this.totalRuns;
            }
        }

        public int TotalAborts
        {
            get
            {
                return this.totalAborts;
            }
        }
    }
}
