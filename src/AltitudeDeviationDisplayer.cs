using UnityEngine;
using System;
using System.Collections.Generic;
using EvdaVan.MobileSnapSHOT;

/// <summary>
/// Script manages the updating of the Altitude Deviation Outline and the Upcoming Photo Pattern Lines.
/// </summary>
[System.Serializable]
public class AltitudeDeviationDisplayer : MonoBehaviour {

    //Previous run Data
    private Vector3 runStartPos;
    private Vector3 runEndPos;
    private float runDistance;
    private float runDistanceSquared;
    private Vector3 runDistanceXZ;
    private Vector3 halfPhotoWidthXZ;
    private float runAltitude;
    private bool runUpdated = false;

    //Previous Plane Data
    private Vector3 planePosition;
    private float planeAltitude;
    private Vector3 progress;
    private bool planePositionUpdated = false;
    private Vector3 intersectionAirplane;
    private Vector3 IntersectionAirplaneToRunStart;
    private int nextPhotoIndex;

    /// <summary>
    /// Cached game objects used for display and mesh generation.
    /// </summary>
    private Camera currentCamera;
    private GameObject leftGo;
    private GameObject rightGo;
    private GameObject lineGo;
    private bool showLineGo = false;
    private float linePixelWidth;
    private float halfLineWorldWdith;

    //Mesh variable used in mesh updates.
    private Vector3[] leftMeshVertices;
    private Vector2[] leftMeshUv;
    private int[] leftMeshTriangles;
    private List<CombineInstance> leftCombined;
    private Vector3[] rightMeshVertices;
    private Vector2[] rightMeshUv;
    private int[] rightMeshTriangles;
    private List<CombineInstance> rightCombined;
    private Vector3[] lineMeshVertices;
    private Vector2[] lineMeshUv;
    private int[] lineMeshTriangles;

    /// <summary>
    /// Last applied colors.
    /// </summary>
    private Color32 _outsideColor;
    private Color32 _insideColor;
    private Color32 _lineColor;

    public bool colorsSetByServer = true;

    /// <summary>
    /// The color of the outside of the outline
    /// </summary>
    public Color32 outsideColor = Color.clear; /// The color of the outside of the outline

    /// <summary>
    /// The color of the inside of the outline
    /// </summary>
    public Color32 insideColor = Color.clear;/// The color of the inside of the outline

    /// <summary>
    /// The color of the line.
    /// </summary>
    private Color32 lineColor; /// The color of the line.

    //used in deleting and saving the color values
    private string outsideColorKey;
    private string insideColorKey;
    private string lineColorKey;

    /// <summary>
    /// The exaggreationFactor used in generating mesh.
    /// This factor affects how big the outline gets as the aircraft gets further from the run set by the server.
    /// </summary>
    private int exaggerationFactor;

    //variables to help in debugging.
    private bool showDebugGos;
    private GameObject runStartPosDebugGo;
    private GameObject runEndPosDebugGo;

    /// <summary>
    /// Removes all three saved outline colours. The keys are assigned in initialization, so this
    /// must run after it.
    /// </summary>
    private void deleteColorSettings() {
        PlayerPrefs.DeleteKey( outsideColorKey );
        PlayerPrefs.DeleteKey( insideColorKey );
        PlayerPrefs.DeleteKey( lineColorKey );
    }

    /// <summary>
    /// Resets the color to hardcoded default values.
    /// </summary>
    public void resetColorSaved() {

        insideColor = Color.red;
        outsideColor = new Color32( 255, 128, 0, 255 );
        lineColor = new Color32( 255, 128, 0, 255 );
        saveColorSettings();

    }

    /// <summary>
    /// Save the current colors.
    /// </summary>
    public void saveColorSettings() {

        // Each colour is stored as "r g b a" with byte values, for example "255 128 0 255".
        // getColorSettings splits on the same single space, so both places must keep the same
        // format.
        PlayerPrefs.SetString( outsideColorKey, string.Empty + outsideColor.r + " " + outsideColor.g + " " + outsideColor.b + " " + outsideColor.a );
        PlayerPrefs.SetString( insideColorKey, string.Empty + insideColor.r + " " + insideColor.g + " " + insideColor.b + " " + insideColor.a );
        PlayerPrefs.SetString( lineColorKey , string.Empty + lineColor.r + " " + lineColor.g + " " + lineColor.b + " " + lineColor.a );

    }

    /// <summary>
    /// Get the saved colors.
    /// </summary>
    public void getColorSettings() {
        string s;
        s = PlayerPrefs.GetString( insideColorKey , "255 0 0 255");
        insideColor = ColorParser.ParseColor32Strings( s , ' ' );
        s = PlayerPrefs.GetString( outsideColorKey , "255 128 0 255");
        outsideColor = ColorParser.ParseColor32Strings( s , ' ' );
        s = PlayerPrefs.GetString( lineColorKey , "255 128 0 255");
        lineColor = ColorParser.ParseColor32Strings( s , ' ' );

    }

