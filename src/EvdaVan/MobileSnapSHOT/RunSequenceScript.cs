using System.Diagnostics;
using System.Linq;
using UnityEngine;

namespace EvdaVan.MobileSnapSHOT
{
    /// <summary>
    /// Lets the user build a flight order by picking strips on the orthographic overview map: each
    /// pick stamps the strip with the next sequence number and the end it will be entered from, and
    /// the first pick stays highlighted as the leading strip.
    /// </summary>
    public class RunSequenceScript : MonoBehaviour
    {

        private Camera overviewCamera;

        // This will be the strip currently being considered for inclusion in the sequence
        // by the user. It is also the strip that will be closest to the cursor. If the user selects 
        // it, it will be added to the sequence.
        private FlyPlanStrip selectedStrip = null;
        // 0 means not currently selecting a strip end, 
        // 2 means nearer to the "beginning" of the strip,
        // 1 means nearer to the "end" of the strip. If a strip is selected, no other strips can be.
        private Vector3 selectedEndPosition;
        /// <summary>
        /// Side encoding: 0 is no end, 2 is the end at displayedFirstPhotoIndex, 1 is the end at
        /// displayedLastPhotoIndex; photoOnIndex is set from this when the pick is committed.
        /// </summary>
        private int selectedSide=0; // the same encoding as the "ends" of a strip

        // The first strip added to the sequence.
        // It is set to null when nothing has been added to the sequence.
        private FlyPlanStrip leadingStrip = null;
        private Vector3 leadingEndPosition;
        private int leadingSide=0; // see encoding above

        /// <summary>
        /// Starts at 1 after Reset and is incremented after every committed pick, so the strip
        /// picked when it equals 1 becomes the leading strip.
        /// </summary>
        public int sequenceNumber;          // the new sequence number currently being considered for storing 
        private int _sequenceNumber;        // the last sequence number for which the leading strip has been shown
        private GameObject selectedLineGo;  // the currently selected strip with partial highlight
        public Color32 selectedLineColor;
        private Color32 _selectedLineColor; // the last partial highlight color for which the 
                                            //strip has been shown
        private Vector3[] selectedLineMeshVertices;	// when changing the lineInfo's position for
                                                    //deformation later
        private Vector2[] selectedLineMeshUvs;
        private int[] selectedLineMeshTriangles;

        private GameObject leadingLineGo;
        public Color32 leadingLineColor;
        private Color32 _leadingLineColor;
        private Vector3[] leadingLineMeshVertices;  // when changing the lineInfo's position for 
                                                    // deformation later
        private Vector2[] leadingLineMeshUvs;
        private int[] leadingLineMeshTriangles;

        private float linePixelWidth;
        private float lineWorldWidth;

        private Vector3 cursorWorldPos;
        private float maxStripDistance;
        private float indicatorLength;
        private bool showDebugGos;
        private GameObject[] verticesGo;

        private Stopwatch stopWatch;

        /// <summary>
        /// Clears the whole sequence: every strip gets sequenceNumber and photoOnIndex of -1, so
        /// getClosestStrip (which skips only sequenceNumber &gt; 0) offers all strips again, and
        /// the displayers are flagged to redraw.
        /// </summary>
        public void Reset()
        {
            sequenceNumber = 1;
            selectedStrip = null;
            selectedSide = 0;
            leadingStrip = null;
            
            for (int i= 0; i<ConfigurationFilesLoader.FlyPlanLoader_Instance.strips.Count; i++)
            {
                ConfigurationFilesLoader.FlyPlanLoader_Instance.strips[i].photoOnIndex = -1;
                ConfigurationFilesLoader.FlyPlanLoader_Instance.strips[i].sequenceNumber = -1;
            }
            if (ConfigurationFilesLoader.UseNewStripEndTriangleDisplayer)
            {
                ConfigurationFilesLoader.OverviewStripEndpointDisplayer_Instance.stripsUpdated = true;
            }
            if (ConfigurationFilesLoader.UseNewStripDisplayers)
            {
                ConfigurationFilesLoader.OverviewStripDisplayer_Instance.stripsUpdated = true;
            }
        }

