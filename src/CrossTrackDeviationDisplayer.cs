/*
 * Draws a cross-track deviation indicator on the track-up camera: a flat mesh rectangle whose
 * width is the airplane's exaggerated perpendicular distance from the selected run line, with a
 * border, drawn on one side of the run according to which side the airplane is on. Callers set the
 * run through UpdateBasedOnRunSelected or UpdateBasedOnSafeZone and feed positions through
 * UpdateBasedOnAirplanePosition; these store the run endpoints, run vector and current deviation
 * in fields. Each frame, Update rebuilds the mesh only while the viewing camera is orthographic,
 * track-up mode is on, the outline is not hidden and the established flag is set. It then calls
 * UpdateWidthsAndCenterPosition, UpdateIntersection and UpdateMesh in that order, because each
 * reads fields the previous one writes. Left and right colors persist in PlayerPrefs as
 * space-separated byte strings.
 */
using UnityEngine;

using EvdaVan.MobileSnapSHOT;

public class CrossTrackDeviationDisplayer : MonoBehaviour
{
    /// <summary>
    /// Run endpoints in world space, both flattened to the height from HeightManager so every
    /// distance below is measured in the XZ plane.
    /// </summary>
    Vector3 runStartPos;
    Vector3 runEndPos;
    /// <summary>
    /// Squared XZ length of the run and the divisor of every projection; the run's start and end
    /// must differ in X or Z for it to be nonzero.
    /// </summary>
    float squaredRunDistance;
    /// <summary>
    /// Vector from run start to end; only X and Z are ever assigned, so Y stays 0.
    /// </summary>
    Vector3 runDistanceXZ;

    Vector3 planePosition;
    /// <summary>
    /// Side of the run the airplane is on as returned by AngleDir (1, -1 or 0), set in UpdateMesh
    /// and used to mirror the mesh and pick the indicator UV.
    /// </summary>
    float direction;
    /// <summary>
    /// Foot of the perpendicular from the screen-center world point onto the run line, at run
    /// height; UpdateMesh builds the rectangle from here.
    /// </summary>
    Vector3 intersection;
    /// <summary>
    /// Perpendicular XZ distance of the airplane from the run line after the 2 mm filtering,
    /// already multiplied by exaggertion_factor; a value of 0 hides the display.
    /// </summary>
    float planeCrossTrackDeviation;

    /// <summary>
    /// Set to 8 in initialization: the mesh width uses the deviation times this, while the camera
    /// offset divides it back out.
    /// </summary>
    float exaggertion_factor;
    /// <summary>
    /// Last deviation accepted by the 2 mm filter, in world units and in millimetres; both are
    /// reset to 0 whenever a new run is set.
    /// </summary>
    float prevPlaneCrossTrackDeviationInUnity;
    float prevPlaneCrossTrackDeviationInMm;

    Camera trackupCamera;
    /// <summary>
    /// The initial clear values are replaced by the PlayerPrefs values in Awake, and Update
    /// reapplies and saves these whenever they differ from the last applied copies.
    /// </summary>
    public Color32 leftColor = Color.clear;
    public Color32 rightColor = Color.clear;
    Color32 borderColor = Color.clear;
    /// <summary>
    /// Local position of the mesh under the track-up camera, replaced only when some axis moves by
    /// at least 0.01 units.
    /// </summary>
    private Vector3 cameraOffset;

    /// <summary>
    /// Widths are set in millimetres (0.3 border, 10 indicator) and converted to world units each
    /// frame through the camera, so the converted values change with the camera.
    /// </summary>
    float borderMmWidth;
    float borderPixelWidth;
    float borderWidth;

    float indicatorMmWidth;
    float indicatorPixelWidth;
    float indicatorWidth;

    /// <summary>
    /// Screen center in pixels, with Z set to the camera's height above the run plane, and the
    /// world point it maps to.
    /// </summary>
    Vector3 screenCenterPixelPosition;
    Vector3 screenCenterWorldPosition;

    /// <summary>
    /// Corners of the indicator rectangle in world XZ: 0 is the intersection, 1 lies across the run
    /// by the deviation, 3 lies along the run by the indicator width, and 2 completes the
    /// rectangle.
    /// </summary>
    Vector3[] borderPositions;
    GameObject deviationGo;

    /// <summary>
    /// Fixed-size mesh buffers: 12 vertices and UVs, and 60 triangle indices holding ten triangles,
    /// each written once in each winding.
    /// </summary>
    Vector3[] meshVertices;
    Vector2[] meshUv;
    int[] meshTriangles;

    bool planePositionUpdated;
    bool runUpdated;

    GameObject airplaneGo;

    public bool colorsSetByServer = true;