    /// <summary>
    /// Initialize the objects that are used in generating the mesh.
    /// </summary>
    public void initialization() {
        // The keys must be set before getColorSettings or saveColorSettings runs, because both
        // read them.
        insideColorKey = "AltitudeDeviationInsideColor";
        outsideColorKey = "AltitudeDeviationOutsideColor";
        lineColorKey = "AltitudeDeviationLineColor";

        // If either outline colour is still clear, the saved preferences are used instead of the
        // inspector values. Otherwise the line colour always takes the built-in value.
        if( insideColor == Color.clear || outsideColor == Color.clear ) {
            getColorSettings();
        }
        else {
            //line is hardcoded
            lineColor = new Color32( 255, 128, 0, 255 );
            _lineColor = lineColor;
        }

        // The last-applied copies start equal to the current colours. Update therefore repaints
        // and saves only after something changes them.
        _insideColor = insideColor;
        _outsideColor = outsideColor;
        _lineColor = lineColor;

        leftGo = new GameObject();
        leftGo.AddComponent<MeshFilter>();
        leftGo.AddComponent<MeshRenderer>();
        leftGo.setColors( insideColor , outsideColor , false );
        leftGo.name = "Left Altitude Deviation";
        // The objects start hidden. Update shows them only while the top-down map conditions hold.
        leftGo.SetActive( false );
        leftGo.transform.parent = transform;

        rightGo = new GameObject();
        rightGo.AddComponent<MeshFilter>();
        rightGo.AddComponent<MeshRenderer>();
        rightGo.setColors( insideColor , outsideColor , false );
        rightGo.name = "Right Altitude Deviation";
        rightGo.SetActive( false );
        rightGo.transform.parent = transform;

        lineGo = new GameObject();
        lineGo.AddComponent<MeshFilter>();
        lineGo.AddComponent<MeshRenderer>();
        lineGo.setColor( lineColor , false );
        lineGo.name = "Upcoming Photo Guide";
        lineGo.SetActive( false );
        lineGo.transform.parent = transform;

        // Width of the guide line in screen pixels. getLineWidth turns it into world units each
        // time the line is rebuilt.
        linePixelWidth = 4.0f;

        leftMeshVertices = new Vector3[4];
        rightMeshVertices = new Vector3[4];
        leftMeshUv = new Vector2[4];
        rightMeshUv = new Vector2[4];
        // Twelve indices hold two triangles, each listed in both windings, so the quad draws from
        // either side.
        leftMeshTriangles = new int[12];
        rightMeshTriangles = new int[12];

        lineMeshVertices = new Vector3[4];
        lineMeshUv = new Vector2[]{new Vector2( 0.0f , 0.0f ) , new Vector2( 0.0f , 0.0f ) , new Vector2( 0.0f , 0.0f ) , new Vector2( 0.0f , 0.0f )};
        // The same quad in both windings, so the guide line shows whatever way the map faces.
        lineMeshTriangles = new int[]{0 , 1 , 2 , 2 , 1 , 0 , 2 , 3 , 0 , 0 , 3 , 2};

        //publish version should have showDebugGos false...
        if( !Application.isEditor ) {
            showDebugGos = false;
        }
        if( showDebugGos ) {
            runStartPosDebugGo = GameObject.CreatePrimitive( PrimitiveType.Sphere );
            runStartPosDebugGo.transform.localScale = new Vector3( 1.0f , 1.0f , 1.0f );
            runStartPosDebugGo.setColor( Color.red , false );
            runStartPosDebugGo.name = "Run Start Debug Go";
            runStartPosDebugGo.SetActive( true );
            runStartPosDebugGo.transform.parent = transform;

            runEndPosDebugGo = GameObject.CreatePrimitive( PrimitiveType.Sphere );
            runEndPosDebugGo.transform.localScale = new Vector3( 1.0f , 1.0f , 1.0f );
            runEndPosDebugGo.setColor( Color.green , false );
            runEndPosDebugGo.name = "Run End Debug Go";
            runEndPosDebugGo.SetActive( true );
            runEndPosDebugGo.transform.parent = transform;
        }
    }

    private void Awake() {
        initialization();
    }

    /// <summary>
    /// Updates Run Data when a run is successfully re-selected.
    /// </summary>
    public void updateBasedOnRunSelected() {

        runStartPos = ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions[ConfigurationFilesLoader.FlyPlanLoader_Instance.selectedRun.approachingPhotoIndex].position;
        runEndPos = ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions[ConfigurationFilesLoader.FlyPlanLoader_Instance.selectedRun.exitingPhotoIndex].position;
        runStartPos.y = HeightManager.getHeight( "altitude deviation" );
        runEndPos.y = runStartPos.y;
        // Guide line vertices stay at y 0 because Update places each display object at
        // runStartPos.y through its transform.
        lineMeshVertices[0].y = 0.0f;
        lineMeshVertices[1].y = lineMeshVertices[0].y;
        lineMeshVertices[2].y = lineMeshVertices[0].y;
        lineMeshVertices[3].y = lineMeshVertices[0].y;
        runAltitude = ConfigurationFilesLoader.FlyPlanLoader_Instance.selectedRun.selectedStrip.altitude;
        updateRunFields();
        // Consumed by Update, which moves the display objects to the new run height.
        runUpdated = true;
    }

    /// <summary>
    /// Keeps only the horizontal run vector and its length. Later code divides by
    /// runDistanceSquared and runDistance, so the start and end must differ in x or z.
    /// </summary>
    private void updateRunFields() {
        runDistanceXZ.x = runEndPos.x - runStartPos.x;
        runDistanceXZ.z = runEndPos.z - runStartPos.z;
        runDistanceSquared = Mathf.Pow( runDistanceXZ.x , 2 ) + Mathf.Pow( runDistanceXZ.z , 2 );
        runDistance = Mathf.Sqrt( runDistanceSquared );
    }

    /// <summary>
    /// Sets halfPhotoWidthXZ from the safe zone width. In the PSU case it also resets the run
    /// endpoints from the safe zone corners.
    /// </summary>
    public void UpdateBasedOnSafeZone() {
        float HalfSafeZoneWidth;

        if( !FlyPlanLoader.globBoolRecord.is_PSU_job ) {

            // Half the distance from corner 1 to corner 4, measured in x and z only.
            HalfSafeZoneWidth = Mathf.Sqrt( ExtensionMethods.squaredDistanceToInXandZ( TrackUpViewScript.SafeZoneCorner1 , TrackUpViewScript.SafeZoneCorner4 ) ) * 0.5f;

            // (z, -x) divided by the length is the unit vector perpendicular to the run. For
            // example, a run of (10, 0) with half width 5 gives (0, -5).
            halfPhotoWidthXZ.x = runDistanceXZ.z / runDistance * HalfSafeZoneWidth;
            halfPhotoWidthXZ.z = -runDistanceXZ.x / runDistance * HalfSafeZoneWidth;
        }
        else {
            //get the run start and run end based upon the safe zone... (which for PSU only includes the centerline...)
            runStartPos = TrackUpViewScript.SafeZoneCorner1 * 0.5f + TrackUpViewScript.SafeZoneCorner4 * 0.5f;
            runEndPos = TrackUpViewScript.SafeZoneCorner2 * 0.5f + TrackUpViewScript.SafeZoneCorner3 * 0.5f;

            //then use them to update the run start and run end to account for multiple lines each with a setback to be able to see the ADM and altitude
            runStartPos = runStartPos * 0.5f + runEndPos * 0.5f;

            //y change would take the run from being "along a vertical plane" to being a section of the ground.
            runStartPos.y = HeightManager.getHeight( "altitude deviation" );
            runEndPos.y = runStartPos.y;

            //update the fields that are used in calculating the display
            runDistanceXZ.x = runEndPos.x - runStartPos.x;
            runDistanceXZ.z = runEndPos.z - runStartPos.z;
            runDistanceSquared = Mathf.Pow( runDistanceXZ.x , 2 ) + Mathf.Pow( runDistanceXZ.z , 2 );
            runDistance = Mathf.Sqrt( runDistanceSquared );

            //update the additional fields that are used in calculating the display.
            HalfSafeZoneWidth = Mathf.Sqrt( ExtensionMethods.squaredDistanceToInXandZ( TrackUpViewScript.SafeZoneCorner1 , TrackUpViewScript.SafeZoneCorner4 ) ) * 0.5f;

            halfPhotoWidthXZ.x = runDistanceXZ.z / runDistance * HalfSafeZoneWidth;
            halfPhotoWidthXZ.z = -runDistanceXZ.x / runDistance * HalfSafeZoneWidth;

            // Only this branch changes the endpoints, so only this branch asks Update to
            // reposition the display objects.
            runUpdated = true;
        }
    }

