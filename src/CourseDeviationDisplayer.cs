/*
 * Draws a flat mesh on the ground plane that shows how far the airplane and its heading point sit
 * from the selected run line. The run's two ends come either from flight plan photo positions or
 * from the safe zone corners. Each received airplane position is projected onto that line, and
 * Update then rebuilds the mesh once. The mesh is shown only while track-up conditions hold. The
 * display color is kept in PlayerPrefs as a space-separated "r g b a" string.
 */
using UnityEngine;
using System;
using EvdaVan.MobileSnapSHOT;
using static EvdaVan.MobileSnapSHOT.ConfigurationFilesLoader;

public class CourseDeviationDisplayer : MonoBehaviour
{
    Vector3 runStartPos;
    Vector3 runEndPos;
    /// <summary>
    /// The squared X/Z length of the run, used as the divisor when projecting onto it, so a run end
    /// must be set before any airplane position is processed.
    /// </summary>
    float squaredRunDistance;
    /// <summary>
    /// Only x and z are written; y keeps its default of 0.
    /// </summary>
    Vector3 runDistanceXZ;
    Vector3 planePosition;//real time airplane location
    Vector3 coursePosition;
    Vector3 intersectionStart;
    Vector3 intersectionMid;
    Vector3 intersectionEnd;
    /// <summary>
    /// True when Utility.getSegmentIntersection reports that the plane-to-course segment crosses
    /// the segment between the two projected points.
    /// </summary>
    bool intersected;
    float progress;

    GameObject go;
    Vector3[] meshVertices;
    Vector2[] meshUv;
    int[] meshTriangles;

    /// <summary>
    /// Set for each received position and cleared once Update has rebuilt the mesh, so the mesh is
    /// rebuilt at most once per position and only while displayed.
    /// </summary>
    bool planePositionUpdated;

    public bool colorsSetByServer = true;
    /// <summary>
    /// Color.clear means no color was given in the inspector, which makes initialization load the
    /// saved color.
    /// </summary>
    public Color32 displayColor = Color.clear;
    /// <summary>
    /// The color last applied to the mesh object, compared with displayColor each frame.
    /// </summary>
    private Color32 _displayColor;
    string displayColorKey;
    bool needInit;

    void deleteColorSetting()
    {
        PlayerPrefs.DeleteKey(displayColorKey);
    }

    public void resetColorSaved()
    {
        // This is the same value that getColorSetting falls back to when nothing is saved.
        displayColor = new Color32(255, 255, 128, 255);
        saveColorSetting();
    }

    public void saveColorSetting()
    {
        // For example, the default color is stored as "255 255 128 255".
        PlayerPrefs.SetString(displayColorKey, string.Empty + displayColor.r + ' ' + displayColor.g + ' ' + displayColor.b + ' ' + displayColor.a);
    }

    public void getColorSetting()
    {
        string colorString = PlayerPrefs.GetString(displayColorKey, "255 255 128 255");
        displayColor = ColorParser.ParseColor32Strings(colorString, ' ');
    }

    void initialization()
    {
        displayColorKey = "CourseDeviationColor";
        go = new GameObject();
        go.AddComponent<MeshFilter>();
        go.AddComponent<MeshRenderer>();
        needInit = true;

        // A color set in the inspector takes precedence over the saved one.
        if (displayColor == Color.clear)
        {
            getColorSetting();
        }

        go.setColor(displayColor);
        _displayColor = displayColor;
        go.name = "Course Deviation";
        // The mesh object starts hidden and is a child of this object, so Update alone decides
        // when it appears.
        go.SetActive(false);
        go.transform.parent = this.transform;
    }

    void causeExcetion()
    {
        double result;
        int demo = 0;
        try
        {
            result = 10;
            result = 10 / demo;
        }
        catch (Exception e)
        {
            Debug.LogError("causeExcetion()");
            Debug.LogError(e);
            Debug.LogError(e.StackTrace);
            Debug.LogError(e.StackTrace);
            Debug.LogError("Inner exception: " + e.InnerException);
            Debug.LogError("Source exception: " + e.Source);
            Debug.LogError("TargetSite exception: " + e.TargetSite);
            Debug.LogError("HelpLink exception: " + e.HelpLink);
            Debug.LogError("Message exception: " + e.Message);
        }
    }

    void Awake()
    {
        // Runs in Awake so the mesh object exists before any update method or Update touches it.
        initialization();
    }

    public void updateBasedOnRunSelected()
    {
        runStartPos = FlyPlanLoader_Instance.photoPositions[FlyPlanLoader_Instance.selectedRun.approachingPhotoIndex].position;
        runEndPos = FlyPlanLoader_Instance.photoPositions[FlyPlanLoader_Instance.selectedRun.exitingPhotoIndex].position;

        // Both ends share one height, so the run line and everything projected onto it lie in a
        // single horizontal plane.
        runStartPos.y = HeightManager.getHeight("course deviation");
        runEndPos.y = runStartPos.y;

        updateRunFields();
    }

    private void updateRunFields()
    {
        runDistanceXZ.x = runEndPos.x - runStartPos.x;
        runDistanceXZ.z = runEndPos.z - runStartPos.z;
        squaredRunDistance = Mathf.Pow(runDistanceXZ.x, 2) + Mathf.Pow(runDistanceXZ.z, 2);
    }

