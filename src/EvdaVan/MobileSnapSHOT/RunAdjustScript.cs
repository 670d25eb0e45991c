/*
 * Lets the user drag a strip's start or end triangle along the strip in the orthographic overview
 * to move that strip end onto another photo, then sends the change over TCP. Update allows input
 * only when the viewing camera is orthographic, line adjustment is on, no run has started, ferry
 * mode is off and the job is not a PSU job. Input comes from a touch held over 500 ms or from the
 * right mouse button. A press picks a triangle with setClosestStripEndpoint. Holding slides a
 * trailing marker to the point moveEndpoint clamps onto the strip, and release picks the nearest
 * photo with setNewPhotoIndex and sends the adjustment. After sending, waitingUpdate blocks all
 * input, and nothing in this class clears it after a send.
 */
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace EvdaVan.MobileSnapSHOT
{
    public class RunAdjustScript : MonoBehaviour
    {
        string AngelComputerName = "DEV-WORKSTATION";

        Camera overviewCamera;

        /// <summary>
        /// Strip whose triangle is being dragged, or null when nothing is selected.
        /// </summary>
        FlyPlanStrip selectedStrip;

        /// <summary>
        /// Either the selected strip's start triangle or its end triangle. This tells moveEndpoint
        /// and the release step which end moves.
        /// </summary>
        GameObject selectedEndTriangleGo;

        Vector3 selectedEndPosition;

        /// <summary>
        /// Quad mesh object that Awake builds and colors; Update hides it whenever adjustment is
        /// not possible.
        /// </summary>
        GameObject selectLineGo;

        public Color32 selectLineColor;

        Color32 _selectLineColor;

        Vector3[] meshVertices;

        Vector2[] meshUvs;

        int[] meshTriangles;

        Mesh mesh;

        float linePixelWidth;
        float lineWorldWidth;

        /// <summary>
        /// Cursor or touch position converted to world space at strip depth through the overview
        /// camera.
        /// </summary>
        Vector3 cursorWorldPos;

        float maxStripDistance;

        float indicatorLength;

        bool showDebugGos;
        GameObject[] verticesGo;
        GameObject __psuGo;

        /// <summary>
        /// Measures how long the current touch has been held; reset when no finger is down.
        /// </summary>
        Stopwatch stopWatch;

        public bool turnOnRunSelect;

        /* PSU variables */

        Vector3 posOnSelectedStrip;
        /// <summary>
        /// Photo index range that setNewPhotoIndex searches, narrowed by moveEndpoint to the span
        /// the dragged end may reach.
        /// </summary>
        int firstPhotoIndex;
        int lastPhotoIndex;
        /// <summary>
        /// Photo index nearest the released point; it becomes the strip end's new photo.
        /// </summary>
        int newPhotoIndex;
        /// <summary>
        /// True after an adjustment command is sent, and input is ignored while it is true.
        /// </summary>
        public bool waitingUpdate;
        string debugString;

        /// <summary>
        /// Clears the selection and the displayer's highlight, and sets photoOnIndex and
        /// sequenceNumber to -1 on every strip. When the newer displayers are in use, it flags them
        /// to redraw. It finishes by sending ManualSequenceRunsCommand.
        /// </summary>
        public void Reset() {
            selectedStrip = null;
            selectedEndTriangleGo = null;
            if (ConfigurationFilesLoader.OverviewStripEndpointDisplayer_Instance != null) {
                ConfigurationFilesLoader.OverviewStripEndpointDisplayer_Instance.UpdateSelectedGo(selectedStrip, selectedEndTriangleGo);
            }
            for (int i = 0; i < ConfigurationFilesLoader.FlyPlanLoader_Instance.strips.Count; i++) {
                ConfigurationFilesLoader.FlyPlanLoader_Instance.strips[i].photoOnIndex = -1;
                ConfigurationFilesLoader.FlyPlanLoader_Instance.strips[i].sequenceNumber = -1;
            }
            if (ConfigurationFilesLoader.UseNewStripEndTriangleDisplayer) {
                // Unlike the UpdateSelectedGo call above, this line has no null check and depends
                // on the displayer existing whenever the flag is set.
                ConfigurationFilesLoader.OverviewStripEndpointDisplayer_Instance.stripsUpdated = true;
            }
            if (ConfigurationFilesLoader.UseNewStripDisplayers) {
                ConfigurationFilesLoader.OverviewStripDisplayer_Instance.stripsUpdated = true;
            }
            
            ConfigurationFilesLoader.TcpInteraction_Instance.ManualSequenceRunsCommand();
        }

        void Awake() {
            debugString = string.Empty;

            stopWatch = new Stopwatch();

            selectedStrip = null;

            selectedEndTriangleGo = null;

            waitingUpdate = false;


            // Default indicator color is opaque magenta; Start switches it to green for PSU jobs.
            selectLineColor = new Color32(0xff, 0x00, 0xff, 0xff);
            _selectLineColor = selectLineColor;

            // The indicator object is parented to this component's transform and starts hidden.
            selectLineGo = new GameObject();
            selectLineGo.AddComponent<MeshFilter>();
            selectLineGo.AddComponent<MeshRenderer>();

            selectLineGo.setColor(selectLineColor);

            selectLineGo.SetActive(false);
            selectLineGo.name = "Selected Strip Indicator";
            selectLineGo.transform.parent = this.transform;

            meshVertices = new Vector3[4];
            meshUvs = new Vector2[4];
            for (int i = 0; i < meshUvs.Length; ++i) meshUvs[i] = new Vector2(1f, 1f);
            // Each of the quad's two triangles is listed in both windings (0-1-2 and 2-1-0, 2-3-0
            // and 0-3-2), so the quad shows from either side.
            meshTriangles = new int[] { 0, 1, 2, 2, 1, 0, 2, 3, 0, 0, 3, 2 };

            // MeshFilter.mesh returns this filter's own mesh instance, so setting its arrays
            // affects only the indicator.
            mesh = selectLineGo.GetComponent<MeshFilter>().mesh;
            mesh.vertices = meshVertices;
            mesh.uv = meshUvs;
            mesh.triangles = meshTriangles;

            linePixelWidth = 3;

            // The overview camera is cached once in Awake, so the camera controller must already
            // exist at that point.
            overviewCamera = ConfigurationFilesLoader.CameraController_Instance.OverviewCamera;
            if (!Application.isEditor)
                showDebugGos = false;
            // The vertex marker spheres and the PSU marker sphere are created only when
            // showDebugGos is true.
            if (showDebugGos) {
                verticesGo = new GameObject[4];
                for (int i = 0; i < meshVertices.Length; ++i) {
                    verticesGo[i] = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                    verticesGo[i].transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                    verticesGo[i].SetActive(true);
                    verticesGo[i].name = "Vertices " + i;
                    verticesGo[i].transform.parent = transform;
                }

                verticesGo[0].setColor(Color.red);
                verticesGo[1].setColor(Color.green);
                verticesGo[2].setColor(Color.blue);
                verticesGo[3].setColor(Color.magenta);

                __psuGo = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                __psuGo.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                __psuGo.SetActive(true);
                __psuGo.name = "PSU select";
                __psuGo.transform.parent = transform;

                __psuGo.setColor(Color.green);
            }

        }

        // Use this for initialization
        void Start() {
            if (FlyPlanLoader.globBoolRecord.is_PSU_job) {
                selectLineColor = new Color32(0x00, 0xff, 0x00, 0xff);
                _selectLineColor = selectLineColor;
                selectLineGo.setColor(selectLineColor);
            }
        }

        /// <summary>
        /// Walks the strips from last to first, skipping hidden ones, and tests whether the
        /// position lies inside a triangle's bounds in X and Z. The start triangle is tested before
        /// the end triangle, so when a point is inside both triangles of one strip the start
        /// triangle wins. Among hits, the highest legOrder wins. On a tie the strip met first in
        /// the backwards walk, which is the later list entry, is kept. The result overwrites the
        /// selection fields even when nothing was hit, which clears them.
        /// </summary>
        FlyPlanStrip setClosestStripEndpoint(Vector3 position, out int side) {
            side = 0;
            FlyPlanStrip tempStrip = null;
            GameObject tempEndTriangleGo = null;
            int tempLegOrder = 0;
            for (int i = ConfigurationFilesLoader.FlyPlanLoader_Instance.strips.Count - 1; i >= 0; --i) {

                FlyPlanStrip strip = ConfigurationFilesLoader.FlyPlanLoader_Instance.strips[i];
                if (!strip.show)
                    continue;

                if (strip.startTriangleRenderer.bounds.ContainsInXandZ(position)) {
                    if (tempStrip == null) {
                        tempStrip = strip;
                        tempEndTriangleGo = strip.startTriangleGo;
                        tempLegOrder = strip.legOrder;
                    }
                    else {
                        // For example, if strips with legOrder 2 and 5 both contain the point, the
                        // legOrder 5 strip is selected.
                        if (strip.legOrder > tempLegOrder) {
                            tempStrip = strip;
                            tempEndTriangleGo = strip.startTriangleGo;
                            tempLegOrder = strip.legOrder;
                        }
                        else {

                        }
                    }
                }
                else if (strip.endTriangleRenderer.bounds.ContainsInXandZ(position)) {
                    if (tempStrip == null) {
                        tempStrip = strip;
                        tempEndTriangleGo = strip.endTriangleGo;
                        tempLegOrder = strip.legOrder;
                    }
                    else {
                        if (strip.legOrder > tempLegOrder) {
                            tempStrip = strip;
                            tempEndTriangleGo = strip.endTriangleGo;
                            tempLegOrder = strip.legOrder;
                        }
                        else {

                        }
                    }
                }
            }
            selectedStrip = tempStrip;
            selectedEndTriangleGo = tempEndTriangleGo;

            return selectedStrip;
        }

        /// <summary>
        /// Public entry point for picking; the choice lands in selectedStrip and
        /// selectedEndTriangleGo.
        /// </summary>
        public void showClosestStripEndpoint(Vector3 position) {
            FlyPlanStrip closestStrip;
            int side;

            closestStrip = setClosestStripEndpoint(position, out side);

        }

        /// <summary>
        /// Clamps the cursor onto the selected strip and stores the result in posOnSelectedStrip.
        /// It also narrows firstPhotoIndex and lastPhotoIndex to the photos that end may reach. The
        /// line direction is taken from the strip's full first and last photos before one end is
        /// replaced. Dragging the start limits the range to the photo before the displayed last
        /// one, and dragging the end limits it to the photo after the displayed first one, so the
        /// two ends cannot cross.
        /// </summary>
        void moveEndpoint(Vector3 pos) {
            Vector3 startPosition = ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions[selectedStrip.firstPhotoIndex].position;
            Vector3 endPosition = ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions[selectedStrip.lastPhotoIndex].position;

            firstPhotoIndex = selectedStrip.firstPhotoIndex;
            lastPhotoIndex = selectedStrip.lastPhotoIndex;

            posOnSelectedStrip = Vector3.zero;

            // Only x and z are ever set, so posOnSelectedStrip keeps y = 0 from the reset above.
            Vector3 line = new Vector3();

            line.x = (startPosition.x - endPosition.x);
            line.z = (startPosition.z - endPosition.z);

            if (selectedEndTriangleGo == selectedStrip.startTriangleGo) {
                endPosition = ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions[selectedStrip.displayedLastPhotoIndex - 1].position;
                lastPhotoIndex = selectedStrip.displayedLastPhotoIndex - 1;
            }
            else if (selectedEndTriangleGo == selectedStrip.endTriangleGo) {
                startPosition = ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions[selectedStrip.displayedFirstPhotoIndex + 1].position;
                firstPhotoIndex = selectedStrip.displayedFirstPhotoIndex + 1;
            }
            else {
                // If the selected triangle belongs to neither end, posOnSelectedStrip stays at
                // zero.
                return;
            }


            // With both ends at one point there is no segment to slide along, so the result is
            // that point.
            if (startPosition.equalToThisVector3(endPosition)) {
                posOnSelectedStrip.x = startPosition.x;
                posOnSelectedStrip.z = startPosition.z;
                return;
            }

            // A zero x difference means the strip runs along z. The x coordinate is fixed, and z
            // follows the cursor, clamped between the two ends.
            if (line.x == 0) {
                posOnSelectedStrip.x = startPosition.x;
                posOnSelectedStrip.z = pos.z;
                if (startPosition.z < endPosition.z) {
                    if (pos.z < startPosition.z) {
                        posOnSelectedStrip.z = startPosition.z;
                    }
                    else if (pos.z > endPosition.z) {
                        posOnSelectedStrip.z = endPosition.z;
                    }
                }
                else if (startPosition.z > endPosition.z) {
                    if (pos.z > startPosition.z) {
                        posOnSelectedStrip.z = startPosition.z;
                    }
                    else if (pos.z < endPosition.z) {
                        posOnSelectedStrip.z = endPosition.z;
                    }
                }
            }
            else if (line.z == 0) {
                posOnSelectedStrip.x = pos.x;
                posOnSelectedStrip.z = startPosition.z;
                if (startPosition.x < endPosition.x) {
                    if (pos.x < startPosition.x) {
                        posOnSelectedStrip.x = startPosition.x;
                    }
                    else if (pos.x > endPosition.x) {
                        posOnSelectedStrip.x = endPosition.x;
                    }
                }
                else if (startPosition.x > endPosition.x) {
                    if (pos.x > startPosition.x) {
                        posOnSelectedStrip.x = startPosition.x;
                    }
                    else if (pos.x < endPosition.x) {
                        posOnSelectedStrip.x = endPosition.x;
                    }
                }
            }
            else if (Mathf.Abs(line.x) > Mathf.Abs(line.z)) {
                posOnSelectedStrip.x = pos.x;
                posOnSelectedStrip.z = (line.z / line.x) * (pos.x - startPosition.x) + startPosition.z;
                if (startPosition.x < endPosition.x) {
                    if (posOnSelectedStrip.x < startPosition.x) {
                        posOnSelectedStrip.x = startPosition.x;
                        posOnSelectedStrip.z = startPosition.z;
                    }
                    else if (posOnSelectedStrip.x > endPosition.x) {
                        posOnSelectedStrip.x = endPosition.x;
                        posOnSelectedStrip.z = endPosition.z;
                    }
                }
                else if (startPosition.x > endPosition.x) {
                    if (posOnSelectedStrip.x > startPosition.x) {
                        posOnSelectedStrip.x = startPosition.x;
                        posOnSelectedStrip.z = startPosition.z;
                    }
                    else if (posOnSelectedStrip.x < endPosition.x) {
                        posOnSelectedStrip.x = endPosition.x;
                        posOnSelectedStrip.z = endPosition.z;
                    }
                }
            }
            else {
                // When z changes more than x, z is the driving axis and x is derived from it.
                // Driving with the steeper axis keeps the slope at 1 or below.
                posOnSelectedStrip.z = pos.z;
                posOnSelectedStrip.x = (line.x / line.z) * (pos.z - startPosition.z) + startPosition.x;
                if (startPosition.z < endPosition.z) {
                    if (posOnSelectedStrip.z < startPosition.z) {
                        posOnSelectedStrip.x = startPosition.x;
                        posOnSelectedStrip.z = startPosition.z;
                    }
                    else if (posOnSelectedStrip.z > endPosition.z) {
                        posOnSelectedStrip.x = endPosition.x;
                        posOnSelectedStrip.z = endPosition.z;
                    }
                }
                else if (startPosition.z > endPosition.z) {
                    if (posOnSelectedStrip.z > startPosition.z) {
                        posOnSelectedStrip.x = startPosition.x;
                        posOnSelectedStrip.z = startPosition.z;
                    }
                    else if (posOnSelectedStrip.z < endPosition.z) {
                        posOnSelectedStrip.x = endPosition.x;
                        posOnSelectedStrip.z = endPosition.z;
                    }
                }
            }
        }

        /// <summary>
        /// Scans the photos from firstPhotoIndex to lastPhotoIndex for the smallest
        /// squaredDistanceToInXandZ to posOnSelectedStrip. Squared distances give the same order as
        /// real ones without square roots. On a tie the lower index is kept. If the range is empty,
        /// the index stays 0.
        /// </summary>
        void setNewPhotoIndex() {
            float distance;
            float minDistance = float.MaxValue;
            int index = 0;
            for (int i = firstPhotoIndex; i <= lastPhotoIndex; i++) {
                distance = ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions[i].position.squaredDistanceToInXandZ(posOnSelectedStrip);
                if (distance < minDistance) {
                    index = i;
                    minDistance = distance;
                }
            }
            newPhotoIndex = index;
        }

        /// <summary>
        /// Reads one frame of input and runs the press, hold or release step for the current
        /// selection.
        /// </summary>
        private void SelectMoveStripEndpointAccordingToUserInput() {

            Vector3 mousePositionTmp = Vector3.zero;
            bool touchBegan = false;
            bool mouseButton = false;
            bool mouseButtonUp = false;
            bool touchCanceled = false;

            // While an adjustment command is pending, no new selection or drag is accepted.
            if (waitingUpdate) {
                return;
            }

            float minDist = float.MaxValue;

            // Touch path: a touch acts only after being held for 500 ms, and only the first finger
            // is read.
            if (Input.touchSupported)
            {

                Touch[] myTouches = Input.touches;
                if (Input.touchCount > 0)
                {
                    // The stopwatch starts on the first frame of a touch and is reset when the
                    // touch is gone, so every touch is held 500 ms before it selects.
                    if (stopWatch.ElapsedMilliseconds == 0)
                    {
                        stopWatch.Start();
                    }

                    if (stopWatch.ElapsedMilliseconds > 500)
                    {
                        mousePositionTmp = myTouches[0].position;
                        // The depth is the camera's height above the strips, so a camera looking
                        // straight down maps the point onto the strip plane.
                        mousePositionTmp.z = overviewCamera.transform.position.y - FlyPlanStrip.Height;
                        cursorWorldPos = overviewCamera.ScreenToWorldPoint(mousePositionTmp);

                        // The touch began during the hold: it selects once the hold is over.
                        touchBegan = selectedStrip == null && myTouches[0].phase != TouchPhase.Ended && myTouches[0].phase != TouchPhase.Canceled;
                        // Moved and Stationary both count as holding, so the marker follows even a
                        // finger that is not moving.
                        mouseButton = (myTouches[0].phase == TouchPhase.Moved
                                   || myTouches[0].phase == TouchPhase.Stationary);
                        mouseButtonUp = (myTouches[0].phase == TouchPhase.Ended
                                     || myTouches[0].phase == TouchPhase.Canceled);
                        touchCanceled = myTouches[0].phase == TouchPhase.Canceled;
                    }
                }
                else
                {
                    stopWatch.Reset();
                }

            }
            else
            {
                // Mouse path: the right button (index 1) gives press, hold and release directly,
                // with no delay.
                mousePositionTmp = Input.mousePosition;
                mousePositionTmp.z = overviewCamera.transform.position.y - FlyPlanStrip.Height;
                cursorWorldPos = overviewCamera.ScreenToWorldPoint(mousePositionTmp);
                touchBegan = Input.GetMouseButtonDown(1);
                mouseButton = Input.GetMouseButton(1);
                mouseButtonUp = Input.GetMouseButtonUp(1);
            }

            // A press picks a triangle, and only a successful pick is sent to the displayer for
            // highlighting.
            if (touchBegan)
            {
                showClosestStripEndpoint(cursorWorldPos);

                if (selectedStrip != null)
                {
                    ConfigurationFilesLoader.OverviewStripEndpointDisplayer_Instance.UpdateSelectedGo(selectedStrip, selectedEndTriangleGo);
                }

            }
            else if (mouseButton && selectedStrip != null)
            {
                // While held, the trailing marker follows the cursor clamped onto the strip.
                moveEndpoint(cursorWorldPos);

                ConfigurationFilesLoader.OverviewStripEndpointDisplayer_Instance.moveTrailingGo(posOnSelectedStrip);
            }
            else if (mouseButtonUp && selectedStrip != null)
            {
                // On release the nearest photo is chosen and the marker snaps onto it.
                setNewPhotoIndex();

                ConfigurationFilesLoader.OverviewStripEndpointDisplayer_Instance.moveTrailingGo(
                        ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions[newPhotoIndex].position);

                if (newPhotoIndex >= 0 && newPhotoIndex < ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions.Count)
                {
                    // Moving the start sends the strip, section and leg IDs with the old first
                    // photo index and the new index. The selection is then dropped until the
                    // update arrives. If the chosen photo equals the displayed one, the triangle
                    // is shown again and the highlight cleared.
                    if (selectedEndTriangleGo == selectedStrip.startTriangleGo)
                    {
                        if (newPhotoIndex != selectedStrip.displayedFirstPhotoIndex)
                        {
                            ConfigurationFilesLoader.TcpInteraction_Instance.AdjustALineCommandByIndex(
                                            (int)selectedStrip.id,
                                            (int)selectedStrip.sectionId,
                                            (int)selectedStrip.legId,
                                            selectedStrip.firstPhotoIndex,
                                            newPhotoIndex
                                        );
                            waitingUpdate = true;
                            selectedStrip = null;
                            selectedEndTriangleGo = null;
                        }
                        else
                        {
                            // don't move the endpoint to another photo, just display the changes
                            selectedEndTriangleGo.SetActive(true);
                            selectedStrip = null;
                            selectedEndTriangleGo = null;
                            ConfigurationFilesLoader.OverviewStripEndpointDisplayer_Instance.UpdateSelectedGo(selectedStrip, selectedEndTriangleGo);
                        }
                    }
                    else if (selectedEndTriangleGo == selectedStrip.endTriangleGo)
                    {
                        // The same as above for the end triangle, comparing against the displayed
                        // last photo and sending the old last photo index.
                        if (newPhotoIndex != selectedStrip.displayedLastPhotoIndex)
                        {
                            ConfigurationFilesLoader.TcpInteraction_Instance.AdjustALineCommandByIndex(
                                            (int)selectedStrip.id,
                                            (int)selectedStrip.sectionId,
                                            (int)selectedStrip.legId,
                                            selectedStrip.lastPhotoIndex,
                                            newPhotoIndex
                                        );
                            waitingUpdate = true;
                            selectedStrip = null;
                            selectedEndTriangleGo = null;
                        }
                        else
                        {
                            // don't move the endpoint to another photo, just display the changes
                            selectedEndTriangleGo.SetActive(true);
                            selectedStrip = null;
                            selectedEndTriangleGo = null;
                            ConfigurationFilesLoader.OverviewStripEndpointDisplayer_Instance.UpdateSelectedGo(selectedStrip, selectedEndTriangleGo);
                        }
                    }
                    else
                    {
                        // A triangle belonging to neither end is shown again and the selection
                        // cleared.
                        selectedEndTriangleGo.SetActive(true);

                        selectedStrip = null;
                        selectedEndTriangleGo = null;
                        ConfigurationFilesLoader.OverviewStripEndpointDisplayer_Instance.UpdateSelectedGo(selectedStrip, selectedEndTriangleGo);
                    }
                }

            }
        }

        // Update is called once per frame
        void Update() {
            // PSU jobs skip adjustment entirely, so they take no end-point input.
            if (FlyPlanLoader.globBoolRecord.is_PSU_job) {
                return;
            }
            Camera currentViewingCamera = ConfigurationFilesLoader.CameraController_Instance.GetCurrentViewingCamera();
            // Endpoint dragging needs an orthographic view, line adjustment on, no run started and
            // ferry mode off.
            if (currentViewingCamera.orthographic && !ConfigurationFilesLoader.SnapShotInteraction_Instance.IsRunStarted && ConfigurationFilesLoader.SnapShotInteraction_Instance.IsAdjustLine && !ConfigurationFilesLoader.FerryPlanLoader_Instance.IsFerryMode) {
                SelectMoveStripEndpointAccordingToUserInput();
            }
            else {
                // Leaving adjustment resets the hold timer, so a touch that began earlier does not
                // count toward the 500 ms.
                if (stopWatch.ElapsedMilliseconds != 0) {
                    stopWatch.Reset();
                }

                // The indicator is hidden whenever adjustment is not possible.
                if (selectLineGo.activeInHierarchy)
                    selectLineGo.SetActive(false);
            }
        }
    }
}