    /// <summary>
    /// Uses aircraft position to make a guess about which photo the aircraft is approaching.
    /// The current photos near the safe area have indices 0,1, and 2 and so if this guess returns 2 the aircraft is
    /// either on the way there, or it has just passed the previous two photos.
    /// This in turn is used on a picture to show which part of the ADM should be kept in line.
    /// 
    /// The guess is made based upon the positions of all the photos along the run.
    /// 
    /// If this guess seems to miss, consider calling this function more often.
    /// </summary>
    public void updateBasedOnAirplanePosition() {
        // Sets nextPhotoIndex from the plane's foot point on the run, compared with each photo's
        // offset from the run start. Dominant axes are handled separately so a zero component
        // never decides the sign test.
        int i;
        Vector3 photoDistance;
        bool lineParallelToX = false;
        bool lineParallelToZ = false;

        planePosition = ConfigurationFilesLoader.AirplaneController_Instance.receivedPosition;
        // The plane is flattened to the run height so that only its horizontal position matters.
        planePosition.y = runStartPos.y;//projecting to the run.
        planeAltitude = ConfigurationFilesLoader.AirplaneController_Instance.gpsAltitude;

        // Must run before the checks below, which read IntersectionAirplaneToRunStart.
        updateIntersections();

        // With no photos the index is -1, which never matches a loop index in updateMesh, so no
        // guide line is built. With a single photo the index is 0.
        if( ConfigurationFilesLoader.FlyPlanLoader_Instance.selectedRun.photo_x_z_distance_to_run_start.Count == 0 ) {
            nextPhotoIndex = -1;
            planePositionUpdated = true;
            return;
        }
        else if( ConfigurationFilesLoader.FlyPlanLoader_Instance.selectedRun.photo_x_z_distance_to_run_start.Count == 1 ) {
            nextPhotoIndex = 0;
            planePositionUpdated = true;
            return;
        }

        // The last photo's offset shows the run direction. A zero x or z component means the run
        // lies along the other axis.
        photoDistance = ConfigurationFilesLoader.FlyPlanLoader_Instance.selectedRun.photo_x_z_distance_to_run_start[ConfigurationFilesLoader.FlyPlanLoader_Instance.selectedRun.photo_x_z_distance_to_run_start.Count - 1];

        if( photoDistance.x == 0.0f ) {
            lineParallelToX = true;
        }
        if( photoDistance.z == 0.0f ) {
            lineParallelToZ = true;
        }

        if( ConfigurationFilesLoader.runInsideEditor && lineParallelToX && lineParallelToZ ) {
            Debug.LogError( "Selected run is not a valid line; photo_x_z_distance_to_run_start is not correct. " );
        }

        if( lineParallelToX ) {
            //set up first photoDistance for future checks.
            photoDistance = ConfigurationFilesLoader.FlyPlanLoader_Instance.selectedRun.photo_x_z_distance_to_run_start[1];

            //handles all vector sequences that start to the east/west of the run with the straightforward assumption that this means the aircraft has already past both photos.
            if( Mathf.Sign( photoDistance.z ) != Mathf.Sign( IntersectionAirplaneToRunStart.z ) ) {
                nextPhotoIndex = 0;
                planePositionUpdated = true;
                return;
            }

            //handle the more complicated case.
            for( i = 0 ; i < ConfigurationFilesLoader.FlyPlanLoader_Instance.selectedRun.photo_x_z_distance_to_run_start.Count ; i++ ) {
                photoDistance = ConfigurationFilesLoader.FlyPlanLoader_Instance.selectedRun.photo_x_z_distance_to_run_start[i];
                if( Mathf.Abs( photoDistance.z ) > Mathf.Abs( IntersectionAirplaneToRunStart.z ) &&
                    Mathf.Sign( photoDistance.z ) == Mathf.Sign( IntersectionAirplaneToRunStart.z ) ) {

                    nextPhotoIndex = i;
                    break;
                }
            }
        }
        else if( lineParallelToZ ) {
            //set up first photoDistance for future checks.
            photoDistance = ConfigurationFilesLoader.FlyPlanLoader_Instance.selectedRun.photo_x_z_distance_to_run_start[1];

            //handles all vector sequences that start to the east/west of the run with the straightforward assumption that this means the aircraft has already past both photos.
            if( Mathf.Sign( photoDistance.x ) != Mathf.Sign( IntersectionAirplaneToRunStart.x ) ) {
                nextPhotoIndex = 0;
                planePositionUpdated = true;
                return;
            }

            //handle the more complicated case.
            for( i = 0 ; i < ConfigurationFilesLoader.FlyPlanLoader_Instance.selectedRun.photo_x_z_distance_to_run_start.Count ; i++ ) {
                photoDistance = ConfigurationFilesLoader.FlyPlanLoader_Instance.selectedRun.photo_x_z_distance_to_run_start[i];
                if( Mathf.Abs( photoDistance.x ) > Mathf.Abs( IntersectionAirplaneToRunStart.x ) &&
                    Mathf.Sign( photoDistance.x ) == Mathf.Sign( IntersectionAirplaneToRunStart.x ) ) {

                    nextPhotoIndex = i;
                    break;
                }
            }
        }
        else {
            //set up first photoDistance for future checks.
            photoDistance = ConfigurationFilesLoader.FlyPlanLoader_Instance.selectedRun.photo_x_z_distance_to_run_start[1];

            //handles all vector sequences that start to the east/west of the run with the straightforward assumption that this means the aircraft has already past both photos.
            if( Mathf.Sign( photoDistance.x ) != Mathf.Sign( IntersectionAirplaneToRunStart.x ) ) {
                nextPhotoIndex = 0;
                planePositionUpdated = true;
                return;
            }

            //handle the more complicated case.
            for( i = 0 ; i < ConfigurationFilesLoader.FlyPlanLoader_Instance.selectedRun.photo_x_z_distance_to_run_start.Count ; i++ ) {
                photoDistance = ConfigurationFilesLoader.FlyPlanLoader_Instance.selectedRun.photo_x_z_distance_to_run_start[i];
                // For diagonal runs both components must lie further out. Only x is checked for
                // direction.
                if( Mathf.Abs( photoDistance.x ) > Mathf.Abs( IntersectionAirplaneToRunStart.x ) &&
                    Mathf.Abs( photoDistance.z ) > Mathf.Abs( IntersectionAirplaneToRunStart.z ) &&
                    Mathf.Sign( photoDistance.x ) == Mathf.Sign( IntersectionAirplaneToRunStart.x ) ) {

                    nextPhotoIndex = i;
                    break;
                }
            }
        }

        planePositionUpdated = true;
    }