    public void UpdateBasedOnSafeZone()
    {
        if (FlyPlanLoader.globBoolRecord.is_PSU_job)
        {
            // The run starts at the midpoint of corners 1 and 4 and ends at the midpoint of
            // corners 2 and 3. This applies only to PSU jobs; otherwise the run is left unchanged.
            runStartPos = TrackUpViewScript.SafeZoneCorner1 * 0.5f + TrackUpViewScript.SafeZoneCorner4 * 0.5f;
            runEndPos = TrackUpViewScript.SafeZoneCorner2 * 0.5f + TrackUpViewScript.SafeZoneCorner3 * 0.5f;
            runStartPos.y = HeightManager.getHeight("course deviation");
            runEndPos.y = runStartPos.y;
            updateRunFields();
        }
    }

    public void updateBasedOnAirplanePosition()
    {
        coursePosition = AirplaneController_Instance.getHeadingPoints(1);
        planePosition = AirplaneController_Instance.receivedPosition;
        // Both points are flattened to the run's height, so the projection and the intersection
        // test are purely horizontal.
        coursePosition.y = runStartPos.y;
        planePosition.y = runStartPos.y;

        updateIntersections();

        planePositionUpdated = true;
    }

    void updateIntersections()
    {
        float progress;

        // This computes the normalized projection of the plane onto the run. For a run from (0,0)
        // to (10,0), runDistanceXZ is (10,0) and the squared length is 100. A plane at (4,3) gives
        // (4*10+3*0)/100 = 0.4, so intersectionStart is (4,0).
        progress = ((planePosition.x - runStartPos.x) * runDistanceXZ.x + (planePosition.z - runStartPos.z) * runDistanceXZ.z) / squaredRunDistance;

        intersectionStart.x = runStartPos.x + progress * runDistanceXZ.x;
        intersectionStart.z = runStartPos.z + progress * runDistanceXZ.z;

        progress = ((coursePosition.x - runStartPos.x) * runDistanceXZ.x + (coursePosition.z - runStartPos.z) * runDistanceXZ.z) / squaredRunDistance;

        intersectionEnd.x = runStartPos.x + progress * runDistanceXZ.x;
        intersectionEnd.z = runStartPos.z + progress * runDistanceXZ.z;

        intersected = Utility.getSegmentIntersection(planePosition, coursePosition, intersectionStart, intersectionEnd, out intersectionMid);

        // The projection formulas write only x and z, so the heights are set here afterwards.
        intersectionStart.y = runStartPos.y;
        intersectionEnd.y = runStartPos.y;
        intersectionMid.y = runStartPos.y;
    }

    void updateMesh()
    {
        Mesh courseDeviationMesh = go.GetComponent<MeshFilter>().mesh;

        if (courseDeviationMesh == null)
        {
            return;
        }

        if (intersected)//case 4
        {
            // Two triangles meet at the crossing point: intersectionStart, planePosition and
            // intersectionMid on the plane side, intersectionMid, intersectionEnd and
            // coursePosition on the course side.
            meshVertices = new Vector3[5]{
                intersectionStart,
                planePosition, 
                intersectionMid, 
                intersectionEnd, 
                coursePosition
            };

            // Every UV is zero, so any texture is sampled at one spot only.
            meshUv = new Vector2[5] {
                new Vector2(0, 0),
                new Vector2(0, 0),
                new Vector2(0, 0),
                new Vector2(0, 0),
                new Vector2(0, 0)
            };
            
            // Each face is listed in both windings so that it is visible from above and from
            // below.
            meshTriangles = new int[12]{
                0, 1, 2,
                2, 1, 0,
                2, 3, 4,
                4, 3, 2
            };
        }
        else if (planePosition.squaredDistanceToInXandZ(intersectionStart) < coursePosition.squaredDistanceToInXandZ(intersectionEnd))//case 1
        {
            // A quadrilateral is drawn when the plane lies closer to the run than the course point
            // does, split into triangles 0-1-2 and 2-3-0.
            meshVertices = new Vector3[4]{
                intersectionStart,
                planePosition,
                coursePosition,
                intersectionEnd,
            };

            meshUv = new Vector2[4] {
                new Vector2(0, 0),
                new Vector2(0, 0),
                new Vector2(0, 0),
                new Vector2(0, 0)
            };
            

            meshTriangles = new int[12]{
                0,1,2,
                2,1,0,

                2,3,0,
                0,3,2
            };
        }
        else//case 2 and 3
        {

        }

        // Clearing first lets a vertex array of a different size be assigned without the old
        // triangles indexing past it.
        courseDeviationMesh.Clear();
        courseDeviationMesh.vertices = meshVertices;
        courseDeviationMesh.triangles = meshTriangles;
        courseDeviationMesh.uv = meshUv;
        courseDeviationMesh.RecalculateNormals();
        courseDeviationMesh.RecalculateBounds();
    }

    void ChangeColor()
    {

    }

    void HideDisplay()
    {
        // The activeInHierarchy guards skip the SetActive call when the state already matches.
        if (go.activeInHierarchy)
        {
            go.SetActive(false);
        }
    }

    void ShowDisplay()
    {
        if (!go.activeInHierarchy)
        {
            go.SetActive(true);
        }
    }

	// Update is called once per frame
	void Update () {

        // The display appears only in track-up mode, when the flight plan does not hide the
        // outline, and when the established flag is set.
        if (TrackupView_Instance.TrackUpMode
            && !FlyPlanLoader_Instance.metaRecord.trackup_course_dev_outline_hide
            && FlyPlanLoader.boolRecord.established)
        {
            // A color changed at runtime is applied to the mesh and saved once, not every frame.
            if (!_displayColor.EqualsToThisColor(displayColor))
            {
                go.setColor(displayColor);
                _displayColor = displayColor;
                saveColorSetting();
            }

            if (planePositionUpdated)
            {
                updateMesh();
                planePositionUpdated = false;
            }

            // The display is shown even without a new position, so the last mesh stays visible.
            ShowDisplay();
        }
        else
        {
            HideDisplay();
        }
	}
}