    /// <summary>
    /// Colors last pushed to the mesh; they start as all-zero Color32, so they differ from the
    /// loaded colors and the first qualifying frame applies and saves them.
    /// </summary>
    private Color32 _leftColor;
    private Color32 _rightColor;
    private Color32 _borderColor;

    string leftColorKey;
    string rightColorKey;
    string lineColorKey;

    Color32 _displayColor;
    string displayColorKey;

    /// <summary>
    /// Removes the stored color entries, so a later getColorSettings falls back to its built-in
    /// defaults.
    /// </summary>
    void deleteColorSettings()
    {
        PlayerPrefs.DeleteKey(leftColorKey);
        PlayerPrefs.DeleteKey(rightColorKey);
        PlayerPrefs.DeleteKey(lineColorKey);
    }

    public void resetColorSaved()
    {
        // Green and cyan convert to the bytes 0 255 0 255 and 0 255 255 255, the same values
        // getColorSettings uses as defaults, and are written back to PlayerPrefs at once.
        leftColor = Color.green;
        rightColor = Color.cyan;

        saveColorSettings();
    }

    public void saveColorSettings()
    {
        // Each color is stored as its four bytes joined by spaces, e.g. green as "0 255 0 255",
        // the format getColorSettings parses with a space separator.
        PlayerPrefs.SetString(leftColorKey, string.Empty + leftColor.r + " " + leftColor.g + " " + leftColor.b + " " + leftColor.a);
        PlayerPrefs.SetString(rightColorKey, string.Empty + rightColor.r + " " + rightColor.g + " " + rightColor.b + " " + rightColor.a);
    }

    public void getColorSettings()
    {
        // A missing key falls back to green for the left side and cyan for the right.
        string defaultLeftColor = PlayerPrefs.GetString(leftColorKey, "0 255 0 255");
        leftColor = ColorParser.ParseColor32Strings(defaultLeftColor,' ');

        string defaultRightColor = PlayerPrefs.GetString(rightColorKey, "0 255 255 255");
        rightColor = ColorParser.ParseColor32Strings(defaultRightColor, ' ');
    }

    void ShowDisplay()
    {
        // The check avoids reactivating an object that is already visible; activeInHierarchy also
        // reflects whether the camera parent is active.
        if(!deviationGo.activeInHierarchy)
        {
            deviationGo.SetActive(true);
        }
    }

    void HideDisplay()
    {
        if (deviationGo.activeInHierarchy)
        {
            deviationGo.SetActive(false);
        }
    }

    void Awake()
    {
        // All setup runs in Awake, before this component's first Update.
        initialization();
	}