    /// <summary>
    /// Updates the intersectionAirplane field which is the point where a line perpendicular to the run line intersects the point where the airplane currently is at.
    /// </summary>
    private void updateIntersections() {
        float temp = ((planePosition.x - runStartPos.x) * runDistanceXZ.x + (planePosition.z - runStartPos.z) * runDistanceXZ.z) / runDistanceSquared;
        intersectionAirplane.x = runStartPos.x + temp * runDistanceXZ.x;
        intersectionAirplane.z = runStartPos.z + temp * runDistanceXZ.z;
        IntersectionAirplaneToRunStart.x = intersectionAirplane.x - runStartPos.x;
        IntersectionAirplaneToRunStart.z = intersectionAirplane.z - runStartPos.z;
    }

    /// <summary>
    /// Updates the half width of the line pointing to the target photo in world units.
    /// </summary>
    private void getLineWidth() {
        // Converts pixels to world units. For example, orthographic size 100 with aspect 2 gives a
        // view 400 units wide; on an 800 pixel screen, 4 px becomes 2 units, so the half width is
        // 1.
        if( currentCamera.orthographic ) {
            float dimensionHeight = currentCamera.orthographicSize * 2;
            float dimensionWidth = dimensionHeight * currentCamera.aspect;
            halfLineWorldWdith = ( linePixelWidth / Screen.width * dimensionWidth ) / 2.0f;
        }
        else {
            // A perspective camera gets zero width. Update only draws while the camera is
            // orthographic.
            halfLineWorldWdith = 0.0f;
        }
    }