        void Awake() {
            
            // Overwritten by Reset below, which sets it to 1.
            sequenceNumber = 0;
            stopWatch = new Stopwatch();

            Reset();

            selectedLineColor = new Color32(0, 255, 0, 255);
            _selectedLineColor = selectedLineColor;
            leadingLineColor = new Color32(192, 0, 192, 255);
            _leadingLineColor = leadingLineColor;

            selectedLineGo = new GameObject();
            selectedLineGo.AddComponent<MeshFilter>();
            selectedLineGo.AddComponent<MeshRenderer>();
            GameObjectExtensions.setColor(selectedLineGo, selectedLineColor, false);
            selectedLineGo.SetActive(false);	
            selectedLineGo.name = "Selected Strip Indicator";
            selectedLineGo.transform.parent = this.transform;

            // Four corners of a flat quad, filled in by updateLineGoMesh; Unity copies arrays
            // assigned to a mesh, so the mesh is reassigned after each change.
            selectedLineMeshVertices = new Vector3[4];
            selectedLineMeshUvs = new Vector2[4];

            for (int i = 0; i < selectedLineMeshUvs.Length; i++)
            {
                selectedLineMeshUvs[i] = new Vector2(1, 1);
            }

            // Each triangle appears in both windings so the quad shows from above and below
            // regardless of backface culling.
            selectedLineMeshTriangles = new int[12]
            {   0, 1, 2,
                2, 1, 0,
                2, 3, 0,
                0, 3, 2    };

            Mesh mesh = selectedLineGo.GetComponent<MeshFilter>().mesh;
            mesh.vertices = selectedLineMeshVertices;
            mesh.uv = selectedLineMeshUvs;
            mesh.triangles = selectedLineMeshTriangles;

            leadingLineGo = new GameObject();
            leadingLineGo.AddComponent<MeshFilter>();
            leadingLineGo.AddComponent<MeshRenderer>();
            GameObjectExtensions.setColor(leadingLineGo, leadingLineColor, false);
            leadingLineGo.SetActive(false);
            leadingLineGo.name = "Leading Strip Indicator";
            leadingLineGo.transform.parent = this.transform;

            leadingLineMeshVertices = new Vector3[4];
            leadingLineMeshUvs = new Vector2[4];

            for (int i = 0; i < leadingLineMeshUvs.Length; i++)
            {
                leadingLineMeshUvs[i] = new Vector2(1, 1);
            }

            leadingLineMeshTriangles = new int[12]
            {   0, 1, 2,
                2, 1, 0,
                2, 3, 0,
                0, 3, 2    };
            mesh = leadingLineGo.GetComponent<MeshFilter>().mesh;
            mesh.vertices = leadingLineMeshVertices;
            mesh.uv = leadingLineMeshUvs;
            mesh.triangles = leadingLineMeshTriangles;


            linePixelWidth = 3.0f;

            overviewCamera = ConfigurationFilesLoader.CameraController_Instance.OverviewCamera;

            // Outside the editor the debug spheres are always off; in the editor they depend on
            // the field's default, which is false.
            if (!Application.isEditor)
            {
                showDebugGos = false;
            }
            if (showDebugGos)   // for debugging, normally false
            {
                verticesGo = new GameObject[4];
                for (int i = 0; i < selectedLineMeshVertices.Length; i++)
                {
                    verticesGo[i] = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                    verticesGo[i].transform.localScale = new Vector3(1, 1, 1);
                    verticesGo[i].SetActive(true);
                    verticesGo[i].name = "Vertices " + i;
                    verticesGo[i].transform.parent = transform;
                }
                GameObjectExtensions.setColor(verticesGo[0], Color.red, false);
                GameObjectExtensions.setColor(verticesGo[1], Color.green, false);
                GameObjectExtensions.setColor(verticesGo[2], Color.blue, false);
                GameObjectExtensions.setColor(verticesGo[3], Color.magenta, false);
            }
        }