    void initialization()
    {
        leftColorKey = "CrossTrackDeviationLeftColor";
        rightColorKey = "CrossTrackDeviationRightColor";

        debuggingMode = false;

        if (!Application.isEditor)
        {
            debuggingMode = false;
        }

        // The mesh is rotated to the run and repositioned on each rebuild unless these flags are
        // cleared.
        reposition = true;
        rotate = true;
        yRotationAngle = 0;
        prevYRotationAngle = 0;

        borderPositions = new Vector3[4];
        meshVertices = new Vector3[12];
        meshUv = new Vector2[12];
        meshTriangles = new int[10 * 6];

        borderMmWidth = 0.3f;
        indicatorMmWidth = 10f;

        exaggertion_factor = 8f;

        borderColor = Color.black;

        // Colors are loaded before deviationGo is created so its first setColors call uses the
        // saved values.
        getColorSettings();

        // The airplane model is looked up by hierarchy path; UpdateMesh only uses it to undo its
        // scale when the mesh is parented to it.
        airplaneGo = GameObject.Find("Airplane Controller/Airplane Model/Top Down Airplane");
        trackupCamera = ConfigurationFilesLoader.CameraController_Instance.TrackupCamera;

        // The mesh object starts hidden and as a child of the track-up camera, which makes
        // UpdateMesh place it with the camera-local cameraOffset.
        deviationGo = new GameObject();
        deviationGo.AddComponent<MeshFilter>();
        deviationGo.AddComponent<MeshRenderer>();

        deviationGo.setColors(leftColor, rightColor, borderColor);

        deviationGo.name = "Cross Track Deviation";

        deviationGo.SetActive(false);
        deviationGo.transform.parent = trackupCamera.transform;


        // debugging
        if (debuggingMode)
        {
            // Debug markers are small spheres for the run ends, rectangle corners, vertices,
            // origin and window center, all parented to this object; all but the origin start
            // hidden.
            runStartGo = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            runStartGo.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
            runStartGo.setColor(Color.red);
            runStartGo.name = "Run Start";
            runStartGo.transform.parent = transform;
            runStartGo.transform.localPosition = Vector3.zero;
            runStartGo.SetActive(false);

            runEndGo = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            runEndGo.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
            runEndGo.setColor(Color.blue);
            runEndGo.name = "Run End";
            runEndGo.transform.parent = transform;
            runEndGo.transform.localPosition = Vector3.zero;
            runEndGo.SetActive(false);

            borderPositionsGo = new GameObject[4];
            for (int i = 0; i < borderPositionsGo.Length; i++)
            {
                borderPositionsGo[i] = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                borderPositionsGo[i].transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
                borderPositionsGo[i].name = "Border " + i;
                borderPositionsGo[i].transform.parent = transform;
                borderPositionsGo[i].transform.localPosition = Vector3.zero;
                borderPositionsGo[i].SetActive(false);
            }
            // Red, green, blue and magenta tag corners 0 to 3; the eight vertex markers repeat
            // that sequence for the inner and outer rectangles.
            borderPositionsGo[0].setColor(Color.red);
            borderPositionsGo[1].setColor(Color.green);
            borderPositionsGo[2].setColor(Color.blue);
            borderPositionsGo[3].setColor(Color.magenta);

            verticesGo = new GameObject[8];
            for (int i = 0; i < verticesGo.Length; i++)
            {
                verticesGo[i] = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                verticesGo[i].transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
                verticesGo[i].name = "Vertices " + i;
                verticesGo[i].transform.parent = transform;
                verticesGo[i].transform.localPosition = Vector3.zero;
                verticesGo[i].SetActive(false);
            }
            verticesGo[0].setColor(Color.red);
            verticesGo[1].setColor(Color.green);
            verticesGo[2].setColor(Color.blue);
            verticesGo[3].setColor(Color.magenta);
            verticesGo[4].setColor(Color.red);
            verticesGo[5].setColor(Color.green);
            verticesGo[6].setColor(Color.blue);
            verticesGo[7].setColor(Color.magenta);

            originGo = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            originGo.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
            originGo.name = "Origin";
            originGo.setColor(Color.yellow);
            originGo.transform.parent = transform;
            originGo.transform.position = Vector3.zero;

            windowCenterGo = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            windowCenterGo.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
            windowCenterGo.name = "Window Center";
            windowCenterGo.setColor(Color.gray);
            windowCenterGo.transform.parent = transform;
            windowCenterGo.transform.localPosition = Vector3.zero;
            windowCenterGo.SetActive(false);
        }
        /* end of debugging */
    }

    // -------- START THE CROSSTRACK DEVIATION CALCULATIONS ------ // 

    // function used to update the running status when the flight run is changed
    public void UpdateBasedOnRunSelected()
    {
        // The run goes from the photo position the selected run approaches to the one it exits.
        runStartPos = ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions[ConfigurationFilesLoader.FlyPlanLoader_Instance.selectedRun.approachingPhotoIndex].position;
        runEndPos = ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions[ConfigurationFilesLoader.FlyPlanLoader_Instance.selectedRun.exitingPhotoIndex].position;

        // Both ends get the same height, so the run line is horizontal and the projections only
        // need X and Z.
        runStartPos.y = HeightManager.getHeight("cross track deviation");
        runEndPos.y = runStartPos.y;

        Debug.Log("CrossTrackDeviationDisplayer.updateBasedOnRunSelected(): runStartPos: " + runStartPos.toStringExt());
        Debug.Log("CrossTrackDeviationDisplayer.updateBasedOnRunSelected(): runEndPos: " + runEndPos.toStringExt());

        UpdateRunFields();

        // Clearing the last accepted deviation restarts the 2 mm filter for the new run.
        prevPlaneCrossTrackDeviationInUnity = 0;
        prevPlaneCrossTrackDeviationInMm = 0;

        // Tells Update, in debugging mode, to move the run-end markers.
        runUpdated = true;
    }

    /// <summary>
    /// Example: start (0, h, 0) and end (3, h, 4) give runDistanceXZ (3, 0, 4) and
    /// squaredRunDistance 25.
    /// </summary>
    void UpdateRunFields()
    {
        runDistanceXZ.x = runEndPos.x - runStartPos.x;
        runDistanceXZ.z = runEndPos.z - runStartPos.z;
        squaredRunDistance = Mathf.Pow(runDistanceXZ.x, 2) + Mathf.Pow(runDistanceXZ.z, 2);
    }

    public void UpdateBasedOnSafeZone()
    {
        // Only jobs flagged as PSU use the safe zone; otherwise nothing changes. The run then goes
        // from the midpoint of corners 1 and 4 to the midpoint of corners 2 and 3.
        if (FlyPlanLoader.globBoolRecord.is_PSU_job == true)
        {
            // initial setting for runStartPos
            runStartPos = TrackUpViewScript.SafeZoneCorner1 * 0.5f + TrackUpViewScript.SafeZoneCorner4 * 0.5f;
            runEndPos = TrackUpViewScript.SafeZoneCorner2 * 0.5f + TrackUpViewScript.SafeZoneCorner3 * 0.5f;

            runStartPos.y = HeightManager.getHeight("cross track deviation");
            runEndPos.y = runStartPos.y;

            UpdateRunFields();

            prevPlaneCrossTrackDeviationInUnity = 0;
            prevPlaneCrossTrackDeviationInMm = 0;

            runUpdated = true;
        }
    }

