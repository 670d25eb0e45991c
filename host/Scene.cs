/*
 * Builds in code the objects, components and field values that the app's scripts expect to find in
 * their scene. Build clears the shared roots list and runs the builders in a fixed order. Each
 * builder creates its top-level objects through Root, which leaves them inactive and records them.
 * Later builders find earlier roots by name in that list, so Airplane must come before Panels and
 * Demo, and Demo takes the Network root back out. After every listed root is switched on in
 * creation order, Loader builds the configuration loader on its own object, which never joins the
 * list.
 */
using System.Collections.Generic;
using EvdaVan.MobileSnapSHOT;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Filled in by the command line; the field defaults match the usage text.
    /// </summary>
    public class SceneOptions
    {
        public mobile_display_modes Mode = mobile_display_modes.PILOT;
        /// <summary>
        /// Besides setting the loader's static demo flag, it adds the demo objects and leaves the
        /// network objects switched off.
        /// </summary>
        public bool Demo;
        /// <summary>The flight server: its address, its TCP port (files, commands, build) and UDP port.</summary>
        public string ServerAddress = "localhost";
        public int ServerPort = 5000;
        public int ServerUdpPort = 5001;
    }

    /// <summary>
    /// The scene Unity would load: every object the app finds by name, with the components and
    /// inspector values its scripts read. Roots are built inactive and switched on together, so
    /// each Awake sees its inspector values; ConfigurationFilesLoader comes last.
    /// </summary>
    public static class Scene
    {
        /// <summary>
        /// Top-level objects in creation order, shared by every builder; children are not listed.
        /// Build clears the list but does not destroy objects from an earlier call.
        /// </summary>
        static readonly List<GameObject> roots = new List<GameObject>();

        /// <summary>The panels of the panel layouts, in DefaultConfigList order.</summary>
        static readonly string[] LayoutPanels =
        {
            "Heading Panel", "Cross Track Panel", "Altitude Deviation Panel", "Course Deviation Panel", "Cross Course Panel",
            "Run Select Panel", "Top Status Label", "Gage Options Panel", "Simulator Panel", "Trackup Third Person Panel",
            "Abort Line Panel", "Exit Confirm Panel", "Run Select Message Panel", "Navigation Panel", "Photo Panel",
            "Navigation Options Panel", "Photo Options Panel", "End Run Panel", "Ferry 2D Labels Panel", "Ferry Load Panel",
            "Airplane Settings Panel", "Config Top Panel", "Tooltip Panel"
        };

        public static ConfigurationFilesLoader Build(SceneOptions options)
        {
            roots.Clear();
            // Set before any object is built.
            ConfigurationFilesLoader.IsDemoMode = options.Demo;
            // The order matters: Panels and Demo look up the "Airplane Controller" root made by
            // Airplane, and Demo removes the root made by Network.
            Network(options);
            FlightPlan();
            Airplane(options.Demo);
            Cameras();
            Panels();
            Ferry();
            Gestures();
            if (options.Demo)
            {
                Demo();
            }
            // Roots wake in the order they were added, so within a builder the first Root call
            // wakes first.
            foreach (GameObject root in roots)
            {
                root.SetActive(true);
            }
            // Runs last, so every root above is already awake when the loader object is set up and
            // switched on.
            return Loader(options);
        }

        /// <summary>
        /// A root stays off until Build's activation loop, so a root dropped from the list before
        /// that loop is never switched on.
        /// </summary>
        static GameObject Root(string name)
        {
            GameObject go = new GameObject(name);
            go.SetActive(false);
            roots.Add(go);
            return go;
        }

        /// <summary>
        /// Passing false keeps the child's local position, rotation and scale as given. A child
        /// made inactive stays off even after its root is switched on.
        /// </summary>
        static GameObject Child(GameObject parent, string name, bool active = true)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            go.SetActive(active);
            return go;
        }

        /// <summary>
        /// Each label gets a new active child of its own.
        /// </summary>
        static UILabel Label(GameObject parent, string name)
        {
            return Child(parent, name).AddComponent<UILabel>();
        }

        /// <summary>An NGUI button that calls function on target when clicked.</summary>
        static UIButtonMessage Button(GameObject parent, string name, GameObject target, string function)
        {
            UIButtonMessage button = Child(parent, name).AddComponent<UIButtonMessage>();
            button.target = target;
            button.functionName = function;
            return button;
        }

        static Material Mat(string name, Color color)
        {
            // Each call makes a new material on the "Standard" shader, told apart by name and
            // colour.
            return new Material(Shader.Find("Standard")) { name = name, color = color };
        }

        /// <summary>
        /// Every network component gets the same server address. The three TCP components share
        /// ServerPort, while the UDP processor takes ServerUdpPort.
        /// </summary>
        static void Network(SceneOptions o)
        {
            GameObject network = Root("Network");
            TcpFileRequester files = Child(network, "Tcp File Requester").AddComponent<TcpFileRequester>();
            files.ServerAddress = o.ServerAddress;
            files.ServerPort = o.ServerPort;
            TcpInteraction interaction = Child(network, "Tcp Interaction").AddComponent<TcpInteraction>();
            interaction.ServerAddress = o.ServerAddress;
            interaction.ServerPort = o.ServerPort;
            BuildRequirement build = Child(network, "Build Requirement").AddComponent<BuildRequirement>();
            build.ServerAddress = o.ServerAddress;
            build.ServerPort = o.ServerPort;
            UdpPacketProcessor udp = Child(network, "UdpPacketProcessor").AddComponent<UdpPacketProcessor>();
            udp.ServerAddress = o.ServerAddress;
            udp.ServerPort = o.ServerUdpPort;
            Child(network, "Feature Loader").AddComponent<FeatureLoader>();
        }

        static void FlightPlan()
        {
            // Prefabs come from Engine.CreatePrefab rather than Root, so they are not in the roots
            // list and Build never calls SetActive on them.
            FlyPlanLoader plan = Root("Flyplan Loader").AddComponent<FlyPlanLoader>();
            plan.ParentObjectPrefab = Engine.CreatePrefab("Parent Object");
            plan.VectorLinePrefab = Engine.CreatePrefab("Vector Line");
            plan.VectorLinePrefab.AddComponent<VectorObjectExtend>();
            plan.Preselect_SeqNumberPrefab = Engine.CreatePrefab("Preselect Sequence Number");
            plan.Preselect_SeqNumberPrefab.AddComponent<TextMesh>();
            plan.LineMaterial = Mat("Line", Color.white);
            plan.RedMaterial = Mat("Red", Color.red);
            plan.EndPointOnMaterial = Mat("End Point On", Color.green);
            plan.EndPointBlueMaterial = Mat("End Point Blue", Color.blue);
            plan.EndPointOnRedMaterial = Mat("End Point On Red", new Color(1f, 0.5f, 0.5f));
            plan.EndPointRedMaterial = Mat("End Point Red", Color.red);
            plan.EndPointOnBlackMaterial = Mat("End Point On Black", Color.gray);
            plan.EndPointBlackMaterial = Mat("End Point Black", Color.black);
            Root("Background Loader").AddComponent<BackgroundLoader>();
            Root("AirspaceLoader").AddComponent<AirspacesLoader>();
            Root("Object Scaler").AddComponent<ObjectScaleScript>();
            Root("VOR Manager").AddComponent<VorManagerScript>();
            GameObject ground = Root("Ground");
            // Tagged so that lookups by the "Ground" tag find it.
            ground.tag = "Ground";
            ground.AddComponent<MeshRenderer>().material = Mat("Ground", new Color(0.2f, 0.3f, 0.2f));
            // The left side runs first, so the "SnapShot Interaction" root is added before
            // "Cursor". Both are still off, so the field is set before the component wakes.
            Root("SnapShot Interaction").AddComponent<SnapShotInteraction>().CursorObject = Root("Cursor");
        }

        /// <summary>
        /// The airplane and the objects it moves: its turn-radius circles and labels, and the drift
        /// arrows' displayer.
        /// </summary>
        static void Airplane(bool demo)
        {
            // Switched on before the controller, whose Awake finds them by name in demo mode.
            GameObject focus = Root("Focus Object");
            GameObject trackupObject = Root("Trackup Object");
            GameObject trackupAirplane = Root("Trackup Airplane Object");
            GameObject received = Root("Received Position Object");
            GameObject airplaneTo = Root("Airplane To Position Object");
            // The focus object was added to the roots before this one and is reparented under it
            // below, but it stays listed. Build therefore switches it on itself, before this
            // controller.
            GameObject controllerGo = Root("Airplane Controller");
            // The third-person camera looks at it from behind the airplane.
            focus.transform.SetParent(controllerGo.transform, false);
            GameObject model = Child(controllerGo, "Airplane Model");
            GameObject topDown = Child(model, "Top Down Airplane");
            // The top-down and third-person objects each get a sprite renderer and a "propeller"
            // child.
            topDown.AddComponent<SpriteRenderer>();
            // The outline of the airplane seen from above.
            topDown.AddComponent<AirplaneGenerator>().airplaneGo = topDown;
            Child(topDown, "propeller");
            GameObject thirdPerson = Child(model, "3rd Person Airplane");
            thirdPerson.AddComponent<SpriteRenderer>();
            Child(thirdPerson, "propeller");
            Child(model, "Position Ring");
            AirplaneControllerScript controller = controllerGo.AddComponent<AirplaneControllerScript>();
            controller.AirplaneModel = model;
            controller.AirplaneTopDownObject = topDown;
            controller.Airplane3rdPersonObject = thirdPerson;
            controller.AirplaneColor = Color.yellow;
            controller.FocusObject = focus.transform;
            controller.TrackupObject = trackupObject;
            controller.TrackupAirplaneObject = trackupAirplane;
            controller.ReceivedObject = received;
            controller.AirplaneToObject = airplaneTo;
            // An inactive child of the focus object, so it moves with that object and stays hidden
            // until something switches it on.
            controller.TargetMarker = Child(focus, "Target Marker", false);
            controller.HeadingMaterial = Mat("Heading", Color.yellow);
            // A tap on the airplane's collider opens its settings; demo mode takes the collider on
            // the controller itself.
            controller.AirplaneCollider = (demo ? controllerGo : Child(controllerGo, "Airplane Collider")).AddComponent<BoxCollider>();
            // Unlike the airplane collider, the airspace collider gets its own child in demo mode
            // too.
            controller.AirspaceCollider = Child(controllerGo, "Airspace Collider").AddComponent<BoxCollider>();
            // The marker is 2% of the camera distance across, centred on the received position.
            controller.Scaler = 0.02f;
            controller.PosOffsetZScaler = 0f;

            // Shares the controller's object. The airplane settings buttons built in Panels send
            // IncreaseRadiusCircleSize and DecreaseRadiusCircleSize to this object.
            TurnRadiusScript turn = controllerGo.AddComponent<TurnRadiusScript>();
            turn.TurnRadiusParent = Root("Turn Radius Parent");
            turn.radiusLabel1 = RadiusLabel(turn.TurnRadiusParent, "Radius Label 1");
            turn.radiusLabel2 = RadiusLabel(turn.TurnRadiusParent, "Radius Label 2");
            // Under the parent that follows the airplane, so the circles sit one radius to its sides.
            turn.TurnRadiusCirclesParent = Child(turn.TurnRadiusParent, "Turn Radius Circles Parent");

            // These two roots come after the turn-radius parent, so they wake after it.
            Root("Drift Angle Displayer").AddComponent<DriftAngleDisplayer>();
            Root("Selected Run's Off Track Limit Displayer").AddComponent<OffTrackLimitDisplayer>();
        }

        /// <summary>
        /// Returns the inner "Radius Label" object, not the holder made first. Its text, its
        /// background renderer and the "Background.ODCObj" mesh filter hang beneath it.
        /// </summary>
        static GameObject RadiusLabel(GameObject parent, string name)
        {
            GameObject holder = Child(parent, name);
            GameObject label = Child(holder, "Radius Label");
            label.AddComponent<TextMesh>();
            label.AddComponent<MeshRenderer>();
            Child(label, "Background").AddComponent<MeshRenderer>();
            Child(label, "Background.ODCObj").AddComponent<MeshFilter>();
            return label;
        }

        /// <summary>
        /// The three cameras of CameraControllerScript, the overview and track-up views.
        /// </summary>
        static void Cameras()
        {
            // The overview and track-up cameras are set orthographic; the third-person camera
            // keeps Unity's default perspective.
            GameObject controllerGo = Root("Camera Controller");
            CameraControllerScript cameras = controllerGo.AddComponent<CameraControllerScript>();
            cameras.OverviewCamera = Child(controllerGo, "Overview Camera").AddComponent<Camera>();
            cameras.OverviewCamera.orthographic = true;
            // Tagged "MainCamera", so lookups by that tag find the overview camera.
            cameras.OverviewCamera.gameObject.tag = "MainCamera";
            cameras.TrackupCamera = Child(controllerGo, "Trackup Camera").AddComponent<Camera>();
            cameras.TrackupCamera.orthographic = true;
            cameras.ThirdPersonCamera = Child(controllerGo, "Third Person Camera").AddComponent<Camera>();
            // The overview and track-up scripts share the controller's object with
            // CameraControllerScript.
            OverviewScript overview = controllerGo.AddComponent<OverviewScript>();
            overview.TrackupOverviewMarker = Child(controllerGo, "Trackup Overview Marker", false);
            TrackUpViewScript trackup = controllerGo.AddComponent<TrackUpViewScript>();
            // Line widths in scene units (km), as the stand-in's vector lines take them.
            trackup.SelectedLineWidth = 0.02f;
            trackup.SafeZoneLineWidth = 0.02f;
            trackup.TPSafeZoneLineWidth = 0.05f;
            trackup.TrackupBoxLineWidth = 0.02f;
            trackup.TPLineWidthScale = 0.05f;
            trackup.PhotoLineWidthScale = 0.02f;
            trackup.TakenLineWidthScale = 0.01f;
            trackup.TPPhotoLineWidthMin = 0.02f;
            trackup.TPPhotoLineWidthMax = 0.1f;
            trackup.ThirdDistanceScaler = 1f;
            // A root whose name is in LayoutPanels; its distance and time labels are its children.
            trackup.ThirdPersonPanel = Root("Trackup Third Person Panel");
            trackup.ThirdRunDistanceLabel = Label(trackup.ThirdPersonPanel, "Run Distance Label");
            trackup.ThirdTimeLabel = Label(trackup.ThirdPersonPanel, "Time Label");
            trackup.TrackupMarker1 = Child(controllerGo, "Trackup Marker 1");
            trackup.TrackupMarker2 = Child(controllerGo, "Trackup Marker 2");
            trackup.TrackupMarker3 = Child(controllerGo, "Trackup Marker 3");
            Root("Camera Transition Panel").AddComponent<CameraTransitionScript>();
        }

        /// <summary>
        /// The UI panels, the toolbar and the panel layouts per screen size class.
        /// </summary>
        static void Panels()
        {
            Root("ToolBar").AddComponent<ToolBar1>();
            Root("Tools Tab Panel");
            Root("Snap Shot Panel Manager").AddComponent<SnapShotPanelManagerScript>();

            // Several children made in this method carry names from LayoutPanels, such as "Top
            // Status Label" and "Exit Confirm Panel".
            GameObject staticGo = Root("Snap Shot Static Panel");
            SnapShotStaticPanelScript staticPanel = staticGo.AddComponent<SnapShotStaticPanelScript>();
            staticPanel.TopStatusLabel = Label(staticGo, "Top Status Label").gameObject;
            staticPanel.CopyrightPanel = Child(staticGo, "Copyright Panel");
            // Starts off, like the option menus and message boxes below that are made with active
            // set to false.
            staticPanel.ExitConfirmPanel = Child(staticGo, "Exit Confirm Panel", false);

            GameObject buttonsGo = Root("Snap Shot Button Panel");
            SnapShotButtonScript buttons = buttonsGo.AddComponent<SnapShotButtonScript>();
            buttons.AbortLineButton = Child(buttonsGo, "Abort Line Button", false);
            buttons.GPSButton = Child(buttonsGo, "GPS Button");
            buttons.SimulationButton = Child(buttonsGo, "Simulation Button");
            buttons.StopRunButton = Child(buttonsGo, "Stop Run Button");
            buttons.PhotoFlagButton = Child(buttonsGo, "Photo Flag Button");
            buttons.TriggerCameraButton = Child(buttonsGo, "Trigger Camera Button");
            // The trackup button sends OnTrackupButton back to its own panel object.
            Button(buttonsGo, "Trackup Button", buttonsGo, "OnTrackupButton");
            Child(buttonsGo, "Third Person Button").AddComponent<ThirdPersonButtonScript>();

            GameObject statusGo = Root("Status Panel");
            StatusPanelScript status = statusGo.AddComponent<StatusPanelScript>();
            status.NavigationStatusPanel = Child(statusGo, "Navigation Status Panel");
            status.PhotoStatusPanel = Child(statusGo, "Photo Status Panel");
            status.TrackupLabel1 = Label(statusGo, "Trackup Label 1");
            status.TrackupLabel2 = Label(statusGo, "Trackup Label 2");
            status.EndRunPanel = Child(statusGo, "End Run Panel");
            status.EndOfRunLabel = Label(status.EndRunPanel, "End Of Run Label");
            status.EndOfRunSprite = Child(status.EndRunPanel, "End Of Run Sprite").AddComponent<UISprite>();
            // The end-of-run label and sprite start hidden, while their End Run Panel stays on.
            status.EndOfRunLabel.gameObject.SetActive(false);
            status.EndOfRunSprite.gameObject.SetActive(false);

            GameObject gageGo = Root("Gage Clipped Panel");
            GagePanelScript gage = gageGo.AddComponent<GagePanelScript>();
            gage.HeadingPanel = Child(gageGo, "Heading Panel");
            gage.CrossTrackPanel = Child(gageGo, "Cross Track Panel");
            gage.AltitudeDeviationPanel = Child(gageGo, "Altitude Deviation Panel");
            gage.CourseDeviationPanel = Child(gageGo, "Course Deviation Panel");
            gage.CrossCoursePanel = Child(gageGo, "Cross Course Panel", false);

            Root("Simulator Panel").AddComponent<SimulatorPanelScript>();
            GameObject messageGo = Root("Message Panel");
            MessagePanelScript message = messageGo.AddComponent<MessagePanelScript>();
            message.OKMessageBox = Child(messageGo, "OK Message Box", false);
            message.TitleLabel = Label(message.OKMessageBox, "Title Label");
            message.MessageLabel = Label(message.OKMessageBox, "Message Label");
            GameObject navigationGo = Root("Navigation Panel");
            navigationGo.AddComponent<NavigationPanelScript>().OptionsPanel = Child(navigationGo, "Navigation Options Panel", false);
            GameObject photoGo = Root("Photo Panel");
            photoGo.AddComponent<PhotoPanelScript>().OptionsPanel = Child(photoGo, "Photo Options Panel", false);

            GameObject configGo = Root("UI Config Commands");
            configGo.AddComponent<UIConfigCommands>().ConfigTopPanel = Child(configGo, "Config Top Panel", false);
            GameObject runSelectGo = Root("Run Select Button");
            runSelectGo.AddComponent<RunSelectButtonScript>().RunSelectMessage = Child(runSelectGo, "Run Select Message", false);
            GameObject optionsGo = Root("Status Option Button");
            StatusOptionButtonScript options = optionsGo.AddComponent<StatusOptionButtonScript>();
            options.GagePanelOptionsMenu = Child(optionsGo, "Gage Options Panel", false);
            options.AirplaneSettingsMenu = Child(optionsGo, "Airplane Settings Panel", false);
            // Found by name in the roots list, so Airplane must already have run. The settings
            // menu's two buttons send their messages to this object.
            GameObject airplane = roots.Find(r => r.name == "Airplane Controller");
            Button(options.AirplaneSettingsMenu, "Increase Turn Radius Button", airplane, "IncreaseRadiusCircleSize");
            Button(options.AirplaneSettingsMenu, "Decrease Turn Radius Button", airplane, "DecreaseRadiusCircleSize");
            GameObject toolTipGo = Root("Tool Tip Manager");
            toolTipGo.AddComponent<ToolTipManager>().ToolTipPanel = Child(toolTipGo, "Tooltip Panel", false);
        }

        /// <summary>
        /// The parents and prefabs of the ferry plans: a list entry (label over a background and a
        /// line) and a pin lying flat (base, number, and a name label south of it, with its trigger
        /// box and a background scaled to the name).
        /// </summary>
        static void Ferry()
        {
            GameObject ferryGo = Root("Ferry Plan Loader");
            FerryPlanLoader ferry = ferryGo.AddComponent<FerryPlanLoader>();
            ferry.Ferry2DLabelPrefab = Engine.CreatePrefab("Ferry 2D Label");
            // The 2D label prefab is 40 high, with a background sprite and a line sprite 2 high as
            // its children.
            ferry.Ferry2DLabelPrefab.AddComponent<UILabel>().height = 40;
            ferry.Ferry2DLabelPrefab.AddComponent<FerryLabelScript>();
            Child(ferry.Ferry2DLabelPrefab, "Background").AddComponent<UISprite>();
            Child(ferry.Ferry2DLabelPrefab, "Line").AddComponent<UISprite>().height = 2;
            GameObject pin = ferry.Ferry3DPinPrefab = Engine.CreatePrefab("Ferry 3D Pin");
            // Disabled, so the scale tween does not play until something enables it.
            pin.AddComponent<TweenScale>().enabled = false;
            Child(pin, "Ferry Pin Base").AddComponent<MeshRenderer>();
            Child(pin, "Ferry Pin Number").AddComponent<TextMesh>();
            GameObject label = Child(pin, "Ferry 3D Label");
            // Example: the name label sits 0.6 units toward -z from the pin's centre and 0.02
            // above it.
            label.transform.localPosition = new Vector3(0f, 0.02f, -0.6f);
            label.AddComponent<TextMesh>();
            label.AddComponent<FerryLabel3DScript>();
            BoxCollider box = label.AddComponent<BoxCollider>();
            box.size = new Vector3(4f, 0.1f, 0.5f);
            // A trigger, so it registers overlaps without physical collisions. Its box is 4 by 0.1
            // by 0.5 around the label.
            box.isTrigger = true;
            GameObject background = Child(label, "Background");
            background.transform.localScale = new Vector3(0.3f, 1f, 0.5f);
            background.AddComponent<MeshRenderer>();
            // The load panel starts off. The list, pins, borders, circles and crosshair lines each
            // get their own parent under the loader.
            ferry.FerryLoadPanel = Child(ferryGo, "Ferry Load Panel", false);
            ferry.parentFerryList = Child(ferryGo, "Ferry List");
            ferry.parent2DLabels = Child(ferry.parentFerryList, "Ferry 2D Labels");
            ferry.parent2DLabels.AddComponent<UIPanel>().width = 300f;
            ferry.parent3DPins = Child(ferryGo, "Ferry 3D Pins");
            ferry.parentBorders = Child(ferryGo, "Ferry Borders");
            ferry.parentCocentricCircles = Child(ferryGo, "Ferry Circles");
            ferry.parentCrosshairLines = Child(ferryGo, "Ferry Crosshair Lines");
        }

        /// <summary>
        /// The object FingerGestures sends the map's gestures to, with their handlers; the UI
        /// camera that swipes step along its row of targets, each over a panel that a tap punches
        /// (off the map, east); the run planning buttons.
        /// </summary>
        static void Gestures()
        {
            // Named by InputScript.GestureObject, so the messages InputScript sends reach the four
            // gesture scripts on this object.
            GameObject go = Root(InputScript.GestureObject);
            go.AddComponent<TapScript>();
            go.AddComponent<DragScript>();
            go.AddComponent<PinchToZoom>();
            SwipeScript swipe = go.AddComponent<SwipeScript>();
            swipe.UICamera = Root("UI Camera 3D").AddComponent<UICamera3D>();
            swipe.UICamera.Targets = new Transform[3];
            GameObject row = Root("UI Camera Targets");
            // Worked example: target i sits at x = 1000 + 20i, so at 1000, 1020 and 1040. Each
            // target is 10 above its panel and turned 90 degrees about x to face down. Each panel
            // is 16 wide, leaving a 4-unit gap to the next.
            for (int i = 0; i < 3; i++)
            {
                Transform target = swipe.UICamera.Targets[i] = Child(row, "Target " + (i + 1)).transform;
                target.position = new Vector3(1000f + (20f * i), 10f, 0f);
                target.rotation = Quaternion.Euler(90f, 0f, 0f);
                GameObject panel = Child(row, "Swipe Panel " + (i + 1));
                panel.transform.position = new Vector3(1000f + (20f * i), 0f, 0f);
                panel.AddComponent<BoxCollider>().size = new Vector3(16f, 0.1f, 16f);
            }
            // The UI camera starts at the first target's position and rotation.
            swipe.UICamera.transform.position = swipe.UICamera.Targets[0].position;
            swipe.UICamera.transform.rotation = swipe.UICamera.Targets[0].rotation;
            GameObject buttons = Root("Run Planning Buttons");
            Child(buttons, "Adjust Line Button").AddComponent<AdjustLineButtonScript>();
            GameObject sequence = Child(buttons, "Sequence Button");
            sequence.AddComponent<SequenceButtonScript>();
            // The reset button sends ResetSequence to the sequence button's object.
            Button(buttons, "Reset Sequence Button", sequence, "ResetSequence");
        }

        /// <summary>
        /// Demo mode, as a demo scene has it: the network objects off, the "Demo
        /// Manager" with the demo flight's settings, the waypoints' parent and prefab, and the
        /// airplane's waypoint flyer, path flyer and "Cesna" model. Distances in scene units (km).
        /// </summary>
        static void Demo()
        {
            // Taking "Network" out of the list leaves it and its children off, since only listed
            // roots are switched on. If it were absent, Remove(null) would just return false.
            roots.Remove(roots.Find(r => r.name == "Network"));
            GameObject go = Root("Demo Manager");
            // No Root call follows this one, so the demo manager wakes last among the roots.
            DemoManagerScript demo = go.AddComponent<DemoManagerScript>();
            demo.WaypointParent = Child(go, "Waypoints").transform;
            demo.WaypointPrefab = Engine.CreatePrefab("Waypoint");
            demo.WaypointPrefab.AddComponent<MeshCollider>();
            demo.DemoWPDistance = 5f;
            // Photos reached within the run's 1.5 s start countdown are not taken: the run starts
            // half a strip before its first photo, so even a short strip's first photo is reached after it.
            demo.DemoRunStartOffset = 0.5f;
            demo.DemoPhotoDelay = 0.5f;
            demo.DemoSZWidth = 0.6f;
            demo.DemoTPLineWidthMin = 0.02f;
            demo.DemoTPLineWidthMax = 0.1f;
            demo.DemoTPLineWidthScale = 0.05f;
            demo.DemoTurnRadius = 0.8f;
            demo.DemoTurnRadiusOffset = 0.1f;
            demo.DemoTurnOffsetMin = -0.5f;
            demo.DemoTurnOffsetMax = 0.5f;
            // Found by name, so Airplane must have run. The controller was set up there; only the
            // demo speed is added here.
            GameObject airplane = roots.Find(r => r.name == "Airplane Controller");
            airplane.GetComponent<AirplaneControllerScript>().DemoRunSpeed = 0.15f;
            airplane.AddComponent<WaypointsScript>().Waypoints = new List<GameObject>();
            // Added disabled, so it does not update until something enables it.
            airplane.AddComponent<AirPlaneFlyer>().enabled = false;
            Child(airplane, "Cesna").AddComponent<MeshRenderer>();
        }

        /// <summary>
        /// ConfigurationFilesLoader with the display mode and the panel layouts: resolutions from
        /// small to large screens, each class with its default panel places and scale.
        /// </summary>
        static ConfigurationFilesLoader Loader(SceneOptions options)
        {
            // Not made through Root, so it is absent from the roots list. It is created off so
            // every field is set before its Awake.
            GameObject go = new GameObject("Configuration Files Loader");
            go.SetActive(false);
            ConfigurationFilesLoader loader = go.AddComponent<ConfigurationFilesLoader>();
            loader.DisplayMode = options.Mode;
            // Unity keeps a string field that the inspector left blank as an empty string.
            loader.buildMessage = string.Empty;
            // UIConfigCommands woke with the roots above; its config panel gets the layout reset button.
            Button(UIConfigCommands.Instance.ConfigTopPanel, "Reset Panels Button", go, "ResetPanels");
            // The settings and resolution objects are active children of this inactive object, so
            // they wake together with the loader.
            GameObject settings = Child(go, "Panel Settings");
            // Small screens use scale 0.5 without the course deviation panel; medium uses 0.8 and
            // large uses 1.
            loader.SmallScreenSettings = Layout(settings, "Small Screen Settings", 0.5f, false);
            loader.MediumScreenSettings = Layout(settings, "Medium Screen Settings", 0.8f, true);
            loader.LargeScreenSettings = Layout(settings, "Large Screen Settings", 1f, true);
            loader.ResolutionSettingList = new List<PanelResolutionScript>();
            loader.MediumResolutionSettings = new List<PanelResolutionScript>();
            loader.LargeResolutionSettings = new List<PanelResolutionScript>();
            // Width and height pairs, from smallest to largest.
            int[,] sizes = { { 480, 800 }, { 540, 960 }, { 720, 1280 }, { 800, 1280 }, { 1080, 1920 }, { 1200, 1920 }, { 1440, 2560 } };
            for (int i = 0; i < sizes.GetLength(0); i++)
            {
                PanelResolutionScript size = Child(settings, "Resolution " + sizes[i, 0] + "x" + sizes[i, 1]).AddComponent<PanelResolutionScript>();
                size.ScreenWidth = sizes[i, 0];
                size.ScreenHeight = sizes[i, 1];
                // Every size goes into ResolutionSettingList. By index, 0 and 1 (480x800 and
                // 540x960) go nowhere else, 2 and 3 (720x1280 and 800x1280) also join the medium
                // list, and 4 to 6 (1080x1920 up to 1440x2560) join the large list; the null
                // branch makes ?. skip the Add.
                loader.ResolutionSettingList.Add(size);
                (i < 2 ? null : i < 4 ? loader.MediumResolutionSettings : loader.LargeResolutionSettings)?.Add(size);
            }
            // Switched on only after its settings and lists are complete.
            go.SetActive(true);
            return loader;
        }

        /// <summary>
        /// The gage panels stand in a column down the left edge; small screens leave the course
        /// deviation panel off.
        /// </summary>
        static PanelConfigScript Layout(GameObject parent, string name, float scale, bool courseDeviation)
        {
            // Adds one entry per LayoutPanels name, in that order, to the container's default
            // list.
            PanelConfigScript config = Child(parent, name).AddComponent<PanelConfigScript>();
            for (int i = 0; i < LayoutPanels.Length; i++)
            {
                // Example at scale 0.8: entry 0, "Heading Panel", sits at (-320, 240), and entry 2
                // sits at (-320, 0), so each row is 120 lower, with a pixel offset of (0, -80). At
                // scale 0.5, "Course Deviation Panel" (entry 3) lands at (-200, -75) and is
                // disabled.
                config.PanelInfoContainer.DefaultConfigList.Add(new ConfigPanelInfo
                {
                    PanelName = LayoutPanels[i],
                    Enabled = LayoutPanels[i] != "Course Deviation Panel" || courseDeviation,
                    Position = new Vector3(-400f * scale, (300f - (150f * i)) * scale, 0f),
                    Scale = scale,
                    PixelOffset = new Vector2(0f, -100f * scale)
                });
            }
            return config;
        }
    }
}