        /// <summary>
        /// Recomputes the sizes that must stay constant on screen as the orthographic camera zooms.
        /// Example: orthographicSize 100, aspect 1.5 and 1500 pixels wide give cameraWidth 300, so
        /// a 3 pixel line is 0.6 world units and the pick radius of 30 pixels is 6 world units.
        /// </summary>
        void updateBasedOnCameraZoom()
        {
            float cameraHeight, cameraWidth;
            Vector3 dummy = new Vector3();

            cameraHeight = overviewCamera.orthographicSize * 2;
            cameraWidth = overviewCamera.orthographicSize * 2 * overviewCamera.aspect;
            //determine the width according to camera's "pixels worth"
            lineWorldWidth = linePixelWidth / Screen.width * cameraWidth;
            // Both branches give the same 30 pixel pick radius.
            if (!Application.isEditor)
            {
                maxStripDistance = 30.0f / Screen.width * cameraWidth;
            }
            else
            {
                maxStripDistance = 30.0f / Screen.width * cameraWidth;
            }

            // The indicator is ten times the larger view dimension, so it is always longer than
            // the visible area.
            float indicatorLength_ToCameraWidthRatio = 10f;
            if (cameraHeight > cameraWidth)
                indicatorLength = cameraHeight * indicatorLength_ToCameraWidthRatio;
            else
                indicatorLength = cameraWidth * indicatorLength_ToCameraWidthRatio;
        }

        /// <summary>
        /// Rebuilds the quad from startPos to endPos with a world width of lineWorldWidth,
        /// offsetting each end sideways by half that width; all corners share startPos.y. An
        /// unknown name leaves both meshes unchanged.
        /// </summary>
        void updateLineGoMesh(string which, Vector3 startPos, Vector3 endPos)
        {
            GameObject o;
            Vector3[] v;
            switch (which)
            {
                case "select":
                    o = selectedLineGo;
                    v = selectedLineMeshVertices;
                    break;
                case "lead":
                    o = leadingLineGo;
                    v = leadingLineMeshVertices;
                    break;
                default:
                    return;
            }

            Mesh mesh = o.GetComponent<MeshFilter>().mesh;
            // A zero horizontal length would divide by zero below; callers only pass strips whose
            // ends differ in x or z.
            float length = Mathf.Sqrt(startPos.squaredDistanceToInXandZ(endPos));
            float dy;
            Vector3 delta = new Vector3();
            
            delta.x = (lineWorldWidth / 2) / length * (endPos.z - startPos.z);
            delta.z = (lineWorldWidth / 2) / length * (endPos.x - startPos.x);

            v[0].x = startPos.x + delta.x;
            v[0].z = startPos.z - delta.z;

            v[1].x = startPos.x - delta.x;
            v[1].z = startPos.z + delta.z;

            v[3].x = endPos.x + delta.x;
            v[3].z = endPos.z - delta.z;

            v[2].x = endPos.x - delta.x;
            v[2].z = endPos.z + delta.z;

            dy = startPos.y;
            v[0].y = dy;
            v[1].y = dy;
            v[2].y = dy;
            v[3].y = dy;

            if (showDebugGos)
            {
                verticesGo[0].transform.position = v[0];
                verticesGo[1].transform.position = v[1];
                verticesGo[2].transform.position = v[2];
                verticesGo[3].transform.position = v[3];
            }

            mesh.vertices = v;
            // Recalculate the normals of the change mesh
            mesh.RecalculateNormals();
            // It's good practice to recalculate the bounding box of the mesh when changing its shape because the camera uses the bounding box for its frustum culling calculations
            mesh.RecalculateBounds();
        }