    /// <summary>
    /// Returns the sign of (fwd × targetDir) · up: 1 or -1 by side, 0 when the directions are
    /// parallel or either is zero. With up along world +Y, fwd (0,0,1) and targetDir (1,0,0) give
    /// cross (0,1,0) and dot 1, so a target to the right of the run returns 1.
    /// </summary>
    float AngleDir(Vector3 fwd, Vector3 targetDir, Vector3 up)
    {
        Vector3 perp = Vector3.Cross(fwd, targetDir);
        float dir = Vector3.Dot(perp, up);

        if (dir > 0f)
        {
            return 1f;
        }
        else if (dir < 0f)
        {
            return -1f;
        }
        else
        {
            return 0f;
        }
    }

    // function update the deviation based on the changed position of the airplane
    public void UpdateBasedOnAirplanePosition()
    {
        // Only the airplane's XZ position counts; its height is replaced by the run height.
        planePosition = ConfigurationFilesLoader.AirplaneController_Instance.receivedPosition;
        planePosition.y = runStartPos.y;
        
        float planeCrossTrackDeviationInMm;
        Vector3 planeCrossTrackDevPos;
        planeCrossTrackDevPos = new Vector3();

        float t;
        // t is the airplane's projection onto the run line, 0 at the start and 1 at the end and
        // not clamped, so positions past either end project onto the extended line. Example: run
        // (0,0) to (10,0) and airplane at (4,3) give t = 40 / 100 = 0.4, foot point (4,0) and
        // deviation 3.
        t = ((planePosition.x - runStartPos.x) * runDistanceXZ.x + (planePosition.z - runStartPos.z) * runDistanceXZ.z)
            / squaredRunDistance;

        planeCrossTrackDevPos.x = runStartPos.x + t * runDistanceXZ.x;
        planeCrossTrackDevPos.z = runStartPos.z + t * runDistanceXZ.z;
        planeCrossTrackDevPos.y = runStartPos.y;

        // The distance has no sign; the side comes separately from AngleDir.
        planeCrossTrackDeviation = Mathf.Sqrt(planePosition.squaredDistanceToInXandZ(planeCrossTrackDevPos));
        planeCrossTrackDeviationInMm = MidMeridianPosition.NormlizedToMm(planeCrossTrackDeviation);

        // Within 2 mm of the run the deviation is forced to 0, which makes UpdateMesh hide the
        // display. A reading within 2 mm of the last accepted one keeps the last world value
        // without moving the reference, so from 10 mm a reading of 11.5 mm is ignored but 12.5 mm
        // is shown.
        if(Mathf.Abs(planeCrossTrackDeviationInMm) <= 2)
        {
            planeCrossTrackDeviation = 0;
            planeCrossTrackDeviationInMm = 0;

            prevPlaneCrossTrackDeviationInUnity = planeCrossTrackDeviation;
            prevPlaneCrossTrackDeviationInMm = planeCrossTrackDeviationInMm;
        }
        else if (Mathf.Abs(planeCrossTrackDeviationInMm - prevPlaneCrossTrackDeviationInMm) <= 2)
        {
            planeCrossTrackDeviation = prevPlaneCrossTrackDeviationInUnity;
        }
        else
        {
            prevPlaneCrossTrackDeviationInUnity = planeCrossTrackDeviation;
            prevPlaneCrossTrackDeviationInMm = planeCrossTrackDeviationInMm;
        }

        // The exaggeration is applied after filtering, so the stored previous values stay
        // unscaled.
        planeCrossTrackDeviation *= exaggertion_factor;

        planePositionUpdated = true;
    }