    /// <summary>
    /// Function that handles the creation of the meshes.
    /// 
    /// </summary>
    private void updateMesh() {
        string temp = string.Empty;
        try {
            float uvTempFloat = 0.0f;
            float uvTempLastFloat = 0.0f;//used to smooth the colors between upper and lower altitude differences
            int i;
            bool isFirstUsedPhoto = true;
            bool preiousPhotosOutOfRange = false;
            int skipToHere = -1;
            int j;
            Vector3 photoPosition;
            Vector3 limitedImageVector;//the viewport position of the current photo, used to decide which photos are drawn
            Vector3[] normalFourVertices = new Vector3[4];
            Vector3[] limitedFourVertices = new Vector3[4];
            Vector3[] intersections = new Vector3[2];
            Vector3 offsetVector = new Vector3();
            Vector2 uvOfVertices;
            Vector2 uvOfReversingVertices = new Vector2();
            Mesh tempMesh;
            Mesh tempRightMesh;
            CombineInstance combine;
            double altitudeDifference = 0;//just use in calculations, no need to cast to int currently.
            double extraLoad = 0;//also used in calculations, and no need to cast currently
            double maxLoadPercent = 0;//used in calculations
            double differenceLimit = 0;//the largest altitude difference that is displayed
            double powConstant = 0;
            int altSign = 0;//the sign, either + - or 0 related to current alt-the altitude of the run, determines which side of the aircraft is the displacement is applied to.
            temp = "after declare varable";
            exaggerationFactor = ConfigurationFilesLoader.FlyPlanLoader_Instance.confNavRecord.exaggeration_factor;

            powConstant = ConfigurationFilesLoader.FlyPlanLoader_Instance.confNavRecord.power_factor;

            if( ConfigurationFilesLoader.FlyPlanLoader_Instance.confNavRecord.ils_use_distance ) {
                // In distance mode the clamp is ils_dots * 5 altitude units, for every photo
                // alike.
                extraLoad = ConfigurationFilesLoader.FlyPlanLoader_Instance.confNavRecord.ils_dots * 5;
                differenceLimit = extraLoad;
                // maxLoadPercent is the largest value the power term can reach, so the ratio below
                // runs from 0 to 1. A difference limit of zero makes it zero, so the limit must stay
                // positive.
                maxLoadPercent = Math.Pow( extraLoad , powConstant );
            }

            temp = "after if ils_use_distance()";

            //sets mesh display to false if drawing along mesh and sets up mesh rendering loop.
            if( ConfigurationFilesLoader.FlyPlanLoader_Instance.selectedRun.hasMslData && ConfigurationFilesLoader.FlyPlanLoader_Instance.confNavRecord.use_photo_msl ) {
                // Per-photo mode builds one strip segment between each pair of consecutive visible
                // photos and combines them.
                showLineGo = true;

                leftCombined = new List<CombineInstance>();
                rightCombined = new List<CombineInstance>();
                for( i = 0 ; i < ConfigurationFilesLoader.FlyPlanLoader_Instance.selectedRun.photo_positions.Count ; i++ ) {
                    photoPosition = ConfigurationFilesLoader.FlyPlanLoader_Instance.selectedRun.photo_positions[i];
                    photoPosition.y = runStartPos.y;
                    limitedImageVector = currentCamera.WorldToViewportPoint( photoPosition );

                    // A photo is used if it is on screen, if it is the index to back up to, or if
                    // it is the first one past the top of the view.
                    if( ( ( 0.0f <= limitedImageVector.x && limitedImageVector.x <= 1.0f ) && ( 0.0f <= limitedImageVector.y && limitedImageVector.y <= 1.0f ) ) || //if the image vector is inside the camera view  
                        skipToHere == i || ( limitedImageVector.y > 1.0f && !preiousPhotosOutOfRange )                                     //or reached a value to skip loop to
                    ) {
                        // ( and for the first loop iteration, if situation needs it )

                        if( isFirstUsedPhoto && skipToHere != i ) {//check situation and see if need to skip loop
                            // At the first visible photo, the loop goes back one step. The
                            // previous, off-screen photo then starts the strip, so the outline
                            // reaches the screen edge. Subtracting 2 and then adding 1 in the loop
                            // gives i - 1.
                            if( i > 0 ) {
                                skipToHere = i - 1;
                                i -= 2;//-2 to overcome on the following loop the increament of i++
                                continue;
                            }
                        }
                        else if( limitedImageVector.y > 1.0f ) {
                            preiousPhotosOutOfRange = true;
                        }

                        //in percent mode the limit is ils_percent of this photo's msl altitude
                        if( !ConfigurationFilesLoader.FlyPlanLoader_Instance.confNavRecord.ils_use_distance ) {
                            // In percent mode the clamp scales with this photo's altitude. For
                            // example, 10 percent of 2000 gives 200.
                            extraLoad = ConfigurationFilesLoader.FlyPlanLoader_Instance.confNavRecord.ils_percent / 100.0f * ConfigurationFilesLoader.FlyPlanLoader_Instance.selectedRun.photo_msl[i];
                            differenceLimit = extraLoad;
                            maxLoadPercent = Math.Pow( extraLoad , powConstant );
                        }

                        // Positive means the plane is above this photo's altitude. Clamping keeps
                        // the ratio below at 1 or less.
                        altitudeDifference = planeAltitude - ConfigurationFilesLoader.FlyPlanLoader_Instance.selectedRun.photo_msl[i];

                        if( altitudeDifference < -differenceLimit ) {
                            altitudeDifference = -differenceLimit;
                        }
                        else if( altitudeDifference > differenceLimit ) {
                            altitudeDifference = differenceLimit;
                        }

                        // Math.Sign gives 0 at exactly the right altitude. The outer edge then
                        // sits on the base edge.
                        altSign = Math.Sign( altitudeDifference );

                        extraLoad = Math.Abs( altitudeDifference );
                        // Above the photo altitude the outer edge moves outward, below it moves
                        // inward. For example, half width 5, factor 10, power 1, limit 50 and
                        // deviation +25 give 5 + 0.5 * 5 = 7.5.
                        offsetVector.x = (float)( halfPhotoWidthXZ.x + altSign * ( Math.Pow( extraLoad , powConstant ) / maxLoadPercent ) * ( halfPhotoWidthXZ.x * exaggerationFactor * 0.1 ) );
                        offsetVector.z = (float)( halfPhotoWidthXZ.z + altSign * ( Math.Pow( extraLoad , powConstant ) / maxLoadPercent ) * ( halfPhotoWidthXZ.z * exaggerationFactor * 0.1 ) );

                        // Divides by the larger component to avoid a near-zero divisor. A result
                        // below 1 means the outline has narrowed.
                        if( Math.Abs( halfPhotoWidthXZ.x ) > Math.Abs( halfPhotoWidthXZ.z ) ) {
                            uvTempFloat = offsetVector.x / halfPhotoWidthXZ.x;
                        }
                        else {
                            uvTempFloat = offsetVector.z / halfPhotoWidthXZ.z;
                        }
                        // Only two texture coordinates are used, one for a narrowed outline and
                        // one for a widened or on-altitude outline. They pick the inside or
                        // outside colour set by setColors.
                        if( uvTempFloat < 1.0f ) {
                            uvOfVertices = new Vector2( 0.2f , 0.2f );
                        }
                        else {
                            uvOfVertices = new Vector2( 0.9f , 0.9f );
                        }

                        // Vertex pairs are 0/1 for the left base and outer edge and 2/3 for the
                        // right.
                        normalFourVertices[0].x = photoPosition.x - halfPhotoWidthXZ.x;
                        normalFourVertices[0].z = photoPosition.z - halfPhotoWidthXZ.z;
                        normalFourVertices[1].x = photoPosition.x - offsetVector.x;
                        normalFourVertices[1].z = photoPosition.z - offsetVector.z;
                        normalFourVertices[2].x = photoPosition.x + halfPhotoWidthXZ.x;
                        normalFourVertices[2].z = photoPosition.z + halfPhotoWidthXZ.z;
                        normalFourVertices[3].x = photoPosition.x + offsetVector.x;
                        normalFourVertices[3].z = photoPosition.z + offsetVector.z;

                        // The first photo used only seeds limitedFourVertices. Segments are built
                        // from the second photo on.
                        if( !isFirstUsedPhoto ) {
                            //check for a special case where we want to smoothly connect the end of the mesh	
                            if( ( uvTempLastFloat <= 1.0f && uvTempFloat >= 1.0f ) || ( uvTempFloat <= 1.0f && uvTempLastFloat >= 1.0f ) ) {
                                leftMeshVertices = new Vector3[6];
                                rightMeshVertices = new Vector3[6];
                                leftMeshUv = new Vector2[6];
                                rightMeshUv = new Vector2[6];
                                // Crossing points of the base and outer edges on each side,
                                // between the previous photo and this one.
                                Utility.getSegmentIntersection( limitedFourVertices[0] , normalFourVertices[0] , limitedFourVertices[1] , normalFourVertices[1] , out intersections[0] );
                                Utility.getSegmentIntersection( limitedFourVertices[2] , normalFourVertices[2] , limitedFourVertices[3] , normalFourVertices[3] , out intersections[1] );
                                leftMeshVertices[0] = limitedFourVertices[0];
                                leftMeshVertices[1] = limitedFourVertices[1];
                                leftMeshVertices[2] = intersections[0];
                                // The crossing point is duplicated so the two triangles can carry
                                // different texture coordinates there.
                                leftMeshVertices[3] = intersections[0];
                                leftMeshVertices[4] = normalFourVertices[0];
                                leftMeshVertices[5] = normalFourVertices[1];
                                rightMeshVertices[0] = limitedFourVertices[2];
                                rightMeshVertices[1] = limitedFourVertices[3];
                                rightMeshVertices[2] = intersections[1];
                                rightMeshVertices[3] = intersections[1];
                                rightMeshVertices[4] = normalFourVertices[2];
                                rightMeshVertices[5] = normalFourVertices[3];
                                leftMeshUv[0] = uvOfReversingVertices;
                                leftMeshUv[1] = uvOfReversingVertices;
                                leftMeshUv[2] = uvOfReversingVertices;
                                leftMeshUv[3] = uvOfVertices;
                                leftMeshUv[4] = uvOfVertices;
                                leftMeshUv[5] = uvOfVertices;
                                rightMeshUv[0] = uvOfReversingVertices;
                                rightMeshUv[1] = uvOfReversingVertices;
                                rightMeshUv[2] = uvOfReversingVertices;
                                rightMeshUv[3] = uvOfVertices;
                                rightMeshUv[4] = uvOfVertices;
                                rightMeshUv[5] = uvOfVertices;
                                // Each triangle is listed in both windings, so it shows from
                                // either side.
                                leftMeshTriangles[0] = 0;
                                leftMeshTriangles[1] = 1;
                                leftMeshTriangles[2] = 2;
                                leftMeshTriangles[3] = 2;
                                leftMeshTriangles[4] = 1;
                                leftMeshTriangles[5] = 0;
                                leftMeshTriangles[6] = 3;
                                leftMeshTriangles[7] = 4;
                                leftMeshTriangles[8] = 5;
                                leftMeshTriangles[9] = 5;
                                leftMeshTriangles[10] = 4;
                                leftMeshTriangles[11] = 3;
                                rightMeshTriangles[0] = 0;
                                rightMeshTriangles[1] = 1;
                                rightMeshTriangles[2] = 2;
                                rightMeshTriangles[3] = 2;
                                rightMeshTriangles[4] = 1;
                                rightMeshTriangles[5] = 0;
                                rightMeshTriangles[6] = 3;
                                rightMeshTriangles[7] = 4;
                                rightMeshTriangles[8] = 5;
                                rightMeshTriangles[9] = 5;
                                rightMeshTriangles[10] = 4;
                                rightMeshTriangles[11] = 3;
                            }
                            else {
                                leftMeshVertices = new Vector3[4];
                                rightMeshVertices = new Vector3[4];
                                leftMeshUv = new Vector2[4];
                                rightMeshUv = new Vector2[4];
                                leftMeshVertices[0] = limitedFourVertices[0];
                                leftMeshVertices[1] = limitedFourVertices[1];
                                leftMeshVertices[2] = normalFourVertices[0];
                                leftMeshVertices[3] = normalFourVertices[1];
                                rightMeshVertices[0] = limitedFourVertices[2];
                                rightMeshVertices[1] = limitedFourVertices[3];
                                rightMeshVertices[2] = normalFourVertices[2];
                                rightMeshVertices[3] = normalFourVertices[3];
                                for( j = 0 ; j < 4 ; j++ ) {
                                    leftMeshUv[j] = uvOfVertices;
                                    rightMeshUv[j] = uvOfVertices;
                                }
                                // Two triangles per side span the previous and current photo
                                // edges, each listed in both windings.
                                leftMeshTriangles[0] = 0;
                                leftMeshTriangles[1] = 3;
                                leftMeshTriangles[2] = 1;
                                leftMeshTriangles[3] = 1;
                                leftMeshTriangles[4] = 3;
                                leftMeshTriangles[5] = 0;
                                leftMeshTriangles[6] = 0;
                                leftMeshTriangles[7] = 3;
                                leftMeshTriangles[8] = 2;
                                leftMeshTriangles[9] = 2;
                                leftMeshTriangles[10] = 3;
                                leftMeshTriangles[11] = 0;
                                rightMeshTriangles[0] = 0;
                                rightMeshTriangles[1] = 3;
                                rightMeshTriangles[2] = 1;
                                rightMeshTriangles[3] = 1;
                                rightMeshTriangles[4] = 3;
                                rightMeshTriangles[5] = 0;
                                rightMeshTriangles[6] = 0;
                                rightMeshTriangles[7] = 3;
                                rightMeshTriangles[8] = 2;
                                rightMeshTriangles[9] = 2;
                                rightMeshTriangles[10] = 3;
                                rightMeshTriangles[11] = 0;
                            }

                            tempMesh = new Mesh();
                            tempRightMesh = new Mesh();
                            tempMesh.vertices = leftMeshVertices;
                            tempMesh.triangles = leftMeshTriangles;
                            tempMesh.uv = leftMeshUv;
                            tempMesh.RecalculateNormals();
                            tempMesh.RecalculateBounds();
                            combine = new CombineInstance();
                            combine.mesh = tempMesh;
                            // CombineMeshes is called with useMatrices false, so this matrix is
                            // ignored.
                            combine.transform = Matrix4x4.zero;
                            leftCombined.Add( combine );
                            tempRightMesh.vertices = rightMeshVertices;
                            tempRightMesh.triangles = rightMeshTriangles;
                            tempRightMesh.uv = rightMeshUv;
                            tempRightMesh.RecalculateNormals();
                            tempRightMesh.RecalculateBounds();
                            // The struct is reused. It was already copied into leftCombined by
                            // Add.
                            combine.mesh = tempRightMesh;
                            combine.transform = Matrix4x4.zero;
                            rightCombined.Add( combine );

                            // Only the segment ending at the next photo gets the guide line, drawn
                            // along this photo's base edges.
                            if( i == nextPhotoIndex ) {//updates set of pattern and the line connecting them
                                tempMesh = lineGo.GetComponent<MeshFilter>().mesh;
                                if( tempMesh != null ) {
                                    getLineWidth();
                                    // The offset runs along the run direction, so the thin quad
                                    // lies across the run at the photo.
                                    offsetVector.x = runDistanceXZ.x / runDistance * halfLineWorldWdith;
                                    offsetVector.z = runDistanceXZ.z / runDistance * halfLineWorldWdith;
                                    lineMeshVertices[0].x = normalFourVertices[0].x - offsetVector.x; //left
                                    lineMeshVertices[0].z = normalFourVertices[0].z - offsetVector.z;
                                    lineMeshVertices[1].x = normalFourVertices[0].x + offsetVector.x; //right
                                    lineMeshVertices[1].z = normalFourVertices[0].z + offsetVector.z;
                                    lineMeshVertices[2].x = normalFourVertices[2].x + offsetVector.x; //right
                                    lineMeshVertices[2].z = normalFourVertices[2].z + offsetVector.z;
                                    lineMeshVertices[3].x = normalFourVertices[2].x - offsetVector.x; //left
                                    lineMeshVertices[3].z = normalFourVertices[2].z - offsetVector.z;

                                    tempMesh.vertices = lineMeshVertices;
                                    tempMesh.triangles = lineMeshTriangles;
                                    tempMesh.uv = lineMeshUv;
                                    tempMesh.RecalculateNormals();
                                    tempMesh.RecalculateBounds();
                                }
                            }
                        }

                        // This photo's edges become the previous edges for the next segment. The
                        // colour state carries over the same way.
                        for( j = 0 ; j < 4 ; j++ ) {
                            //temporary so that next loop saves last
                            limitedFourVertices[j] = normalFourVertices[j];
                        }
                        uvTempLastFloat = uvTempFloat;
                        uvOfReversingVertices = uvOfVertices;
                        isFirstUsedPhoto = false;
                    }
                }

                // Merged into one submesh. The last argument is false, so the per-segment
                // transforms are not applied.
                leftGo.GetComponent<MeshFilter>().mesh.CombineMeshes( leftCombined.ToArray() , true , false );
                rightGo.GetComponent<MeshFilter>().mesh.CombineMeshes( rightCombined.ToArray() , true , false );
                // The segment meshes were copied in, so they are released.
                for( j = 0 ; j < leftCombined.Count ; j++ ) {
                    Destroy( leftCombined[j].mesh );
                    Destroy( rightCombined[j].mesh );
                }

            }
            else {
                // Whole-run mode draws one quad per side from the run start to the run end, with
                // no guide line.
                showLineGo = false;
                bool recreated = false;

                //in percent mode the limit is ils_percent of the strip's altitude
                if( !ConfigurationFilesLoader.FlyPlanLoader_Instance.confNavRecord.ils_use_distance ) {
                    // The clamp scales with the strip altitude. For example, 10 percent of 1500
                    // gives 150.
                    extraLoad = ( ConfigurationFilesLoader.FlyPlanLoader_Instance.confNavRecord.ils_percent ) / 100.0f * ConfigurationFilesLoader.FlyPlanLoader_Instance.selectedRun.selectedStrip.altitude;
                    differenceLimit = extraLoad;
                    maxLoadPercent = Math.Pow( extraLoad , powConstant );
                }

                //plane altitude minus run altitude; its sign says whether the plane is above or below the run.
                altitudeDifference = planeAltitude - runAltitude;

                if( altitudeDifference < -differenceLimit ) {
                    altitudeDifference = -differenceLimit;
                }
                else if( altitudeDifference > differenceLimit ) {
                    altitudeDifference = differenceLimit;
                }

                altSign = Math.Sign( altitudeDifference );

                extraLoad = Math.Abs( altitudeDifference );

                offsetVector.x = (float)( halfPhotoWidthXZ.x + altSign * ( Math.Pow( extraLoad , powConstant ) / maxLoadPercent ) * ( halfPhotoWidthXZ.x * exaggerationFactor * 0.1 ) );
                offsetVector.z = (float)( halfPhotoWidthXZ.z + altSign * ( Math.Pow( extraLoad , powConstant ) / maxLoadPercent ) * ( halfPhotoWidthXZ.z * exaggerationFactor * 0.1 ) );

                if( Math.Abs( halfPhotoWidthXZ.x ) > Math.Abs( halfPhotoWidthXZ.z ) ) {
                    uvTempFloat = offsetVector.x / halfPhotoWidthXZ.x;
                }
                else {
                    uvTempFloat = offsetVector.z / halfPhotoWidthXZ.z;
                }
                if( uvTempFloat < 1.0f ) {
                    uvOfVertices = new Vector2( 0.2f , 0.2f );
                }
                else {
                    uvOfVertices = new Vector2( 0.9f , 0.9f );
                }

                // The per-photo path can leave six-element arrays behind. The arrays are rebuilt
                // to four, and the meshes are cleared below.
                if( leftMeshVertices.Length != 4 ) {
                    leftMeshVertices = new Vector3[4];
                    rightMeshVertices = new Vector3[4];
                    leftMeshUv = new Vector2[4];
                    rightMeshUv = new Vector2[4];
                    leftMeshTriangles = new int[12];
                    rightMeshTriangles = new int[12];
                    recreated = true;
                }

                leftMeshVertices[0].x = runStartPos.x - halfPhotoWidthXZ.x;
                leftMeshVertices[0].z = runStartPos.z - halfPhotoWidthXZ.z;
                leftMeshVertices[1].x = runStartPos.x - offsetVector.x;
                leftMeshVertices[1].z = runStartPos.z - offsetVector.z;
                leftMeshVertices[2].x = runEndPos.x - halfPhotoWidthXZ.x;
                leftMeshVertices[2].z = runEndPos.z - halfPhotoWidthXZ.z;
                leftMeshVertices[3].x = runEndPos.x - offsetVector.x;
                leftMeshVertices[3].z = runEndPos.z - offsetVector.z;

                rightMeshVertices[0].x = runStartPos.x + halfPhotoWidthXZ.x;
                rightMeshVertices[0].z = runStartPos.z + halfPhotoWidthXZ.z;
                rightMeshVertices[1].x = runStartPos.x + offsetVector.x;
                rightMeshVertices[1].z = runStartPos.z + offsetVector.z;
                rightMeshVertices[2].x = runEndPos.x + halfPhotoWidthXZ.x;
                rightMeshVertices[2].z = runEndPos.z + halfPhotoWidthXZ.z;
                rightMeshVertices[3].x = runEndPos.x + offsetVector.x;
                rightMeshVertices[3].z = runEndPos.z + offsetVector.z;

                for( j = 0 ; j < 4 ; j++ ) {
                    leftMeshUv[j] = uvOfVertices;
                    rightMeshUv[j] = uvOfVertices;
                }

                leftMeshTriangles[0] = 0;
                leftMeshTriangles[1] = 3;
                leftMeshTriangles[2] = 1;
                leftMeshTriangles[3] = 1;
                leftMeshTriangles[4] = 3;
                leftMeshTriangles[5] = 0;
                leftMeshTriangles[6] = 0;
                leftMeshTriangles[7] = 3;
                leftMeshTriangles[8] = 2;
                leftMeshTriangles[9] = 2;
                leftMeshTriangles[10] = 3;
                leftMeshTriangles[11] = 0;
                rightMeshTriangles[0] = 0;
                rightMeshTriangles[1] = 3;
                rightMeshTriangles[2] = 1;
                rightMeshTriangles[3] = 1;
                rightMeshTriangles[4] = 3;
                rightMeshTriangles[5] = 0;
                rightMeshTriangles[6] = 0;
                rightMeshTriangles[7] = 3;
                rightMeshTriangles[8] = 2;
                rightMeshTriangles[9] = 2;
                rightMeshTriangles[10] = 3;
                rightMeshTriangles[11] = 0;
                tempMesh = leftGo.GetComponent<MeshFilter>().mesh;
                tempRightMesh = rightGo.GetComponent<MeshFilter>().mesh;
                if( tempMesh == null || tempRightMesh == null ) {
                    return;
                }

                // Clearing first drops the old triangles, which may refer to vertices the new
                // smaller array lacks: after six-element arrays, or after the per-photo path
                // combined several segments into the meshes.
                if( recreated || tempMesh.vertexCount != 4 || tempRightMesh.vertexCount != 4 ) {
                    tempMesh.Clear();
                    tempRightMesh.Clear();
                }

                tempMesh.vertices = leftMeshVertices;
                tempMesh.triangles = leftMeshTriangles;
                tempMesh.uv = leftMeshUv;
                tempMesh.RecalculateNormals();
                tempMesh.RecalculateBounds();

                tempRightMesh.vertices = rightMeshVertices;
                tempRightMesh.triangles = rightMeshTriangles;
                tempRightMesh.uv = rightMeshUv;
                tempRightMesh.RecalculateNormals();
                tempRightMesh.RecalculateBounds();
            }
        }
        catch( Exception e ) {
            Debug.LogError( e );
        }
    }