        /// <summary>
        /// Returns the visible, not yet sequenced strip whose line lies closest to the point in the
        /// horizontal plane, within maxStripDistance, and whose perpendicular foot falls strictly
        /// between its two ends. side becomes 2 if the point is in the first half of the strip and
        /// 1 otherwise; it stays 0 when no strip is within range.
        /// </summary>
        FlyPlanStrip getClosestStrip(Vector3 position, out int side)
        {
            int i;
            FlyPlanStrip strip;
            FlyPlanStrip closestStrip = null;
            side = 0;
            updateBasedOnCameraZoom();   // Find the closest strip (distance in horizontal plane) to the mouse

            float distance;
            float closestDistance = maxStripDistance;
            float squaredLength;
            float u, pointZ, pointX;
            Vector3 low, high;
            int closestLegOrder = 0;
            
            pointX = position.x;
            pointZ = position.z;
            for (i = 0; i < ConfigurationFilesLoader.FlyPlanLoader_Instance.strips.Count; i++)
            {
                strip = ConfigurationFilesLoader.FlyPlanLoader_Instance.strips[i];
                if (!strip.show || strip.sequenceNumber > 0)    // pay no attention if strip is currently hidden or already sequenced
                {
                    continue;
                }
                // parameterizing the straight line passing throught the ends of the current strip:
                low = ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions[strip.displayedFirstPhotoIndex].position;
                high = ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions[strip.displayedLastPhotoIndex].position;
                float dx = high.x - low.x;           // the horizontal distances between the ends of the strip line
                float dz = high.z - low.z;           // project this line's direction onto the plane at low.y
                
                float relativeX = pointX - low.x;         // the local coordinate's origin is low
                float relativeZ = pointZ - low.z;

                // The perpendicular distance divides by the root of the squared length and the
                // parameter u by the squared length itself.
                squaredLength = dx * dx + dz * dz;
                if (squaredLength == 0)	// skip if no length
                {
                    continue;
                }

                distance = Mathf.Abs((relativeZ) * dx - (relativeX) * dz) / Mathf.Sqrt(squaredLength);    // distance from picked point to the current strip's line
                // Distance ties go to the strip with the higher legOrder.
                if (distance < closestDistance || (distance == closestDistance && strip.legOrder > closestLegOrder))   // rare case, prefer higher legOrder
                {
                    // now if the closest point (parametrically) is actually on the strip...
                    u = (dz * relativeZ + dx * relativeX) / squaredLength;
                    // u is the position of the perpendicular foot along the strip, 0 at the first
                    // photo and 1 at the last; a point beyond either end is never picked, even if
                    // it is close to the extended line.
                    if (u > 0 && u < 1)
                    {
                        closestDistance = distance; // make this new line the selectedStrip's baseline
                        closestStrip = strip;
                        closestLegOrder = strip.legOrder;
                        if (u <= .5)
                            side = 2;
                        else
                            side = 1;
                    }
                }
            }

            //  a strip already in the sequence is never returned as the result.
            if (closestStrip != null)
            {
                if (closestStrip.sequenceNumber > 0)
                {
                    closestStrip = null;
                }
            }
            return closestStrip;
        }

        /// <summary>
        /// Draws the selection indicator from the chosen end toward the strip and past it by
        /// indicatorLength; hides it when nothing is in range.
        /// </summary>
        public void showClosestStrip(Vector3 position)
        {
            FlyPlanStrip strip;
            int side;
            strip = getClosestStrip(position, out side);
            selectedStrip = strip;
            selectedSide = side;
            if (strip == null || side == 0)
            {
                if (selectedLineGo.activeSelf)
                    selectedLineGo.SetActive(false);
                return;
            }

            Vector3 lowPos, highPos, delta, smallEnd;
            float length;

            if(side == 1) {
                lowPos = ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions[strip.displayedFirstPhotoIndex].position;
                highPos = ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions[strip.displayedLastPhotoIndex].position;
                selectedEndPosition = highPos;
                length = Mathf.Sqrt(lowPos.squaredDistanceToInXandZ(highPos));
                delta = highPos - lowPos;
                // Scaling by indicatorLength / length makes the indicator indicatorLength long in
                // the horizontal plane whatever the strip length; lowPos here is the opposite end
                // from the selected one.
                smallEnd = (indicatorLength / length) * delta + lowPos;
            }
            else {
                lowPos = ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions[strip.displayedLastPhotoIndex].position;
                highPos = ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions[strip.displayedFirstPhotoIndex].position;
                selectedEndPosition = highPos;
                length = Mathf.Sqrt(lowPos.squaredDistanceToInXandZ(highPos));
                delta = highPos - lowPos;
                smallEnd = (indicatorLength / length) * delta + lowPos;
            }
            // Raised one unit so the indicator draws above the strip at the same height.
            lowPos.y += 1f;
            smallEnd.y += 1f;
            updateLineGoMesh("select", lowPos, smallEnd);

            // update color if "theme" has changed:
            if(!_selectedLineColor.EqualsToThisColor(selectedLineColor)) {
                GameObjectExtensions.setColor(selectedLineGo, selectedLineColor, false);
                _selectedLineColor = selectedLineColor;
            }
            if (!selectedLineGo.activeSelf)
                selectedLineGo.SetActive(true);
        }