    // function used to update camera parameter 
    void UpdateWidthsAndCenterPosition()
    {
        // Converts the millimetre widths with the current camera, then finds the screen center in
        // world space and the camera-local position for the mesh.
        float height;
        float width;
        Vector3 centerWindowPosition;

        centerWindowPosition = new Vector3();

        height = trackupCamera.orthographicSize * 2;
        width = trackupCamera.orthographicSize * 2 * trackupCamera.aspect;

        borderWidth = trackupCamera.ConvertMilliMeterToWorldUnits(borderMmWidth);
        indicatorWidth = trackupCamera.ConvertMilliMeterToWorldUnits(indicatorMmWidth);

        // The Z value is the depth at which ScreenToWorldPoint places the point, here the camera's
        // height above the run plane; the halving uses integer division.
        screenCenterPixelPosition = new Vector3(Screen.width/2, Screen.height/2,
            trackupCamera.transform.position.y - planePosition.y);
        screenCenterWorldPosition = trackupCamera.ScreenToWorldPoint(screenCenterPixelPosition);

        // debugging
        if(debuggingMode)
        {
            windowCenterGo.transform.position = screenCenterWorldPosition;
            windowCenterGo.SetActive(true);
        }
        // end of debugging

        Vector3 horizontalBranchEndPoint =
            trackupCamera.ScreenToWorldPoint(new Vector3(Screen.width/2, 0, trackupCamera.transform.position.y - planePosition.y));

        // x of localposition - direction
        float direction;
        // This local direction hides the field of the same name; UpdateMesh sets the field with
        // the same AngleDir call.
        direction = AngleDir(runEndPos - runStartPos, planePosition - runStartPos, transform.up);
        
        // X moves the mesh opposite to the side AngleDir reports by the unexaggerated deviation. Y
        // is minus the XZ distance from the camera to the world point under the bottom center of
        // the screen, plus half a border. Z is the camera's height above the run.
        centerWindowPosition.x = direction * -1 * planeCrossTrackDeviation / exaggertion_factor;

        // y of localposition - widths
        centerWindowPosition.y = (Mathf.Sqrt(trackupCamera.transform.position.squaredDistanceToInXandZ(horizontalBranchEndPoint))
            * -1) + borderWidth / 2;

        // z of local position, FPV altitude z position 
        centerWindowPosition.z = (planePosition.y - trackupCamera.transform.position.y) * -1;

        // Changes under 0.01 units on every axis keep the old offset, so small jitter does not
        // move the mesh.
        if (Mathf.Abs(centerWindowPosition.x - cameraOffset.x) >= 0.01 ||
            Mathf.Abs(centerWindowPosition.z - cameraOffset.z) >= 0.01 ||
            Mathf.Abs(centerWindowPosition.y - cameraOffset.y) >= 0.01)
        {
            cameraOffset = centerWindowPosition;
        }

    }

    // function used to get the intersection between the system located at run start position on the run and the system located at screen center
    void UpdateIntersection()
    {
        // Same projection as for the airplane, applied to the screen-center world point instead.
        float t = ((screenCenterWorldPosition.x - runStartPos.x) * runDistanceXZ.x +
            (screenCenterWorldPosition.z - runStartPos.z) * runDistanceXZ.z) / squaredRunDistance;

        intersection.x = runStartPos.x + t * runDistanceXZ.x;
        intersection.z = runStartPos.z + t * runDistanceXZ.z;
        intersection.y = runStartPos.y;
    }

    public void updateAirplaneGoOffset()
    {
        Vector3 windowCenterPixels = new Vector3(0, 0, trackupCamera.transform.position.y - planePosition.y);
        Vector3 altitudePosition = trackupCamera.ScreenToWorldPoint(screenCenterPixelPosition);
    }

