/*
 * Draws a fly plan's strips over an orthographic overview camera as flat coloured quads, with a
 * grey full-length line under each blue-leg strip, a sequence label per strip, a purple indicator
 * running off from the leading strip, and a shaft-and-two-ticks highlight for the selected strip
 * or, in PSU jobs, a line to the safe zone. createLegGos must run once first: it builds templates
 * and parents, makes one set of clones per strip and stores them on each FlyPlanStrip. Each Update
 * then reads the current camera, converts millimetre widths into world units, and repositions the
 * strip clones when sizes or strip data changed. It then picks which groups to show from trackup,
 * ferry, selection and PSU state. Other code feeds in changes through stripsUpdated,
 * UpdateIndividualStripGo, UpdateBasedOnRunSelected and UpdateBasedOnSafeZone.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using UnityEngine;
using UnityEngine.UI;


namespace EvdaVan.MobileSnapSHOT
{
    public class OverviewStripDisplayer : MonoBehaviour
    {
        // variables for all legs
        //    different sets for each leg, though the same set is then used for each strip
        private GameObject[] legTemplateGos;
        /// <summary>
        /// Like the other per-leg arrays below, this is indexed by the LegChoices values, 0 for
        /// full through 3 for black; each list collects the strip clones made for that leg in
        /// createLegGos.
        /// </summary>
        private List<GameObject>[] legLineGos;
        private Color32[] legColors;
        /// <summary>
        /// One unit-square mesh per leg, shared by its template and by the clones made from it;
        /// each clone gets its size from its transform scale, not from edits to this mesh.
        /// </summary>
        private Mesh[] sharedLegMesh;
        /// <summary>
        /// Wanted on-screen widths in millimetres; legLineWidths holds the same widths converted to
        /// world units for the current camera, and legLineScale carries them in x with y and z left
        /// at 1.
        /// </summary>
        private float[] legLineMmWidths;
        private float[] legLineWidths;
        private Vector3[] legLineScale;
        private Vector3[][] legMeshVertices;
        private Vector2[][] legMeshUvs;
        private int[][] legMeshTriangles;
        /// <summary>
        /// Per-leg height offsets, all below zero and running from -0.40 for full up to -0.10 for
        /// black, so overlapping legs sit at distinct heights in a fixed order.
        /// </summary>
        private float[] legHeightOffsets;
        private GameObject[] legParentGo;

        // variables for selected strip
        private GameObject legSelectedGo;
        /// <summary>
        /// legSelectedGo is the parent whose active state shows or hides the shaft and both ticks
        /// together; when it is inactive, Update also takes that as a sign that the children must
        /// be laid out again.
        /// </summary>
        private GameObject legSelectedShaftGo;
        private GameObject legSelectedTickOneGo;
        private GameObject legSelectedTickTwoGo;
        /// <summary>
        /// Tick length (6 mm) and shaft or tick thickness (0.7 mm) in millimetres; legSelectedWidth
        /// and legSelectedLineWidth hold their world-unit conversions.
        /// </summary>
        private float legSelectedMmWidth;
        private float legSelectedWidth;
        private float legSelectedLineMmWidth;
        private float legSelectedLineWidth;

        // variables for all sequence numbers
        private GameObject sequenceTemplateGo;
        private GameObject sequenceParentGo;
        private Color32 textColor;
        /// <summary>
        /// sequenceTextSize is the world size of sequenceTextMmSize multiplied by
        /// sequenceTextScaling, and it is applied as the uniform scale of every label.
        /// </summary>
        private float sequenceTextMmSize;
        private float sequenceTextSize;  // in world units
        private float sequenceTextScaling;

        // variables for Lead indicator
        public Color32 leadingLineColor;
        /// <summary>
        /// Colour last applied to leadingLineGo, compared with the public leadingLineColor so that
        /// showLeadingStrip recolours the indicator only after that field changes.
        /// </summary>
        private Color32 _leadingLineColor;
        private GameObject leadingLineGo;
        private Vector3[] leadingLineMeshVertices;
        private Vector2[] leadingLineMeshUvs;
        private int[] leadingLineMeshTriangles;
        /// <summary>
        /// World length of the leading indicator; UpdateBasedOnCameraZoom sets it to ten times the
        /// larger side of the view, so the line reaches past the edge of the screen.
        /// </summary>
        private float indicatorLength;

        // variables not individually collected
        private FlyPlanStrip leadingStrip;
        /// <summary>
        /// Set by other code to ask the next Update to refresh strip transforms and labels; Update
        /// clears it after a full pass, but keeps it while the overview is hidden.
        /// </summary>
        public bool stripsUpdated;
        private bool stripSelected;
        private Camera currentCamera;
        /// <summary>
        /// Raised by UpdateBasedOnCameraZoom when any converted width differs from its previous
        /// value; it drives repositioning of strip clones, full-length lines and the highlight, and
        /// Update clears it at the end.
        /// </summary>
        private bool sizeChanged;
        /// <summary>
        /// Cached visibility of the four leg parents, which lets hideLegStrips, showLegStrips and
        /// showOnlyFullLengthLeg skip their loops when the legs are already in the wanted state.
        /// </summary>
        private ShowStatus showStatus;

        // for debugging main thread or coroutine thread
        private bool showDebugGos = false;
        /// <summary>
        /// Debug cubes that are only created in the editor; when showDebugGos is set, Update
        /// alternates updateGo between red and magenta on every frame.
        /// </summary>
        private GameObject updateGo;
        private GameObject coroutineGo;

        /// <summary>
        /// The enum values double as indices into all the per-leg arrays, so a strip's legId cast
        /// to int must fall between 0 and 3.
        /// </summary>
        [DefaultValueAttribute (LegChoices.blue)]
        enum LegChoices
        {
            full,
            blue,
            red,
            black
        }

        private bool activeEditing;
        private float editUpdateInterval;
        private float standardUpdateInterval;

        private enum ShowStatus {hideAll, showAll, showFullLengthOnly};

        /// <summary>
        /// Toggled on each frame together with the debug cube to switch updateGo's colour.
        /// </summary>
        private bool setRed = true;

        /// <summary>
        /// In a PSU job, the line to the safe zone is drawn only after UpdateBasedOnSafeZone sets
        /// this; Update clears it when no strip is selected, and createLegGos clears it at the
        /// start.
        /// </summary>
        private bool safeZoneUpdate = false;
        /// <summary>
        /// Camera aspect and orthographic size from the last conversion; both start at 0, so the
        /// first call with a real camera does the conversion.
        /// </summary>
        private float previousCameraAspect;
        private float previousCameraOrthoSize;

        /// <summary>
        /// Returns the height offset for a leg order from 0 to 3; the array exists only after
        /// createLegGos, and any other index throws IndexOutOfRangeException.
        /// </summary>
        public float getLegOffset (int legOrder)
        {
            return legHeightOffsets [legOrder];
        }

        /// <summary>
        /// Builds the inactive label template that is cloned once per strip: a bold TextMesh turned
        /// 90 degrees about X, with a white square child behind it. textColor must be set before
        /// this call because it is copied into the text material here.
        /// </summary>
        private void initTemplateLabelGo ()
        {
            sequenceTemplateGo = new GameObject ();
            sequenceTemplateGo.AddComponent <MeshRenderer> ();
            sequenceTemplateGo.AddComponent <TextMesh> ();
            TextMesh tm = sequenceTemplateGo.GetComponent <TextMesh> ();
            // Loads the font at Fonts/arialbd from Resources; if it is not found, font is null and
            // the next line throws, and createLegGos catches that.
            Font font = (Font)Resources.Load ("Fonts/arialbd");
            tm.font = font;
            Material material = font.material;
            tm.GetComponent <Renderer> ().material = material;
            tm.alignment = TextAlignment.Center;
            tm.color = Color.gray;
            tm.anchor = TextAnchor.MiddleCenter;
            tm.fontStyle = FontStyle.Bold;
            tm.fontSize = 512;
            tm.lineSpacing = 2.0f;
            tm.characterSize = 1.0f;
            // Placeholder digits; UpdateStripGos parses each clone's text as an integer before
            // replacing it, so this text must stay numeric.
            tm.text = "123";
            tm.richText = false;

            sequenceTemplateGo.GetComponent<Renderer> ().material.shader = Shader.Find ("GUI/3D Text Shader");
            sequenceTemplateGo.GetComponent <Renderer> ().material.color = textColor;
            sequenceTemplateGo.name = "Sequence Number template";
            sequenceTemplateGo.transform.parent = this.transform;
            //		I suspect it does not matter what I set the position as I will be setting this value for each indivdiaul labelGo
            sequenceTemplateGo.transform.localPosition = Vector3.zero;
            sequenceTemplateGo.transform.Rotate (new Vector3 (90, 0, 0));
            // Kept inactive so the template itself is never drawn; UpdateStripGos activates the
            // clones one at a time.
            sequenceTemplateGo.SetActive (false);
            // The background must stay the first child of the label, because createLegGos takes
            // child index 0 of each clone as its background and UpdateStripGos resizes it by digit
            // count.
            GameObject labelBackgroundGo = new GameObject ();
            labelBackgroundGo.AddComponent<MeshFilter> ();
            labelBackgroundGo.AddComponent<MeshRenderer> ();
            GameObjectExtensions.setColor (labelBackgroundGo, Color.white);

            // set to a 1x1 square
            //		I suspect it does not matter what I set the scale as I will be setting this value for each indivdiaul labelGo
            Vector3[] squareMeshVertices = new Vector3[]{
                new Vector3 (-0.5f, 0, 0.5f),
                new Vector3 (-0.5f, 0, -0.5f),
                new Vector3 (0.5f, 0, -0.5f),
                new Vector3 (0.5f, 0, 0.5f)

            };
            Vector2[] squareMeshUvs = new Vector2[]{
                new Vector2 (0, 0),
                new Vector2 (0, 0),
                new Vector2 (0, 0),
                new Vector2 (0, 0)
            };
            // Each triangle is listed in both windings, as 0-1-2 and 2-1-0, so the quad is drawn
            // whichever face the camera sees.
            int[] squareTriangles = new int[]{
                0,
                1,
                2,
                2,
                1,
                0,
                0,
                2,
                3,
                3,
                2,
                0
            };
            Mesh squareMesh = new Mesh ();
            squareMesh.vertices = squareMeshVertices;
            squareMesh.uv = squareMeshUvs;
            squareMesh.triangles = squareTriangles;
            labelBackgroundGo.GetComponent<MeshFilter> ().sharedMesh = squareMesh;
            labelBackgroundGo.transform.parent = sequenceTemplateGo.transform;
            labelBackgroundGo.name = "Text Background";
        }

        /// <summary>
        /// Turns the debug cubes off in player builds; in the editor they appear only if
        /// showDebugGos is set to true in code.
        /// </summary>
        void Awake ()
        {
            if (Application.isEditor == false)
                showDebugGos = false;

            if (showDebugGos) {
                updateGo = GameObject.CreatePrimitive (PrimitiveType.Cube);
                updateGo.transform.localScale = new Vector3 (10, 10, 10);
                updateGo.SetActive (true);
                updateGo.name = "Update Go";
                GameObjectExtensions.setColor (updateGo, Color.red);
                updateGo.transform.parent = this.transform;
                coroutineGo = GameObject.CreatePrimitive (PrimitiveType.Cube);
                coroutineGo.transform.localScale = new Vector3 (10, 10, 10);
                coroutineGo.SetActive (true);
                coroutineGo.name = "Coroutine Go";
                GameObjectExtensions.setColor (coroutineGo, Color.green);
                coroutineGo.transform.parent = this.transform;
            }
        }

        /// <summary>
        /// Start only sets the update intervals and the editing flag; every drawing object comes
        /// from createLegGos.
        /// </summary>
        void Start ()
        {
            editUpdateInterval = 0.1f;
            standardUpdateInterval = 0.5f;
            activeEditing = false;
        }

        /// <summary>
        /// The label parent also holds the leading indicator, so hiding labels hides the indicator
        /// too; the activeSelf check avoids calling SetActive when nothing would change.
        /// </summary>
        void hideSequenceNumbers ()
        {
            if (sequenceParentGo.activeSelf == true)
                sequenceParentGo.SetActive (false);
        }

        void showSequenceNumbers ()
        {
            if (sequenceParentGo.activeSelf == false)
                sequenceParentGo.SetActive (true);
        }

        /// <summary>
        /// Deactivating a leg parent hides every strip clone under it without touching the clones'
        /// own active flags, which UpdateStripGos manages strip by strip.
        /// </summary>
        void hideLegStrips ()
        {
            if (showStatus == ShowStatus.hideAll)
                return;
            for (int i = 0; i < legParentGo.Length; i++) {
                if (legParentGo [i].activeInHierarchy == true)
                    legParentGo [i].SetActive (false);
            }
            showStatus = ShowStatus.hideAll;
        }

        void showLegStrips ()
        {
            if (showStatus == ShowStatus.showAll)
                return;
            for (int i = 0; i < legParentGo.Length; i++) {
                if (legParentGo [i].activeInHierarchy == false)
                    legParentGo [i].SetActive (true);
            }
            showStatus = ShowStatus.showAll;
        }

        /// <summary>
        /// Used while a strip is selected outside PSU jobs: only the grey full-length lines at
        /// index 0 stay visible under the highlight.
        /// </summary>
        void showOnlyFullLengthLeg ()
        {
            if (showStatus == ShowStatus.showFullLengthOnly)
                return;
            if (legParentGo [0].activeSelf == false)
                legParentGo [0].SetActive (true);
            for (int i = 1; i < legParentGo.Length; i++) {
                if (legParentGo [i].activeSelf == true)
                    legParentGo [i].SetActive (false);
            }
            showStatus = ShowStatus.showFullLengthOnly;
        }

        /// <summary>
        /// Rewrites the four vertices of a flat band that runs from startPos to endPos, with the
        /// blue leg's width, at the height of startPos. Only "lead" is handled; any other key
        /// returns with no change.
        /// </summary>
        void updateLineGoMesh (string which, Vector3 startPos, Vector3 endPos)
        {
            GameObject squareGo;
            switch (which) {
            case "lead":
                squareGo = leadingLineGo;
                break;
            default:
                return;
            }
            // MeshFilter.mesh returns this object's own mesh instance, so the edits below affect
            // only the indicator.
            Mesh mesh = squareGo.GetComponent<MeshFilter> ().mesh;

            //			let the chached lineMesh be defined on the x-z plane)
            //			the shaft should be aligned with the xAxis
            //			need the width,
            //			0,0	----- 0,1
            //			|            |
            //			|    ©    |
            //			|            |
            //			1,0	----- 1,1

            Vector3[] verticesToUse = leadingLineMeshVertices;

            // the leg's length, to normalise its direction
            float length = (float)Math.Sqrt (startPos.squaredDistanceToInXandZ (endPos));
            // toVertices is half the band width, placed along the perpendicular to the
            // start-to-end direction in x-z. Example: start (0,0,0), end (10,0,0) and width 2 give
            // length 10 and toVertices (0,0,1), so the corners lie at z -1 and +1 at both x 0 and
            // x 10.
            Vector3 toVertices = new Vector3 ();
            toVertices.x = legLineWidths [(int)LegChoices.blue] * 0.5f / length * (endPos.z - startPos.z);
            toVertices.z = legLineWidths [(int)LegChoices.blue] * 0.5f / length * (endPos.x - startPos.x);

            //			define the top and bottom pair of vertices
            verticesToUse [0].x = startPos.x + toVertices.x;
            verticesToUse [0].z = startPos.z - toVertices.z;
            verticesToUse [1].x = startPos.x - toVertices.x;
            verticesToUse [1].z = startPos.z + toVertices.z;
            verticesToUse [3].x = endPos.x + toVertices.x;
            verticesToUse [3].z = endPos.z - toVertices.z;
            verticesToUse [2].x = endPos.x - toVertices.x;
            verticesToUse [2].z = endPos.z + toVertices.z;

            //			set the height
            float commonHeight = startPos.y;
            // All four corners take the height of startPos only, so the band stays flat even when
            // endPos differs in y.
            verticesToUse [0].y = commonHeight;
            verticesToUse [1].y = commonHeight;
            verticesToUse [2].y = commonHeight;
            verticesToUse [3].y = commonHeight;

            // define the mesh
            mesh.vertices = verticesToUse;
            // Normals and bounds are recomputed after the vertices move; stale bounds could
            // otherwise cause the band to be culled while it is still in view.
            mesh.RecalculateNormals ();
            mesh.RecalculateBounds ();
        }

        /// <summary>
        /// Points the indicator outward from whichever end of the leading strip photoOnIndex sits
        /// at, extending it by indicatorLength away from the other end; with photoOnIndex at
        /// neither end, the indicator is hidden.
        /// </summary>
        public void showLeadingStrip ()
        {
            // With no leading strip the indicator is hidden, which also clears a stale indicator
            // left from earlier strips; a strip showing one photo gives no way and no indicator.
            if (leadingStrip == null || leadingStrip.displayedFirstPhotoIndex == leadingStrip.displayedLastPhotoIndex) {
                if (leadingLineGo.activeSelf)
                    leadingLineGo.SetActive (false);
                return;
            }
            Vector3 firstPhotoPos;
            Vector3 lastPhotoPos;
            Vector3 endPos;
            // Example: first photo at (0,0,0), last photo at (100,0,0) and indicatorLength 1500
            // give an away vector of (-100,0,0) and a factor of 15, so endPos is (-1500,0,0).
            if (leadingStrip.photoOnIndex == leadingStrip.displayedFirstPhotoIndex) {
                firstPhotoPos = ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions [leadingStrip.displayedFirstPhotoIndex].position;
                lastPhotoPos = ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions [leadingStrip.displayedLastPhotoIndex].position;
                float length = (float)Math.Sqrt (firstPhotoPos.squaredDistanceToInXandZ (lastPhotoPos));

                Vector3 awayFromLastPhoto = firstPhotoPos - lastPhotoPos;
                endPos = (indicatorLength / length) * awayFromLastPhoto + firstPhotoPos;
            } else if (leadingStrip.photoOnIndex == leadingStrip.displayedLastPhotoIndex) {
                firstPhotoPos = ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions [leadingStrip.displayedLastPhotoIndex].position;
                lastPhotoPos = ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions [leadingStrip.displayedFirstPhotoIndex].position;
                float length = (float)Math.Sqrt (firstPhotoPos.squaredDistanceToInXandZ (lastPhotoPos));

                Vector3 awayFromLastPhoto = firstPhotoPos - lastPhotoPos;
                endPos = (indicatorLength / length) * awayFromLastPhoto + firstPhotoPos;
            } else {
                if (leadingLineGo.activeSelf)
                    leadingLineGo.SetActive (false);
                return;
            }

            // raise the points by one unit
            firstPhotoPos.y += 1;
            endPos.y += 1;
            lastPhotoPos.y += 1;

            updateLineGoMesh ("lead", firstPhotoPos, endPos);

            // update colour
            if (_leadingLineColor.EqualsToThisColor (leadingLineColor) == false) {
                GameObjectExtensions.setColor (leadingLineGo, leadingLineColor);
                _leadingLineColor = leadingLineColor;

            }
            // show and hide leading indicator iff exact match is found
            if (leadingLineGo.activeSelf == false)
                leadingLineGo.SetActive (true);
        }

        /// <summary>
        /// Creates the hidden indicator quad under the label parent, with four placeholder vertices
        /// that updateLineGoMesh fills in later; it needs sequenceParentGo, so it runs after
        /// initializeGoTemplatesAndParents.
        /// </summary>
        private void initializeLeadingLineGo ()
        {
            // Resets the public colour to purple (192,0,192) and syncs the cache, which replaces
            // any value set in the inspector before createLegGos ran.
            leadingLineColor = new Color32 (192, 0, 192, 255);
            _leadingLineColor = leadingLineColor;

            leadingLineGo = new GameObject ();
            leadingLineGo.AddComponent<MeshFilter> ();
            leadingLineGo.AddComponent<MeshRenderer> ();
            GameObjectExtensions.setColor (leadingLineGo, leadingLineColor);
            leadingLineGo.SetActive (false);
            leadingLineGo.name = "Leading Strip Indicator";
            leadingLineGo.transform.parent = sequenceParentGo.transform;

            // All four vertices start at the origin, so the quad has no area until the first
            // showLeadingStrip.
            leadingLineMeshVertices = new Vector3[4];

            leadingLineMeshUvs = new Vector2[4];
            for (int i = 0; i < leadingLineMeshUvs.Length; i++) {
                leadingLineMeshUvs [i] = new Vector2 (1.0f, 1.0f);
            }

            leadingLineMeshTriangles = new int[]{
                0,
                1,
                2,
                2,
                1,
                0,
                2,
                3,
                0,
                0,
                3,
                2
            };

            Mesh mesh = leadingLineGo.GetComponent<MeshFilter> ().mesh;
            mesh.vertices = leadingLineMeshVertices;
            mesh.uv = leadingLineMeshUvs;
            mesh.triangles = leadingLineMeshTriangles;
        }

        /// <summary>
        /// Builds the selection highlight: a hidden parent, a unit-square shaft, and two ticks
        /// cloned from the shaft, so all three share its mesh and material. The sizes here are in
        /// millimetres; UpdateBasedOnCameraZoom turns them into world units.
        /// </summary>
        private void initializeLegSelectedGos ()
        {
            legSelectedGo = new GameObject ();
            // Starting inactive makes the first Update with a selected strip lay out the children
            // before showing them.
            legSelectedGo.SetActive (false);
            legSelectedGo.transform.parent = this.transform;
            legSelectedGo.transform.position = Vector3.zero;
            legSelectedGo.transform.localScale = Vector3.one;
            legSelectedGo.name = "Selected Leg Go";

            legSelectedShaftGo = new GameObject ();
            legSelectedShaftGo.AddComponent<MeshFilter> ();
            legSelectedShaftGo.AddComponent<MeshRenderer> ();
            GameObjectExtensions.setColor (legSelectedShaftGo, Color.blue, true);
            legSelectedShaftGo.SetActive (true);
            legSelectedShaftGo.transform.parent = legSelectedGo.transform;
            legSelectedShaftGo.transform.position = Vector3.zero;
            legSelectedShaftGo.transform.localScale = Vector3.one;
            legSelectedShaftGo.name = "Selected Leg Shaft";
            legSelectedMmWidth = 6.0f;
            legSelectedLineMmWidth = 0.7f;

            //such that shaft is an upright square, with sides of length 1.0
            Vector3[] squareMeshVertices = new Vector3[]{
                new Vector3 (-0.5f, 0, 0.5f),//an increase in the z-axis goes to the right.... and an increase in the x-axis goes towards the top...
                new Vector3 (-0.5f, 0, -0.5f),
                new Vector3 (0.5f, 0, -0.5f),
                new Vector3 (0.5f, 0, 0.5f)
            };
            Vector2[] squareMeshUvs = new Vector2[]{
                new Vector2 (0, 0),
                new Vector2 (0, 0),
                new Vector2 (0, 0),
                new Vector2 (0, 0)
            };
            int[] squareTriangles = new int[]{
                0,
                1,
                2,
                2,
                1,
                0,
                0,
                2,
                3,
                3,
                2,
                0
            };

            Mesh squareMesh = new Mesh ();
            squareMesh.vertices = squareMeshVertices;
            squareMesh.uv = squareMeshUvs;
            squareMesh.triangles = squareTriangles;
            legSelectedShaftGo.GetComponent<MeshFilter> ().sharedMesh = squareMesh;

            // create the tick gos from the legShaftGo
            legSelectedTickOneGo = Instantiate (legSelectedShaftGo, legSelectedGo.transform);
            legSelectedTickTwoGo = Instantiate (legSelectedShaftGo, legSelectedGo.transform);
            legSelectedTickOneGo.name = "Selected Leg Tick One";
            legSelectedTickTwoGo.name = "Selected Leg Tick Two";
        }

        /// <summary>
        /// Creates the inactive label parent and four leg parents, then one inactive template per
        /// leg with its own coloured material and unit-square mesh, and sets the millimetre sizes.
        /// Everything starts hidden, and Update decides what to show.
        /// </summary>
        private void initializeGoTemplatesAndParents ()
        {
            // this is the parent for all label gameObject
            sequenceParentGo = new GameObject ();
            sequenceParentGo.transform.parent = this.transform;
            sequenceParentGo.transform.position = Vector3.zero;
            sequenceParentGo.transform.localScale = Vector3.one;
            sequenceParentGo.SetActive (false);
            sequenceParentGo.name = "Sequence number parent";

            // set up the gameobject templates
            legLineGos = new List<GameObject>[4];
            legParentGo = new GameObject [4];
            for (int i = 0; i < legParentGo.Length; i++) {
                legParentGo [i] = new GameObject ();
                legParentGo [i].transform.parent = this.transform;
                legParentGo [i].transform.position = Vector3.zero;
                legParentGo [i].transform.localScale = Vector3.one;
                legParentGo [i].SetActive (false);
            }
            legParentGo [0].name = "Full leg parent";
            legParentGo [1].name = "Blue leg parent";
            legParentGo [2].name = "Red leg parent";
            legParentGo [3].name = "Black leg parent";

            legColors = new Color32[4];
            legColors [0] = Color.gray;           /* LegChoices.full */
            legColors [1] = Color.blue;           /* LegChoices.blue */
            legColors [2] = Color.red;            /* LegChoices.red */
            legColors [3] = Color.black;          /* LegChoices.black */
            legHeightOffsets = new float[4];
            legHeightOffsets [0] = -0.40f;
            legHeightOffsets [1] = -0.30f;
            legHeightOffsets [2] = -0.20f;
            legHeightOffsets [3] = -0.10f;
            
            legTemplateGos = new GameObject [4];
            sharedLegMesh = new Mesh [4];
            legMeshVertices = new Vector3[4][];
            legMeshUvs = new Vector2[4][];
            legMeshTriangles = new int[4][];
            
            for (int i = 0; i < legTemplateGos.Length; i++) {
                legTemplateGos [i] = new GameObject ();
                legTemplateGos [i].AddComponent<MeshFilter> ();
                legTemplateGos [i].AddComponent<MeshRenderer> ();
                legTemplateGos [i].SetActive (false);
                legTemplateGos [i].transform.parent = this.transform;

                Material material = new Material (Shader.Find ("Unlit/Texture"));
                // A 2x2 point-filtered texture filled with the leg colour gives the unlit material
                // a flat colour; the loop fills all four pixels.
                int length = 2;
                Color32[] pixels = new Color32[length * length];
                for (int j = 0; j < 4; j++) {
                    pixels [j] = legColors [i];
                }
                Texture2D texture = new Texture2D (length, length, TextureFormat.RGB24, false, false);
                texture.filterMode = FilterMode.Point;
                texture.SetPixels32 (pixels, 0);
                texture.Apply ();
                material.mainTexture = texture;
                legTemplateGos [i].GetComponent<Renderer> ().sharedMaterial = material;
                
                // Set to square of length 1 by default (and updgrade as necessary when size is known.
                legMeshVertices [i] = new Vector3[4];
                legMeshVertices [i][0].x = -0.5f;        // going around clockwise from top left
                legMeshVertices [i][0].z = -0.5f;
                legMeshVertices [i][1].x = -0.5f;
                legMeshVertices [i][1].z = 0.5f;
                legMeshVertices [i][2].x = 0.5f;
                legMeshVertices [i][2].z = 0.5f;
                legMeshVertices [i][3].x = 0.5f;
                legMeshVertices [i][3].z = -0.5f;
                // Every uv points at the same corner, which works because all texels share one
                // colour.
                legMeshUvs [i] = new Vector2[4];
                for (int j = 0; j < legMeshUvs.Length; j++) {
                    legMeshUvs [i][j] = new Vector2 (1.0f, 1.0f);
                }
                legMeshTriangles [i] = new int[]{
                    0,
                    1,
                    2,
                    2,
                    1,
                    0,
                    2,
                    3,
                    0,
                    0,
                    3,
                    2
                };
                // Each clone stretches this unit square through its transform scale, with x set to
                // the line width and z to the strip length, after a rotation about Y to the strip
                // direction.
                Mesh legMesh = new Mesh ();
                legMesh.vertices = legMeshVertices [i];
                legMesh.uv = legMeshUvs [i];
                legMesh.triangles = legMeshTriangles [i];
                legTemplateGos [i].GetComponent<MeshFilter> ().sharedMesh = legMesh;
                sharedLegMesh [i] = legMesh;
            }
            legTemplateGos [0].name = "Full Leg Strip Template";
            legTemplateGos [1].name = "Blue Leg Strip Template";
            legTemplateGos [2].name = "Red Leg Strip Template";
            legTemplateGos [3].name = "Black Leg Strip Template";
            
            // set the legLineMmWidths for each type
            legLineMmWidths = new float[4];
            legLineWidths = new float[4];   // in world units
            legLineScale = new Vector3[4];  // scale in world units

            // all these values are in millimeter
            if (Application.isEditor == true) {
                // In the editor the three coloured legs are drawn at 0.7 mm against 0.5 mm on a
                // device; the full-length line is 0.3 mm in both cases.
                legLineMmWidths [(int)LegChoices.full] = 0.3f;
                legLineMmWidths [(int)LegChoices.blue] = 0.7f;
                legLineMmWidths [(int)LegChoices.red] = 0.7f;
                legLineMmWidths [(int)LegChoices.black] = 0.7f;
            } else {
                legLineMmWidths [(int)LegChoices.full] = 0.3f;
                legLineMmWidths [(int)LegChoices.blue] = 0.5f;
                legLineMmWidths [(int)LegChoices.red] = 0.5f;
                legLineMmWidths [(int)LegChoices.black] = 0.5f;
            }

            // Only x is later replaced by the converted width; y and z stay at 1, and each strip
            // copies this value and sets z to its own length.
            legLineScale [0] = Vector3.one;
            legLineScale [1] = Vector3.one;
            legLineScale [2] = Vector3.one;
            legLineScale [3] = Vector3.one;
            if (Application.isEditor == true) {
                sequenceTextMmSize = 2.0f;  // the text width is relative to this so no need to create one size for single line run and one size for multiple line runs
            } else {
                sequenceTextMmSize = 2.0f;
            }
            // Labels are scaled to sequenceTextMmSize in world units times 0.04; for example, if 2
            // mm converts to 5 world units, the label scale is 0.2.
            sequenceTextScaling = 0.040f;
        }

        /// <summary>
        /// Must be called once after the fly plan's strips are loaded, because Update uses the
        /// objects it creates. It builds the templates, then clones a leg quad and a label for each
        /// strip, plus an extra grey full-length quad for blue legs, and stores the clones on the
        /// strip so the update methods can reuse them.
        /// </summary>
        public void createLegGos ()
        {
            int i;
            GameObject strip_go;
            GameObject label_go;
            string status = string.Empty;
                 
            // Matches the all-hidden state in which the leg parents are created.
            showStatus = ShowStatus.hideAll;

            sizeChanged = false;
            safeZoneUpdate = false;

            try {
                // Set before initTemplateLabelGo, which copies it into the label material. The
                // calls that follow keep this order because initializeLeadingLineGo parents to
                // sequenceParentGo, which initializeGoTemplatesAndParents creates.
                textColor = Color.red;
                initTemplateLabelGo ();
                initializeLegSelectedGos ();
                initializeGoTemplatesAndParents ();
                initializeLeadingLineGo ();
                status = "after initializeGoTemplatesAndParents()";
                // The array of lists exists only after initializeGoTemplatesAndParents, so the
                // lists themselves are created here.
                legLineGos [0] = new List<GameObject> ();
                legLineGos [1] = new List<GameObject> ();
                legLineGos [2] = new List<GameObject> ();
                legLineGos [3] = new List<GameObject> ();
                
                for (i = 0; i < ConfigurationFilesLoader.FlyPlanLoader_Instance.strips.Count; i++) {
                    FlyPlanStrip stripToUse = ConfigurationFilesLoader.FlyPlanLoader_Instance.strips [i];
                    int legIndex = (int)stripToUse.legId;
                    // Only blue-leg strips get the grey full-length line and a fullStripGo; the
                    // update methods read fullStripGo only for blue legs.
                    if (legIndex == (int)LegChoices.blue) {
                        // first add a full length line
                        strip_go = Instantiate (legTemplateGos [(int)LegChoices.full], this.transform);
                        strip_go.name = "Strip: " + stripToUse.id + "-" + stripToUse.sectionId;
                        // Reparenting under the leg parent lets one SetActive on that parent show
                        // or hide the whole leg as a group.
                        strip_go.transform.parent = legParentGo [(int)LegChoices.full].transform;
                        //	      need to rotate the line and label
                        strip_go.transform.Rotate (new Vector3 (0f, stripToUse.direction.y, 0f));
                        strip_go.SetActive (false);
                        legLineGos [(int)LegChoices.full].Add (strip_go);
                        stripToUse.fullStripGo = strip_go;
                    }

                    //  second add the brut or blue line
                    strip_go = Instantiate (legTemplateGos [legIndex], this.transform);
                    strip_go.name = "Strip: " + stripToUse.id + "-" + stripToUse.sectionId + "-" + stripToUse.legId;
                    strip_go.transform.parent = legParentGo [legIndex].transform;
                    //	      need to rotate the line and label
                    strip_go.transform.Rotate (new Vector3 (0f, stripToUse.direction.y, 0f));
                    strip_go.SetActive (false);
                    legLineGos [legIndex].Add (strip_go);
                    stripToUse.overviewStripGo = strip_go;
                    label_go = Instantiate (sequenceTemplateGo, this.transform);
                    label_go.name = "Strip: " + stripToUse.id + "-" + stripToUse.sectionId + " Sequence Number ";
                    label_go.transform.parent = sequenceParentGo.transform;
                    label_go.SetActive (false);
                    stripToUse.sequenceNumberGo = label_go;
                    stripToUse.sequenceNumberTextMesh = label_go.GetComponent<TextMesh> ();
                    stripToUse.sequenceNumberBackgroundGo = label_go.GetChildrenList () [0];
                    
                }
                status = "after instantiate individual strips";
                // At this point sizeChanged is false and no sizes have been converted yet, so the
                // full-length lines stay hidden and the labels get zero scale until the first
                // Update converts sizes and refreshes them.
                UpdateStripGos ();
                status = "after UpdateStripGos()";
            } catch (Exception e) {
                Debug.LogError ("status when error occured: " + status);

                this.transform.gameObject.SetActive (false);
                Debug.LogError (e);
                Debug.LogError (e.StackTrace);
            }
        }

        //fly data changed
        public void UpdateIndividualStripGo (FlyPlanStrip strip)
        {
            // Places one strip the same way UpdateStripGos does, leaving its label and the leading
            // indicator alone; legIndex picks the width set while legOrder picks the height.
            int legIndex = (int)strip.legId;
            int legOrder = strip.legOrder;
            // The grey line moves only while sizeChanged is set, since its length comes from the
            // strip's full length and not from the displayed photo range.
            if (legIndex == (int)LegChoices.blue && sizeChanged == true) {
                if (strip.legRequired == true) {
                    Vector3 legLineTempScale = legLineScale [(int)LegChoices.full];
                    legLineTempScale.z = strip.length;

                    Vector3 legLineTempPosition = strip.midPosition;
                    legLineTempPosition.y += legHeightOffsets [(int)LegChoices.full];
                    strip.fullStripGo.transform.position = legLineTempPosition;
                    strip.fullStripGo.transform.localScale = legLineTempScale;
                    if (strip.fullStripGo.activeSelf == false)
                        strip.fullStripGo.SetActive (true);
                } else {
                    if (strip.fullStripGo.activeSelf == true)
                        strip.fullStripGo.SetActive (false);
                }
            }

            if (strip.show == true) {
                // Example: a blue width of 0.4 and a displayedPhotoDistance of 250 give the clone
                // a scale of (0.4, 1, 250), placed at the displayed midpoint lowered by the offset
                // for legOrder.
                Vector3 legLineTempScale = legLineScale [legIndex];
                legLineTempScale.z = strip.displayedPhotoDistance;

                Vector3 legLineTempPosition = strip.displayedPhotoMidPoint;
                legLineTempPosition.y += legHeightOffsets [legOrder];
                strip.overviewStripGo.transform.position = legLineTempPosition;
                strip.overviewStripGo.transform.localScale = legLineTempScale;

                if (strip.overviewStripGo.activeSelf == false)
                    strip.overviewStripGo.SetActive (true);
            } else {
                if (strip.overviewStripGo.activeSelf == true)
                    strip.overviewStripGo.SetActive (false);
            }
        }

        /// <summary>
        /// Refreshes every strip's clones from its current data and the camera sizes, takes the
        /// strip numbered 1 as the leading strip, and then updates or hides the indicator. An
        /// exception is logged, as an error only in the editor, and ends the loop early, leaving
        /// later strips as they were.
        /// </summary>
        void UpdateStripGos ()
        {
            int i = -1;
            int legOrder = -1;
            bool leadingStripFound = false;
            try {
                for (i = 0; i < ConfigurationFilesLoader.FlyPlanLoader_Instance.strips.Count; i++) {
                    FlyPlanStrip stripToUse = ConfigurationFilesLoader.FlyPlanLoader_Instance.strips [i];
                    int legIndex = (int)stripToUse.legId;
                    legOrder = stripToUse.legOrder;
                    if (legIndex == (int)LegChoices.blue && sizeChanged == true) {
                        if (stripToUse.legRequired == true) {
                            Vector3 legLineTempScale = legLineScale [(int)LegChoices.full];
                            legLineTempScale.z = stripToUse.length;

                            Vector3 legLineTempPosition = stripToUse.midPosition;
                            legLineTempPosition.y += legHeightOffsets [(int)LegChoices.full];
                            stripToUse.fullStripGo.transform.position = legLineTempPosition;
                            stripToUse.fullStripGo.transform.localScale = legLineTempScale;
                            if (stripToUse.fullStripGo.activeSelf == false)
                                stripToUse.fullStripGo.SetActive (true);
                        } else {
                            if (stripToUse.fullStripGo.activeSelf == true)
                                stripToUse.fullStripGo.SetActive (false);
                        }
                    }
                    
                    if (stripToUse.show == true) {
                        Vector3 legLineTempScale = legLineScale [legIndex];
                        legLineTempScale.z = stripToUse.displayedPhotoDistance;
                        
                        Vector3 legLineTempPosition = stripToUse.displayedPhotoMidPoint;
                        legLineTempPosition.y += legHeightOffsets [legOrder];
                        stripToUse.overviewStripGo.transform.position = legLineTempPosition;
                        stripToUse.overviewStripGo.transform.localScale = legLineTempScale;

                        if (stripToUse.overviewStripGo.activeSelf == false)
                            stripToUse.overviewStripGo.SetActive (true);
                        // A sequence number of 0 or less hides the label; if several strips carry
                        // number 1, the last one becomes the leading strip.
                        if (stripToUse.sequenceNumber > 0) {
                            if (stripToUse.sequenceNumber == 1) {
                                // show the leading strip indicator
                                leadingStripFound = true;
                                leadingStrip = stripToUse;
                            }
                            stripToUse.sequenceNumberGo.transform.position = stripToUse.displayedPhotoMidPoint + new Vector3 (0, 1, 0);
                            stripToUse.sequenceNumberGo.transform.localScale = new Vector3 (sequenceTextSize, sequenceTextSize, sequenceTextSize);
                            // Parsing the current text lets an unchanged number skip rewriting the
                            // TextMesh; a fresh clone still holds the template's 123.
                            if (Int32.Parse (stripToUse.sequenceNumberTextMesh.text) != stripToUse.sequenceNumber)
                                stripToUse.sequenceNumberTextMesh.text = stripToUse.sequenceNumber.ToString ();
                            // The background width grows with the digit count: one digit gives 45
                            // by 50 and two digits give 70 by 50, in the label's local units.
                            stripToUse.sequenceNumberBackgroundGo.transform.localScale = new Vector3 ((25 * stripToUse.sequenceNumberTextMesh.text.Length) + 20, 0, 50);
                            if (stripToUse.sequenceNumberGo.activeSelf == false)
                                stripToUse.sequenceNumberGo.SetActive (true);
                        } else {
                            if (stripToUse.sequenceNumberGo.activeSelf == true)
                                stripToUse.sequenceNumberGo.SetActive (false);
                        }
                    } else {
                        if (stripToUse.overviewStripGo.activeSelf == true)
                            stripToUse.overviewStripGo.SetActive (false);
                        if (stripToUse.sequenceNumberGo.activeSelf == true)
                            stripToUse.sequenceNumberGo.SetActive (false);
                    }
                }
                // With no strip numbered 1, leadingStrip is cleared and the indicator hidden, so a
                // later call to showLeadingStrip from elsewhere also keeps it hidden.
                if (leadingStripFound == false) {
                    leadingStrip = null;
                    if (leadingLineGo.activeSelf)
                        leadingLineGo.SetActive (false);
                } else {
                    showLeadingStrip ();
                }
            } catch (Exception e) {
                if (Application.isEditor) {
                    Debug.LogError ("OverviewStripDisplayer.UpdateStripGos (): exception: " + e);
                    Debug.LogError (e.StackTrace);
                } else {
                    Debug.Log ("OverviewStripDisplayer.UpdateStripGos (): exception: " + e);
                    Debug.Log (e.StackTrace);
                }
            }
        }

        /// <summary>
        /// Lays out the highlight outside PSU jobs: a shaft of thickness legSelectedLineWidth along
        /// the displayed photo range, and two ticks of length legSelectedWidth across it at the
        /// first and last displayed photos, all at the strip's leg height.
        /// </summary>
        private void updateLegSelectedChildGos (FlyPlanStrip selectedStrip)
        {
            Vector3 firstPhotoPos = ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions [selectedStrip.displayedFirstPhotoIndex].position;
            Vector3 lastPhotoPos = ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions [selectedStrip.displayedLastPhotoIndex].position;
            
            Vector3 temp;
            Vector3 stripRotation = selectedStrip.direction;
            Vector3 displayedScale = Vector3.one;
            displayedScale.x = legSelectedLineWidth;
            displayedScale.z = selectedStrip.displayedPhotoDistance;
            temp = selectedStrip.displayedPhotoMidPoint;
            temp.y += legHeightOffsets [selectedStrip.legOrder];
            // Each child is reset to unit scale, identity rotation and the origin before its
            // scale, rotation and position are applied; Transform.Rotate adds to the current
            // rotation, so without the reset every redraw would turn the shaft further.
            legSelectedShaftGo.transform.localScale = Vector3.one;
            legSelectedShaftGo.transform.localRotation = Quaternion.identity;
            legSelectedShaftGo.transform.position = Vector3.zero;
            legSelectedShaftGo.transform.localScale = displayedScale;
            legSelectedShaftGo.transform.Rotate (stripRotation);
            legSelectedShaftGo.transform.position = temp;

            displayedScale = Vector3.one;
            displayedScale.x = legSelectedWidth;
            displayedScale.z = legSelectedLineWidth;
            temp = firstPhotoPos;
            temp.y += legHeightOffsets [selectedStrip.legOrder];
            legSelectedTickOneGo.transform.localScale = Vector3.one;
            legSelectedTickOneGo.transform.localRotation = Quaternion.identity;
            legSelectedTickOneGo.transform.position = Vector3.zero;
            legSelectedTickOneGo.transform.localScale = displayedScale;
            legSelectedTickOneGo.transform.Rotate (stripRotation);
            legSelectedTickOneGo.transform.position = temp;

            temp = lastPhotoPos;
            temp.y += legHeightOffsets [selectedStrip.legOrder];
            legSelectedTickTwoGo.transform.localScale = Vector3.one;
            legSelectedTickTwoGo.transform.localRotation = Quaternion.identity;
            legSelectedTickTwoGo.transform.position = Vector3.zero;
            legSelectedTickTwoGo.transform.localScale = displayedScale;
            legSelectedTickTwoGo.transform.Rotate (stripRotation);
            legSelectedTickTwoGo.transform.position = temp;
        }

        /// <summary>
        /// For PSU jobs, draws a line from the selected strip's displayed midpoint to the middle of
        /// safe-zone corners 2 and 3, with ticks at both ends, in place of the strip itself.
        /// </summary>
        private void updateLegSelectedChildGosForPsuJob (FlyPlanStrip selectedStrip)
        {
            Vector3 ar_PosCorner = TrackUpViewScript.SafeZoneCorner2 * 0.5f + TrackUpViewScript.SafeZoneCorner3 * 0.5f;
            
            Vector3 rotation = Vector3.zero;
            // Yaw that turns local z onto the direction from corner 1 to corner 3: atan2 gives
            // that direction's angle from x, and Unity measures yaw from z the other way. Example:
            // corner 1 at (0,0,0) and corner 3 at (0,0,10) give atan2 of 90 degrees and a yaw of
            // 0.
            rotation.y = -1.0f * (Mathf.Rad2Deg * Mathf.Atan2 (TrackUpViewScript.SafeZoneCorner3.z - TrackUpViewScript.SafeZoneCorner1.z, TrackUpViewScript.SafeZoneCorner3.x - TrackUpViewScript.SafeZoneCorner1.x) - 90);
            Vector3 displayedScale = Vector3.one;
            displayedScale.x = legSelectedLineWidth;
            Vector3 temp = selectedStrip.displayedPhotoMidPoint;
            // The strip end is moved to the corner height, so both ends and the shaft midpoint
            // share one height.
            temp.y = ar_PosCorner.y;
            Vector3 temp2 = temp * 0.5f + ar_PosCorner * 0.5f;
            temp2.y += legHeightOffsets [selectedStrip.legOrder];
            // The shaft length is the x-z distance between the two ends, and temp2 is their
            // midpoint.
            displayedScale.z = (float)Math.Sqrt (ar_PosCorner.squaredDistanceToInXandZ (temp));
            legSelectedShaftGo.transform.localScale = Vector3.one;
            legSelectedShaftGo.transform.localRotation = Quaternion.identity;
            legSelectedShaftGo.transform.position = Vector3.zero;
            legSelectedShaftGo.transform.localScale = displayedScale;
            legSelectedShaftGo.transform.Rotate (rotation);
            legSelectedShaftGo.transform.position = temp2;
            
            displayedScale = Vector3.one;
            displayedScale.x = legSelectedWidth;
            displayedScale.z = legSelectedLineWidth;
            temp2 = temp;
            temp2.y += legHeightOffsets [selectedStrip.legOrder];
            legSelectedTickOneGo.transform.localScale = Vector3.one;
            legSelectedTickOneGo.transform.localRotation = Quaternion.identity;
            legSelectedTickOneGo.transform.position = Vector3.zero;
            legSelectedTickOneGo.transform.localScale = displayedScale;
            legSelectedTickOneGo.transform.Rotate (rotation);
            legSelectedTickOneGo.transform.position = temp2;
            
            temp2 = ar_PosCorner;
            temp2.y += legHeightOffsets [selectedStrip.legOrder];
            legSelectedTickTwoGo.transform.localScale = Vector3.one;
            legSelectedTickTwoGo.transform.localRotation = Quaternion.identity;
            legSelectedTickTwoGo.transform.position = Vector3.zero;
            legSelectedTickTwoGo.transform.localScale = displayedScale;
            legSelectedTickTwoGo.transform.Rotate (rotation);
            legSelectedTickTwoGo.transform.position = temp2;
        }

        // to be called when user selects a different Run in a MRDM run: the next Update redraws
        // the highlight on the new run's strip.
        public void UpdateBasedOnRunSelected ()
        {
            legSelectedGo.SetActive (false);
        }

        // The next Update redraws the PSU line to the new safe-zone corners.
        public void UpdateBasedOnSafeZone ()
        {
            safeZoneUpdate = true;
            legSelectedGo.SetActive (false);
        }

        /// <summary>
        /// Converts every millimetre size into world units for the current camera and raises
        /// sizeChanged when any width changes; it returns early while the orthographic size and
        /// aspect match the last conversion.
        /// </summary>
        private void UpdateBasedOnCameraZoom ()
        {
            if (currentCamera.orthographic == true &&
                previousCameraOrthoSize == currentCamera.orthographicSize &&
                previousCameraAspect == currentCamera.aspect)
                return;

            // track when legWidth changes
            float temp = legSelectedLineWidth;
            legSelectedLineWidth = ExtensionMethods.ConvertMilliMeterToWorldUnits (currentCamera, legSelectedLineMmWidth);
            if (legSelectedLineWidth != temp)
                sizeChanged = true;
            
            temp = legSelectedWidth;
            legSelectedWidth = ExtensionMethods.ConvertMilliMeterToWorldUnits (currentCamera, legSelectedMmWidth);
            if (legSelectedWidth != temp)
                sizeChanged = true;
            
            // A change in text size alone does not raise sizeChanged; labels pick up the new size
            // the next time UpdateStripGos runs.
            sequenceTextSize = ExtensionMethods.ConvertMilliMeterToWorldUnits (currentCamera, sequenceTextMmSize);
            sequenceTextSize *= sequenceTextScaling;
            
            for (int i = 0; i < 4; i++) {
                temp = legLineWidths [i];
                legLineWidths [i] = ExtensionMethods.ConvertMilliMeterToWorldUnits (currentCamera, legLineMmWidths [i]);
                if (legLineWidths [i] != temp)
                    sizeChanged = true;
                legLineScale [i].x = legLineWidths [i];
            }
            
            // Example: orthographic size 50 and aspect 1.5 give a 100 by 150 view, so
            // indicatorLength is 1500.
            float frustumCameraHeight = currentCamera.orthographicSize * 2;
            float frustumCameraWidth = currentCamera.orthographicSize * 2 * currentCamera.aspect;
            float proportionX = 10;
            
            if (frustumCameraHeight > frustumCameraWidth)
                indicatorLength = frustumCameraHeight * proportionX;
            else
                indicatorLength = frustumCameraWidth * proportionX;

            previousCameraAspect = currentCamera.aspect;
            previousCameraOrthoSize = currentCamera.orthographicSize;
        }

        /// <summary>
        /// Runs on every frame: gets the camera, hides everything when the overview does not apply,
        /// and otherwise converts sizes, works out the selection, refreshes strips and shows one of
        /// the layouts below.
        /// </summary>
        void Update ()
        {
            // cause flicker if display match mouse clicks
            if (showDebugGos == true) {
                // This debug path needs at least two photo positions.
                updateGo.transform.position = ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions [1].position;
                setRed = !setRed;
                if (setRed == true) {
                    GameObjectExtensions.setColor (updateGo, Color.red);
                } else {
                    GameObjectExtensions.setColor (updateGo, Color.magenta);
                }
            }
            
            currentCamera = ConfigurationFilesLoader.CameraController_Instance.GetCurrentViewingCamera ();
            // Everything is hidden in trackup view, with a perspective camera, or in ferry mode
            // outside demo mode. This early return skips the flag reset at the end, so a pending
            // stripsUpdated request is kept until the overview shows again.
            if (ConfigurationFilesLoader.SnapShotButtonPanel_Instance.TrackupButton.IsTrackup ||
                currentCamera.orthographic == false ||
                (!ConfigurationFilesLoader.IsDemoMode && ConfigurationFilesLoader.FerryPlanLoader_Instance.IsFerryMode == true)) {
                hideSequenceNumbers ();
                hideLegStrips ();
                if (legSelectedGo.activeSelf == true)
                    legSelectedGo.SetActive (false);
                return;
            }
            UpdateBasedOnCameraZoom ();

            // A strip counts as selected only while a run is in progress; otherwise the full
            // overview is shown.
            FlyPlanStrip tempStrip = ConfigurationFilesLoader.FlyPlanLoader_Instance.selectedRun.selectedStrip;
            if (tempStrip == null || GlobalVariables.runInProgress == false) {
                stripSelected = false;
            } else if (tempStrip != null) {
                stripSelected = true;
            }

            // The refresh runs before the layout is chosen, so the highlight and the visibility
            // changes below work on up-to-date clones and leadingStrip.
            if (sizeChanged == true || stripsUpdated == true)
                UpdateStripGos ();

            if (stripSelected == true) {
                // Selection outside PSU jobs: labels are hidden, only the full-length lines stay,
                // and the highlight is drawn. It is laid out again when sizes change or when it
                // was hidden, which is how UpdateBasedOnRunSelected forces a redraw.
                if (FlyPlanLoader.globBoolRecord.is_PSU_job == false) {
                    // hide the label go
                    hideSequenceNumbers ();
                    // hide all but full displayedLine
                    if (legParentGo [(int)LegChoices.full].activeSelf == false ||
                        legParentGo [(int)LegChoices.blue].activeSelf == true ||
                        legParentGo [(int)LegChoices.red].activeSelf == true ||
                        legParentGo [(int)LegChoices.black].activeSelf == true) {
                        showOnlyFullLengthLeg ();
                    }
                    // Update the maximum length Displayed Line
                    if (sizeChanged == true || legSelectedGo.activeSelf == false) {
                        updateLegSelectedChildGos (tempStrip);
                    }
                    // show the selected Displayed Line
                    if (legSelectedGo.activeSelf == false)
                        legSelectedGo.SetActive (true);
                } else {
                    // PSU selection: all strips and labels are hidden; the line to the safe zone
                    // appears only after UpdateBasedOnSafeZone, and it is laid out again after a
                    // size change or after being hidden.
                    hideLegStrips ();
                    hideSequenceNumbers ();
                    if (safeZoneUpdate == true) {
                        // Update the PSU strip
                        if (sizeChanged == true || legSelectedGo.activeSelf == false) {
                            updateLegSelectedChildGosForPsuJob (tempStrip);
                        }
                        // show the PSU strip
                        if (legSelectedGo.activeSelf == false)
                            legSelectedGo.SetActive (true);
                    }
                }
            } else {
                // With no selection, the highlight is turned off and every leg is shown with its
                // labels, except in PSU jobs, where the strips stay hidden.
                if (FlyPlanLoader.globBoolRecord.is_PSU_job == false) {
                    if (legSelectedGo.activeSelf == true)
                        legSelectedGo.SetActive (false);
                    //    show the whole set of displayedLine required
                    showLegStrips ();
                    showSequenceNumbers ();
                } else {
                    // hide all pin strips and displayerd strip; the next run's line waits for
                    // its own safe zone
                    hideLegStrips ();
                    if (legSelectedGo.activeSelf == true)
                        legSelectedGo.SetActive (false);
                    safeZoneUpdate = false;
                }
            }

            // Both requests are cleared at the end of every pass that gets this far, after the
            // strips have been refreshed for them.
            sizeChanged = false;
            stripsUpdated = false;
        }
    }
}