        /// <summary>
        /// Same drawing as showClosestStrip for the first strip of the sequence.
        /// </summary>
        public void showLeadingStrip()
        {
            if (leadingStrip == null || leadingSide == 0)
            {
                if (leadingLineGo.activeSelf)
                {
                    leadingLineGo.SetActive(false);
                }
                return;
            }
            Vector3 lowPos, highPos, delta, smallEnd;
            float length;

            if (leadingSide == 1)
            {
                lowPos = ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions[leadingStrip.displayedFirstPhotoIndex].position;
                highPos = ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions[leadingStrip.displayedLastPhotoIndex].position;
                length = Mathf.Sqrt(lowPos.squaredDistanceToInXandZ(highPos));
                delta = highPos - lowPos;
                smallEnd = (indicatorLength / length) * delta + lowPos;
            }
            else
            {
                lowPos = ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions[leadingStrip.displayedLastPhotoIndex].position;
                highPos = ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions[leadingStrip.displayedFirstPhotoIndex].position;
                length = Mathf.Sqrt(lowPos.squaredDistanceToInXandZ(highPos));
                delta = highPos - lowPos;
                smallEnd = (indicatorLength / length) * delta + lowPos;
            }
            lowPos.y += 1f;
            smallEnd.y += 1f;
            updateLineGoMesh("lead", lowPos, smallEnd);

            // update color if "theme" has changed:
            if (!_leadingLineColor.EqualsToThisColor(leadingLineColor))
            {
                GameObjectExtensions.setColor(leadingLineGo, leadingLineColor, false);
                _leadingLineColor = leadingLineColor;
            }
            if (!leadingLineGo.activeSelf)
                leadingLineGo.SetActive(true);
        }