    // function used to a plane
    void UpdateMesh()
    {
        // A filtered deviation of 0, or no airplane update yet, hides the indicator.
        if(planeCrossTrackDeviation == 0)
        {
            HideDisplay();
            return;
        }

        Mesh m;
        // MeshFilter.mesh gives this object's own mesh instance, which is overwritten in place
        // each frame.
        m = deviationGo.GetComponent<MeshFilter>().mesh;
        if(m == null)
        {
            return;
        }

        Vector3 runDistance;
        runDistance = new Vector3();

        float runDistanceLength;
        float relativeBorderWidth;
        float relativeIndicatorWidth;
        float relativeDeviationWidth;

        float heightScale = 1;

        // When parented to the airplane model, sizes are divided by its X scale so they stay in
        // world units under the scaled parent.
        if(deviationGo.transform.parent == airplaneGo.transform)
        {
            heightScale = (1 / airplaneGo.transform.localScale.x);
        }


        runDistance = runDistanceXZ;
        runDistanceLength = Mathf.Sqrt(squaredRunDistance);

        // Dividing by the run length lets each width scale the run vector to that world length:
        // along the run with (dx, dz), across it with (dz, -dx).
        relativeBorderWidth = borderWidth / runDistanceLength;
        relativeIndicatorWidth = indicatorWidth / runDistanceLength;
        relativeDeviationWidth = planeCrossTrackDeviation / runDistanceLength;

        direction = AngleDir(runEndPos - runStartPos, planePosition - runStartPos, transform.up);

        borderPositions[0] = intersection;

        // Example: a run of (10, 0) in XZ, deviation 2 and indicator width 0.5 give relative
        // widths 0.2 and 0.05, so corner 1 is intersection + (0, -2) and corner 3 is intersection
        // + (0.5, 0).
        borderPositions[1].x = intersection.x + relativeDeviationWidth * runDistance.z;
        borderPositions[1].z = intersection.z - relativeDeviationWidth * runDistance.x;
        borderPositions[1].y = runStartPos.y;

        borderPositions[2].x = borderPositions[1].x + relativeIndicatorWidth * runDistance.x;
        borderPositions[2].z = borderPositions[1].z + relativeIndicatorWidth * runDistance.z;
        borderPositions[2].y = borderPositions[1].y;

        borderPositions[3].x = intersection.x + relativeIndicatorWidth * runDistance.x;
        borderPositions[3].z = intersection.z + relativeIndicatorWidth * runDistance.z;
        borderPositions[3].y = runStartPos.y;

        // runDistance is reused as the rectangle's size: X becomes the width across the run and Z
        // the width along it, 2 and 0.5 in the example.
        runDistance.x = Mathf.Sqrt(borderPositions[1].squaredDistanceToInXandZ(borderPositions[0]));
        runDistance.z = Mathf.Sqrt(borderPositions[3].squaredDistanceToInXandZ(borderPositions[0]));

        // A Unity Y rotation by θ sends local +X to (cos θ, 0, -sin θ), so the negated atan2 angle
        // turns local +X toward corner 1; in the example (0, -2) gives atan2 of -90° and a
        // rotation of 90°. Changes under 0.01° keep the previous angle.
        yRotationAngle = -1 * Mathf.Atan2(borderPositions[1].z - borderPositions[0].z, borderPositions[1].x - borderPositions[0].x) * Mathf.Rad2Deg;

        if (Mathf.Abs(yRotationAngle - prevYRotationAngle) < 0.01f)
        {
            yRotationAngle = prevYRotationAngle;
        }
        else
        {
            prevYRotationAngle = yRotationAngle;
        }

        // debugging
        if (debuggingMode)
        {
            for (int i = 0; i < borderPositionsGo.Length; i++)
            {
                borderPositionsGo[i].transform.localPosition = borderPositions[i];
                borderPositionsGo[i].SetActive(true);
            }
        }
        // end of debugging

        // vertices
        meshVertices[0].x = direction * borderWidth * heightScale;
        // Vertices 0-3 form the inner rectangle, inset by one border width from the box spanning 0
        // to direction times the width in X and 0 to the indicator width in Z; multiplying X by
        // direction mirrors the shape. Y is never set, so the mesh is flat.
        meshVertices[0].z = borderWidth * heightScale;
        meshVertices[1].x = direction * runDistance.x * heightScale - direction * borderWidth * heightScale;
        meshVertices[1].z = borderWidth * heightScale;
        meshVertices[2].x = direction * runDistance.x * heightScale - direction * borderWidth * heightScale;
        meshVertices[2].z = runDistance.z * heightScale - borderWidth * heightScale;
        meshVertices[3].x = direction * borderWidth * heightScale;
        meshVertices[3].z = runDistance.z * heightScale - borderWidth * heightScale;


        // Vertices 4-7 form the outer rectangle, pushed out by one border width, so the border
        // ring lies between the two rectangles.
        meshVertices[4].x = 0 - direction * borderWidth * heightScale;
        meshVertices[4].z = 0 - borderWidth * heightScale;
        meshVertices[5].x = direction * runDistance.x * heightScale + direction * borderWidth * heightScale;
        meshVertices[5].z = 0 - borderWidth * heightScale;
        meshVertices[6].x = direction * runDistance.x * heightScale + direction * borderWidth * heightScale;
        meshVertices[6].z = runDistance.z * heightScale + borderWidth * heightScale;
        meshVertices[7].x = 0 - direction * borderWidth * heightScale;
        meshVertices[7].z = runDistance.z * heightScale + borderWidth * heightScale;

        // Vertices 8-11 repeat the inner rectangle so the indicator fill gets UVs separate from
        // the border.
        meshVertices[8] = meshVertices[0];
        meshVertices[9] = meshVertices[1];
        meshVertices[10] = meshVertices[2];
        meshVertices[11] = meshVertices[3];

        // debugging
        if (debuggingMode)
        {
            for (int i = 0; i < 8; i++)
            {
                verticesGo[i].transform.localPosition = meshVertices[i];
                verticesGo[i].SetActive(true);
            }
        }
        // end of debugging

        for (int i = 0; i < 8; i++)
        {
            // All eight border vertices share one UV, so the border samples a single texel.
            meshUv[i] = new Vector2(0.9f, 0.9f);
        }
        // The indicator UV is (0.9, 0.4) for direction 1 and (0.1, 0.4) for -1 or 0, so the spot
        // it samples depends on the side.
        if (direction == 1)
        {
            for (int i = 8; i < 12; i++)
            {
                meshUv[i] = new Vector2(0.9f, 0.4f);
            }
        }
        else
        {
            for (int i = 8; i < 12; i++)
            {
                meshUv[i] = new Vector2(0.1f, 0.4f);
            }
        }

        // Each six-index block writes a triangle and then the same triangle reversed, so it shows
        // from both sides. With room for an inner area, eight triangles fill the ring between the
        // outer and inner rectangles and two cover vertices 8-11.
        if (runDistance.x > borderWidth * 2)
        {
            // adding border
            // border - right to left - 0-5-1-1-5-0
            {
                int i = 0;

                meshTriangles[i + 0] = 0;
                meshTriangles[i + 1] = 5;
                meshTriangles[i + 2] = 1;

                meshTriangles[i + 3] = 1;
                meshTriangles[i + 4] = 5;
                meshTriangles[i + 5] = 0;
            }
            // border - left to right - 0-4-5-5-4-0
            {
                int i = 6;

                meshTriangles[i + 0] = 0;
                meshTriangles[i + 1] = 4;
                meshTriangles[i + 2] = 5;

                meshTriangles[i + 3] = 5;
                meshTriangles[i + 4] = 4;
                meshTriangles[i + 5] = 0;
            }
            // border - left to right - 1-5-2-2-5-1
            {
                int i = 12;

                meshTriangles[i + 0] = 1;
                meshTriangles[i + 1] = 5;
                meshTriangles[i + 2] = 2;

                meshTriangles[i + 3] = 2;
                meshTriangles[i + 4] = 5;
                meshTriangles[i + 5] = 1;
            }
            // border - right to left - 2-5-6-6-5-2
            {
                int i = 18;

                meshTriangles[i + 0] = 2;
                meshTriangles[i + 1] = 5;
                meshTriangles[i + 2] = 6;

                meshTriangles[i + 3] = 6;
                meshTriangles[i + 4] = 5;
                meshTriangles[i + 5] = 2;
            }
            // border - right to left - 7-2-6-6-2-7
            {
                int i = 24;

                meshTriangles[i + 0] = 7;
                meshTriangles[i + 1] = 2;
                meshTriangles[i + 2] = 6;

                meshTriangles[i + 3] = 6;
                meshTriangles[i + 4] = 2;
                meshTriangles[i + 5] = 7;
            }
            // border - left to right - 7-3-2-2-3-7
            {
                int i = 30;

                meshTriangles[i + 0] = 7;
                meshTriangles[i + 1] = 3;
                meshTriangles[i + 2] = 2;

                meshTriangles[i + 3] = 2;
                meshTriangles[i + 4] = 3;
                meshTriangles[i + 5] = 7;
            }
            // border - left to right - 7-0-3-3-0-7
            {
                int i = 36;

                meshTriangles[i + 0] = 7;
                meshTriangles[i + 1] = 0;
                meshTriangles[i + 2] = 3;

                meshTriangles[i + 3] = 3;
                meshTriangles[i + 4] = 0;
                meshTriangles[i + 5] = 7;
            }
            // border - left to right - 7-4-0-0-4-7
            {
                int i = 42;

                meshTriangles[i + 0] = 7;
                meshTriangles[i + 1] = 4;
                meshTriangles[i + 2] = 0;

                meshTriangles[i + 3] = 0;
                meshTriangles[i + 4] = 4;
                meshTriangles[i + 5] = 7;
            }

            // indicator - right to left - 8-9-11-11-9-8
            {
                int i = 48;

                meshTriangles[i + 0] = 8;
                meshTriangles[i + 1] = 9;
                meshTriangles[i + 2] = 11;

                meshTriangles[i + 3] = 11;
                meshTriangles[i + 4] = 9;
                meshTriangles[i + 5] = 8;
            }
            // indicator - right to left - 11-9-10-10-9-11
            {
                int i = 54;

                meshTriangles[i + 0] = 11;
                meshTriangles[i + 1] = 9;
                meshTriangles[i + 2] = 10;

                meshTriangles[i + 3] = 10;
                meshTriangles[i + 4] = 9;
                meshTriangles[i + 5] = 11;
            }
        }
        else
        {
            // adding border
            // border - right to left - 7-4-5-5-4-7
            {
                // When the rectangle is no wider than two borders, only the outer rectangle is
                // drawn, as two triangles with the border UV.
                int i = 0;

                meshTriangles[i + 0] = 7;
                meshTriangles[i + 1] = 4;
                meshTriangles[i + 2] = 5;

                meshTriangles[i + 3] = 5;
                meshTriangles[i + 4] = 4;
                meshTriangles[i + 5] = 7;
            }
            // border - left to right - 7-5-6-6-5-7
            {
                int i = 6;

                meshTriangles[i + 0] = 7;
                meshTriangles[i + 1] = 5;
                meshTriangles[i + 2] = 6;

                meshTriangles[i + 3] = 6;
                meshTriangles[i + 4] = 5;
                meshTriangles[i + 5] = 7;
            }
            // set rest of elements as 7
            for (int i = 12; i < meshTriangles.Length; i++)
            {
                // The remaining indices all point at vertex 7, giving zero-area triangles that
                // draw nothing while the array keeps its 60 entries.
                meshTriangles[i] = 7;
            }
        }

        // order of triangles matters. uv should be placed accrodingly.
        // need 12 uv for vertexs and triangles.

        m.vertices = meshVertices;
        // Vertices are assigned before triangles because Unity checks indices against the current
        // vertex count; the uv array matches the 12 vertices.
        m.triangles = meshTriangles;
        m.uv = meshUv;
        m.RecalculateNormals();
        m.RecalculateBounds();

        // Position and rotation are reset and reapplied each frame, so the turn is absolute rather
        // than accumulated.
        deviationGo.transform.position = Vector3.zero;
        deviationGo.transform.rotation = Quaternion.identity;
        if(rotate)
        {
            deviationGo.transform.Rotate(new Vector3(0, yRotationAngle, 0));
        }

        // Placement depends on the parent: under the camera the mesh uses cameraOffset, under this
        // object it goes to the intersection in world space, and under any other parent it sits at
        // that parent's origin; the last two only when reposition is set.
        if (deviationGo.transform.parent == trackupCamera.transform)
        {
            deviationGo.transform.localPosition = cameraOffset;
        }
        else if (deviationGo.transform.parent == transform)
        {
            if(reposition)
            {
                deviationGo.transform.position = intersection;
            }
        }
        else
        {
            if (reposition)
            {
                deviationGo.transform.localPosition = Vector3.zero;
            }
        }

        ShowDisplay();
    }