    /// <summary>
    /// Empty; all setup happens in Awake.
    /// </summary>
    void Start() {

    }

    /// <summary>
    /// Disables the display objects of this script.
    /// </summary>
    private void HideDisplay() {
        if( leftGo.activeInHierarchy ) {
            leftGo.SetActive( false );
        }
        if( rightGo.activeInHierarchy ) {
            rightGo.SetActive( false );
        }
        if( lineGo.activeInHierarchy ) {
            lineGo.SetActive( false );
        }
    }

    /// <summary>
    /// Enables the display objects of this script.
    /// </summary>
    private void ShowDisplay() {
        if( !leftGo.activeInHierarchy ) {
            leftGo.SetActive( true );
        }
        if( !rightGo.activeInHierarchy ) {
            rightGo.SetActive( true );
        }
        // The guide line shows only in per-photo mode and while established is set.
        if( showLineGo && FlyPlanLoader.boolRecord.established ) {
            if( !lineGo.activeInHierarchy ) {
                lineGo.SetActive( true );
            }
        }
        else {
            if( lineGo.activeInHierarchy ) {
                lineGo.SetActive( false );
            }
        }
    }

    /// <summary>
    /// The outline is shown only in track-up mode with an orthographic camera, with the outline not
    /// hidden and a strip selected. Otherwise it is hidden.
    /// </summary>
    void Update() {
        try {
            currentCamera = ConfigurationFilesLoader.CameraController_Instance.GetCurrentViewingCamera();

            //make sure that we are currently using the map display feature rather than the airborne display, the outline is not hidden and a strip is selected.
            if( ConfigurationFilesLoader.TrackupView_Instance.TrackUpMode &&
                currentCamera.orthographic &&
                !ConfigurationFilesLoader.FlyPlanLoader_Instance.metaRecord.trackup_alt_dev_outline_hide &&
                ConfigurationFilesLoader.FlyPlanLoader_Instance.selectedRun.selectedStrip != null ) {

                //if color changed then update display
                if( !_insideColor.EqualsToThisColor( insideColor ) || !_outsideColor.EqualsToThisColor( outsideColor ) || !_lineColor.EqualsToThisColor( lineColor ) ) {
                    leftGo.setColors( insideColor , outsideColor , false );
                    rightGo.setColors( insideColor , outsideColor , false );
                    lineGo.setColor( lineColor , false );
                    _insideColor = insideColor;
                    _outsideColor = outsideColor;
                    _lineColor = lineColor;
                    saveColorSettings();

                }

                // The meshes are built with y at zero, so their height comes from these
                // transforms.
                if( runUpdated ) {
                    runUpdated = false;
                    leftGo.transform.position = new Vector3( 0.0f , runStartPos.y , 0.0f );
                    rightGo.transform.position = new Vector3( 0.0f , runStartPos.y , 0.0f );
                    lineGo.transform.position = new Vector3( 0.0f , runStartPos.y , 0.0f );

                    if( showDebugGos ) {
                        //these are just 2 dots marking the start and the end of the run while debugging.
                        runStartPosDebugGo.transform.position = runStartPos;
                        runEndPosDebugGo.transform.position = runEndPos;
                    }
                }
                // The mesh is rebuilt only after a new plane position. The flag is cleared after
                // rebuilding.
                if( planePositionUpdated ) {
                    updateMesh();
                    planePositionUpdated = false;
                }

                ShowDisplay();
            }
            else {
                HideDisplay();
            }

        }
        catch( Exception e ) {
            Debug.LogError( e );
        }
    }
}