        /// <summary>
        /// Moves the highlight with the cursor and commits the highlighted strip when a right mouse
        /// button is released or a held touch ends.
        /// </summary>
        void selectStripAccordingToUserInput()
        {
            Vector3 mousePosition = Vector3.zero;
            bool startSelecting = false;
            bool selecting = false;
            bool stopSelecting = false;
            bool isTouchEnd = false;
            if (Input.touchSupported)
            {
                Touch[] touches = Input.touches;
                if (Input.touchCount > 0)
                {
                    // Starts timing on the first frame of a touch; only touches held longer than
                    // 500 ms move the highlight or can commit a pick.
                    if (stopWatch.ElapsedMilliseconds == 0)
                    {
                        stopWatch.Start();
                    }
                    if (stopWatch.ElapsedMilliseconds > 500)  // if the touch has been held long enough
                    {
                        mousePosition = touches[0].position;
                        // The ScreenToWorldPoint depth is the camera's height above the strip
                        // height, so the world point lies on the strips' plane.
                        mousePosition.z = overviewCamera.transform.position.y - FlyPlanStrip.Height;
                        cursorWorldPos = overviewCamera.ScreenToWorldPoint(mousePosition);
                        // Cleared first so a stale choice is never committed when nothing is in
                        // range.
                        selectedStrip = null;	// prepare to choose a new closestStrip
                        showClosestStrip(cursorWorldPos);	// interactively show the closest strip to the mousePosition in world coordinates
                        startSelecting = touches[0].phase == TouchPhase.Began;
                        selecting = touches[0].phase == TouchPhase.Moved || touches[0].phase == TouchPhase.Stationary;
                        stopSelecting = touches[0].phase == TouchPhase.Ended || touches[0].phase == TouchPhase.Canceled;
                        isTouchEnd = touches[0].phase == TouchPhase.Canceled;
                    }
                }
                else
                {
                    stopWatch.Reset();
                }
            }
            else
            {
                mousePosition = Input.mousePosition;
                mousePosition.z = overviewCamera.transform.position.y - FlyPlanStrip.Height;
                cursorWorldPos = overviewCamera.ScreenToWorldPoint(mousePosition);
                selectedStrip = null;	// prepare to choose a new closestStrip 
                showClosestStrip(cursorWorldPos);   // interactively show the closest strip to the mousePosition in world coordinates
                startSelecting = Input.GetMouseButtonDown(1);
                selecting = Input.GetMouseButton(1);
                stopSelecting = Input.GetMouseButtonUp(1);
            }

            if (stopSelecting)
            {
                if (selectedStrip != null)
                {
                    // Committing stores the sequence number and the photo the run starts on; side
                    // 0 cannot reach here because showClosestStrip clears selectedStrip when side
                    // is 0.
                    selectedStrip.sequenceNumber = sequenceNumber;
                    switch(selectedSide)
                    {
                        case 1:
                            selectedStrip.photoOnIndex = selectedStrip.displayedLastPhotoIndex;
                            break;
                        case 2:
                            selectedStrip.photoOnIndex = selectedStrip.displayedFirstPhotoIndex;
                            break;
                        default:
                            break;
                    }
                    // done referencing the selectedStrip:
                    if (sequenceNumber == 1) // this is the first line of the sequence:
                    {
                        leadingStrip = selectedStrip;
                        leadingSide = selectedSide;
                    }
                    sequenceNumber++;
                    // update the visuals to reflect what has been selected:
                    if (ConfigurationFilesLoader.UseNewStripEndTriangleDisplayer)
                    {
                        ConfigurationFilesLoader.OverviewStripEndpointDisplayer_Instance.stripsUpdated = true;
                    }
                    if (ConfigurationFilesLoader.UseNewStripDisplayers)   
                    {
                        ConfigurationFilesLoader.OverviewStripDisplayer_Instance.stripsUpdated = true;
                    }
                }
            }
        }

        /// <summary>
        /// Selection works only in the orthographic overview while picking a sequence before a run
        /// starts and outside ferry mode; otherwise the pending touch timer is reset and both
        /// indicators are hidden.
        /// </summary>
        void Update()
        {
            Camera camera = ConfigurationFilesLoader.CameraController_Instance.GetCurrentViewingCamera();
            updateBasedOnCameraZoom();
            if (camera.orthographic && 
                !ConfigurationFilesLoader.SnapShotInteraction_Instance.IsRunStarted 
                && ConfigurationFilesLoader.SnapShotInteraction_Instance.IsPickSequence
                && !ConfigurationFilesLoader.FerryPlanLoader_Instance.IsFerryMode)
            {
                // handle mouse events:
                selectStripAccordingToUserInput();
                // repaint the lastStrip if user selected a new line segment:
                if (leadingStrip != null)
                    showLeadingStrip();

            }
            else if (camera.orthographic)
            {
                //stop running stopwatch is user just pressed and held but then movesAway
                if (stopWatch.ElapsedMilliseconds != 0)
                {
                    stopWatch.Reset();
                }
                // hide lines if no longer in overview (so no longer allow selection of strips):
                if(selectedLineGo.activeSelf)
                    selectedLineGo.SetActive(false);
                if(leadingLineGo.activeSelf)
                    leadingLineGo.SetActive(false);
                
            }
            else if (!camera.orthographic || ConfigurationFilesLoader.SnapShotButtonPanel_Instance.TrackupButton.IsTrackup)
            {
                if (selectedLineGo.activeSelf)
                    selectedLineGo.SetActive(false);
                if (leadingLineGo.activeSelf)
                    leadingLineGo.SetActive(false);
            }
        }
    }
}