    // -------- END OF CROSSTRACK DEVIATION CALCULATIONS --------- // 	

    // Update is called once per frame
    void Update()
    {
        // Outside the MidMeridian position type the component deactivates its own object, which
        // stops further Updates until something reactivates it.
        if(Position.type != Position.Types.MidMeridian)
        {
            gameObject.SetActive(false);
            return;
        }

        // debugging
        if (debuggingMode)
        {
            if (runUpdated)
            {
                runStartGo.transform.position = runStartPos;
                runEndGo.transform.position = runEndPos;

                runStartGo.SetActive(true);
                runEndGo.SetActive(true);

                runUpdated = false;
            }
        }
        // end of debugging

        Camera cameraInUse = ConfigurationFilesLoader.CameraController_Instance.GetCurrentViewingCamera();

        // Otherwise the indicator is hidden.
        if (cameraInUse.orthographic && ConfigurationFilesLoader.TrackupView_Instance.TrackUpMode && 
            !ConfigurationFilesLoader.FlyPlanLoader_Instance.metaRecord.trackup_xtrack_dev_outline_hide 
            && FlyPlanLoader.boolRecord.established)
        {
            // Colors are pushed to the mesh and saved only when one differs from the last applied
            // copy, so PlayerPrefs is not written every frame.
            if(this._leftColor.EqualsToThisColor(leftColor) == false ||
                    this._rightColor.EqualsToThisColor(rightColor) == false ||
                    this._borderColor.EqualsToThisColor(borderColor) == false)
            {
                deviationGo.setColors(leftColor, rightColor, borderColor);

                this._leftColor = leftColor;
                this._rightColor = rightColor;
                this._borderColor = borderColor;

                saveColorSettings();
            }

            // Order matters: the first call sets the widths, screen center and cameraOffset, the
            // second uses that screen center for the intersection, and UpdateMesh needs all of
            // them.
            UpdateWidthsAndCenterPosition();
            UpdateIntersection();
            UpdateMesh();

            planePositionUpdated = false;
        }
        else
        {
            HideDisplay();
        }
    }

    // bool used to disable reposition deviation mesh gameobject
    bool reposition;

    // bool used to disable rotation of deviation mesh gameobject
    bool rotate;

    // y - screen center - debugging
    GameObject originGo;

    // x,z - screen center
    GameObject windowCenterGo;

    // seperated into pivots
    GameObject[] borderPositionsGo;
    GameObject[] verticesGo;

    /// <summary>
    /// Mesh rotation in degrees about Y and the last value that moved by at least 0.01°; both start
    /// at 0.
    /// </summary>
    float yRotationAngle;
    float prevYRotationAngle;

    /// <summary>
    /// Guards every debug-marker block; initialization sets it false.
    /// </summary>
    bool debuggingMode;
    GameObject runStartGo;
    GameObject runEndGo;
}
