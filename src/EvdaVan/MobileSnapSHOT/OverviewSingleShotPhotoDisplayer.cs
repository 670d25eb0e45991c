/*
 * Draws single-photo strip markers on an orthographic overview map and keeps their on-screen size
 * fixed while the camera zooms. createSingleShotGos builds hidden template objects with hand-built
 * meshes, then clones one marker set per single-photo strip under a common parent and stores the
 * clones on the strip; later legs of the same strip reuse the first leg's objects. Each frame,
 * Update fetches the viewing camera and hides everything in track-up or perspective view.
 * Otherwise it converts fixed millimetre sizes to world units and rewrites mesh vertices only when
 * the scale has changed. Non-PSU jobs get a round dot plus a per-strip border rectangle, while PSU
 * jobs get a filled-square template picked by the strip's rejected, accepted or flown state.
 */
#region Imports

using System;
using UnityEngine;

#endregion

#region EvdaVanShared Imports

#endregion

#region EvdaVan Imports

#endregion

#region EvdaVanMobileSnapSHOT Imports

#endregion

namespace EvdaVan.MobileSnapSHOT {
    public class OverviewSingleShotPhotoDisplayer:MonoBehaviour {

        /// <summary>
        /// Set by createSingleShotGos when at least one strip is a single-photo strip; while false,
        /// Update does nothing and the component's object is deactivated.
        /// </summary>
        bool hasAnySingleShotRun;

        #region Game objects

        /// <summary>
        /// Inactive templates parented to this transform (not to parentGo), so showing parentGo
        /// never shows them; they are only cloned.
        /// </summary>
        GameObject singlePhotoBorderGo;
        GameObject singlePhotoDotGo;
        GameObject singlePhotoRejectedGo;
        GameObject singlePhotoAcceptedGo;
        GameObject singlePhotoFlownGo;
        /// <summary>
        /// Holds every visible marker clone, so hiding or showing this one object toggles all
        /// markers together.
        /// </summary>
        GameObject parentGo;
        /// <summary>
        /// Child of parentGo holding the accepted and flown PSU markers, so they can be switched on
        /// and off separately through the show-flown setting.
        /// </summary>
        GameObject flownPsuParent;

        #endregion

        #region Constants

        /// <summary>
        /// Assigned once in createTemplate and handed to the templates' colour setup.
        /// </summary>
        Color32 rectangleColor;
        Color32 rejectedColor;
        Color32 acceptedColor;
        Color32 flownColor;
        float borderLineWidthInMm;
        /// <summary>
        /// World-unit width derived from borderLineWidthInMm for the current camera scale;
        /// recomputed in updateBasedOnCameraZoom.
        /// </summary>
        float borderLineWidth;
        /// <summary>
        /// Half the line width; each border edge extends this far on either side of the nominal
        /// rectangle edge.
        /// </summary>
        float borderLineHalfWidth;
        Mesh dotMesh;
        /// <summary>
        /// Working vertex array for the dot mesh: 13 entries (centre plus 12 rim points) for the
        /// circle, or 12 entries for the filled square in PSU jobs.
        /// </summary>
        Vector3[] dotVertices;
        float dotRadiusInMm;
        float dotRadius;
        Mesh rejectedMesh;
        Mesh acceptedMesh;
        Mesh flownMesh;
        /// <summary>
        /// Copies of the meshes' vertex arrays; they are edited and then assigned back to the
        /// meshes, because editing the copy alone does not change a mesh.
        /// </summary>
        Vector3[] rejectedVertices;
        Vector3[] acceptedVertices;
        Vector3[] flownVertices;
        float squareSizeInMm;
        float squareSize;
        /// <summary>
        /// Fixed 100 mm probe size; when its world size does not change, none of the derived sizes
        /// need updating.
        /// </summary>
        float dummySizeInMm;
        float dummySize;

        #endregion

        #region Member variables

        /// <summary>
        /// Raised by updateBasedOnCameraZoom and cleared by Update once the meshes have been
        /// rewritten.
        /// </summary>
        bool sizeChanged;
        Camera currentCamera;
        /// <summary>
        /// Builds coloured debug cubes for the border vertices when set; createSingleShotGos forces
        /// it off outside the editor.
        /// </summary>
        bool showDebugGos;
        GameObject[] debugBorderGos;
        /// <summary>
        /// Camera state from the last size check; both start at 0, so the first check always
        /// recomputes the sizes.
        /// </summary>
        float previousCameraAspect;
        float previousCameraOrthoSize;
        #endregion

        void Awake() {
            
        }

        /// <summary>
        /// Only calls SetActive when the state actually changes, because Update runs this every
        /// frame.
        /// </summary>
        void hideSingleShotGos() {
            
            if (parentGo.activeSelf) {
                parentGo.SetActive(false);
            }
            
        }

        void showSingleShotGos() {
            
            if (!parentGo.activeSelf) {
                parentGo.SetActive(true);
            }
             

        }

        #region Mesh updating (while zooming in and out)

        /// <summary>
        /// Rescales the rim of the existing circle mesh to dotRadius world units; the centre vertex
        /// 0 stays at the origin, and the triangles built in createCircleMesh are left as they are.
        /// </summary>
        void UpdateCircleMesh() {
            int i;
            float deltaAngle;

            float angle = 0;
            // n counts only the rim vertices, because index 0 is the centre; with 12 sides the
            // array has 13 entries, so n is 12 and the step is 30 degrees.
            int n = dotVertices.Length - 1;

            // Fewer than 3 rim points cannot form a circle, which matches the empty arrays that
            // createCircleMesh leaves for such input.
            if (n < 3) {
                return;
            }

            float twoPi = (2 * Mathf.PI);

            deltaAngle = (twoPi / (n));

            // Rim point i sits at angle i*deltaAngle in the XZ plane (y = 0), the same layout
            // createCircleMesh uses, only with radius dotRadius instead of 1.
            for (i = 1 ; i < dotVertices.Length ; i++) {
                angle = i * deltaAngle;

                dotVertices[i].z = Mathf.Sin(angle) * dotRadius;
                dotVertices[i].x = Mathf.Cos(angle) * dotRadius;
                dotVertices[i].y = 0;
            }

            // The new array must be assigned back for the mesh to change; every dot clone shares
            // this mesh, so this one assignment resizes all dots.
            dotMesh.vertices = dotVertices;

        }

        /// <summary>
        /// Builds a flat triangle-fan disc of unit radius in the XZ plane and also stores its
        /// vertices in the dotVertices field, which UpdateCircleMesh later rescales. With sides
        /// below 3 it clears dotVertices and leaves the mesh untouched.
        /// </summary>
        void createCircleMesh(int sides, Mesh mesh) {
            int i, tri;
            float deltaAngle;
            Vector2[] uv;
            int[] triangles;

            float angle = 0;
            float twoPi;

            if (sides < 3) {

                dotVertices = new Vector3[0];
                uv = new Vector2[0];
                triangles = new int[0];

                return;
            }

            // One centre vertex plus one per side; for example 12 sides give 13 vertices and 72
            // triangle indices.
            dotVertices = new Vector3[sides + 1];
            uv = new Vector2[sides + 1];
            triangles = new int[sides * 2 * 3]; // 2 triangles per side (front and back), 3 indices each

            // uv UVs don't really matter, as we're not using textures right now, so we'll just set them all to 0
            for ( i = 0 ; i < uv.Length ; i++ ) {
                uv[i] = Vector2.zero;
            }

            // The centre vertex shared by every fan triangle.
            dotVertices[0] = Vector3.zero;

            twoPi = (2 * Mathf.PI);

            deltaAngle = (twoPi / (sides));

            for (i = 1 ; i < dotVertices.Length ; i++) {
                angle = i * deltaAngle;

                dotVertices[i].z = Mathf.Sin(angle);
                dotVertices[i].x = Mathf.Cos(angle);
                dotVertices[i].y = 0;

                // Each side writes 6 indices: triangle (0, i, next) and the same triangle with
                // reversed winding (next, i, 0), so the disc is visible from both sides.
                tri = (i - 1) * 6;
                triangles[tri] = 0;
                triangles[tri + 1] = i;

              // The last rim vertex wraps back to rim vertex 1, which closes the fan.
              if ( i != ( dotVertices.Length - 1 ) ) {
                  triangles[tri + 2] = i + 1;
              } else {
                  triangles[tri + 2] = 1;
              }

              if ( i != ( dotVertices.Length - 1 ) ) {
                  triangles[tri + 3] = i + 1;
              } else {
                  triangles[tri + 3] = 1;
              }

              triangles[tri + 4] = i;
              triangles[tri + 5] = 0;
            }

            // Normals and bounds are recalculated because the mesh is new; later vertex-only
            // updates do not do this.
            mesh.vertices = dotVertices;
            mesh.uv = uv;
            mesh.triangles = triangles;
            mesh.RecalculateNormals();
            mesh.RecalculateBounds();
        }

        /// <summary>
        /// Builds an outline mesh whose inner corners are vertices 0-3 and outer corners 4-7; the
        /// band between them is the line. All vertices start at the origin, and updateSingleShotGos
        /// places them per strip.
        /// </summary>
        void createRectangleBorderMesh(Mesh mesh) {
            Vector3[] vertices = new Vector3[8];

            Vector2[] uv = new Vector2[8];

            // Eight cubes, one per border vertex, each with its own colour so the vertices can be
            // told apart.
            if (showDebugGos) {
                debugBorderGos = new GameObject[8];
                for (int i = 0 ; i < debugBorderGos.Length ; i++) {
                    debugBorderGos[i] = GameObject.CreatePrimitive(PrimitiveType.Cube);
                    debugBorderGos[i].transform.parent = transform;
                    debugBorderGos[i].name = "Debug Border Go " + i;
                    debugBorderGos[i].SetActive(true);
                }


                debugBorderGos[0].setColor(Color.red);
                debugBorderGos[1].setColor(Color.green);
                debugBorderGos[2].setColor(Color.blue);
                debugBorderGos[3].setColor(Color.gray);
                debugBorderGos[4].setColor(Color.magenta);
                debugBorderGos[5].setColor(new Color32(128, 255, 0, 255));
                debugBorderGos[6].setColor(Color.cyan);
                debugBorderGos[7].setColor(Color.black);

            }

            // uv UVs don't really matter, as we're not using textures right now, so we'll just set them all to 0
            for (int i = 0 ; i < uv.Length ; i++) {
                uv[i] = Vector2.zero;
            }


            // Eight triangles fill the band between the inner and outer corners, each listed twice
            // with opposite winding so the outline shows from above and below.
            int[] triangles = {      4,1,0,
                                     0,1,4,

                                     4,5,1,
                                     1,5,4,

                                     1,5,6,
                                     6,5,1,

                                     2,1,6,
                                     6,1,2,

                                     3,2,6,
                                     6,2,3,

                                     3,6,7,
                                     7,6,3,

                                     3,4,0,
                                     0,4,3,

                                     4,3,7,
                                     7,3,4
                                    };

            mesh.vertices = vertices;
            mesh.uv = uv;
            mesh.triangles = triangles;
            mesh.RecalculateNormals();
            mesh.RecalculateBounds();
        }

        /// <summary>
        /// Builds the same double-sided outline band as createRectangleBorderMesh (vertices 0-7)
        /// plus a filled quad on vertices 8-11. Positions stay at the origin until
        /// UpdateSquareMeshes sets them.
        /// </summary>
        void createRectangleFilledMesh(Mesh mesh) {
            Vector3[] vertices = new Vector3[12];
            Vector2[] uv = new Vector2[12];

            // uv UVs don't really matter, as we're not using textures right now, so we'll just set them all to 0
            for (int i = 0 ; i < 8 ; i++) {
                uv[i] = Vector2.zero;
            }

            // The fill vertices get a UV that differs from the outline's zero UV, so UV alone
            // tells fill and outline apart.
            for (int i = 8 ; i < 12 ; i++) {
                uv[i] = new Vector2(0.9f, 0.9f);
            }


            // The first 16 triangles are the outline band; the last four, on vertices 8-11, are
            // the fill, again in both windings.
            int[] triangles = {     4,1,0,
                                    0,1,4,

                                    4,5,1,
                                    1,5,4,

                                    1,5,6,
                                    6,5,1,

                                    2,1,6,
                                    6,1,2,

                                    3,2,6,
                                    6,2,3,

                                    3,6,7,
                                    7,6,3,

                                    3,4,0,
                                    0,4,3,

                                    4,3,7,
                                    7,3,4,

                                    8,9,10,
                                    10,9,8,

                                    8,10,11,
                                    11,10,8

                                };

            mesh.vertices = vertices;
            mesh.uv = uv;
            mesh.triangles = triangles;
            mesh.RecalculateNormals();
            mesh.RecalculateBounds();
        }

        /// <summary>
        /// Sizes the PSU square meshes from the world-unit squareSize and borderLineWidth. The dot,
        /// accepted and flown meshes share one layout; the rejected mesh is twice as large.
        /// </summary>
        void UpdateSquareMeshes() {
            int i;

            float halfSide = 0;

            // create the vertices of all the meshes
            halfSide = squareSize * 0.5f;

            // Inner corners 0-3 run (-h,+h), (-h,-h), (+h,-h), (+h,+h) with h = squareSize/2; for
            // example squareSize 2 puts them at ±1.
            dotVertices[0].x = -halfSide;
            dotVertices[0].z = halfSide;

            dotVertices[1].x = -halfSide;
            dotVertices[1].z = -halfSide;

            dotVertices[2].x = halfSide;
            dotVertices[2].z = -halfSide;

            dotVertices[3].x = halfSide;
            dotVertices[3].z = halfSide;

            // The fill quad reuses the inner corners, so the fill ends exactly where the outline
            // starts.
            dotVertices[8] = dotVertices[0];
            dotVertices[9] = dotVertices[1];
            dotVertices[10] = dotVertices[2];
            dotVertices[11] = dotVertices[3];

            // Outer corners lie one full line width beyond the inner ones; with squareSize 2 and
            // borderLineWidth 0.3 they sit at ±1.3.
            halfSide = (squareSize * 0.5f) + borderLineWidth;

            dotVertices[4].x = -halfSide;
            dotVertices[4].z = halfSide;

            dotVertices[5].x = -halfSide;
            dotVertices[5].z = -halfSide;

            dotVertices[6].x = halfSide;
            dotVertices[6].z = -halfSide;

            dotVertices[7].x = halfSide;
            dotVertices[7].z = halfSide;

            // Accepted and flown markers take the same geometry as the dot; all three arrays hold
            // 12 vertices because they come from createRectangleFilledMesh.
            for ( i = 0 ; i < dotVertices.Length ; i++ ) {
                acceptedVertices[i] = dotVertices[i];
                flownVertices[i] = dotVertices[i];
            }

            // The rejected marker uses the full squareSize as half-side, so with squareSize 2 its
            // inner corners are at ±2 and its outer corners at ±2.3.
            halfSide = squareSize;

            rejectedVertices[0].x = -halfSide;
            rejectedVertices[0].z = halfSide;

            rejectedVertices[1].x = -halfSide;
            rejectedVertices[1].z = -halfSide;

            rejectedVertices[2].x = halfSide;
            rejectedVertices[2].z = -halfSide;

            rejectedVertices[3].x = halfSide;
            rejectedVertices[3].z = halfSide;

            rejectedVertices[8] = rejectedVertices[0];
            rejectedVertices[9] = rejectedVertices[1];
            rejectedVertices[10] = rejectedVertices[2];
            rejectedVertices[11] = rejectedVertices[3];

            halfSide = squareSize + borderLineWidth;

            rejectedVertices[4].x = -halfSide;
            rejectedVertices[4].z = halfSide;

            rejectedVertices[5].x = -halfSide;
            rejectedVertices[5].z = -halfSide;

            rejectedVertices[6].x = halfSide;
            rejectedVertices[6].z = -halfSide;

            rejectedVertices[7].x = halfSide;
            rejectedVertices[7].z = halfSide;

            // update all the meshes

            dotMesh.vertices = dotVertices;
            // Each of these meshes is shared by all clones of its template, so one assignment
            // resizes every marker of that kind.
            rejectedMesh.vertices = rejectedVertices;
            acceptedMesh.vertices = acceptedVertices;
            flownMesh.vertices = flownVertices;

        }

        #endregion

        #region Mesh creation

        /// <summary>
        /// Creates the parents and all hidden templates; it must run before the clone loop in
        /// createSingleShotGos and before any mesh update, which rely on the meshes and vertex
        /// arrays it stores.
        /// </summary>
        void createTemplate() {
            Mesh mesh = null;

            // Starts inactive; Update only shows it after the first size pass, so markers never
            // appear before they are sized.
            parentGo = new GameObject();
            parentGo.transform.parent = transform;
            parentGo.name = "Single Shot Parent Go";
            parentGo.SetActive(false);

            flownPsuParent = new GameObject();
            flownPsuParent.transform.parent = parentGo.transform;
            flownPsuParent.name = "Flown PSU Parent Go";
            flownPsuParent.SetActive(false);

            // The dot template's shape depends on the job type; updateSingleShotGos checks the
            // same flag to choose the matching update routine.
            if (FlyPlanLoader.globBoolRecord.is_PSU_job == false) {
                singlePhotoDotGo = new GameObject();
                singlePhotoDotGo.AddComponent<MeshFilter>();
                singlePhotoDotGo.AddComponent<MeshRenderer>();
                singlePhotoDotGo.setColor(Color.red, true); //will be changed
                singlePhotoDotGo.SetActive(false);
                singlePhotoDotGo.name = "Single Shot Dot Template";
                singlePhotoDotGo.transform.parent = transform;
                mesh = new Mesh();
                // createCircleMesh fills dotVertices itself, so no copy is taken here, unlike the
                // PSU branch below.
                createCircleMesh(12, mesh);
                dotMesh = mesh;
                singlePhotoDotGo.GetComponent<MeshFilter>().sharedMesh = mesh;
            } else {
                singlePhotoDotGo = new GameObject();
                singlePhotoDotGo.AddComponent<MeshFilter>();
                singlePhotoDotGo.AddComponent<MeshRenderer>();
                singlePhotoDotGo.setColors(Color.red, Color.red, true); //will be changed
                singlePhotoDotGo.SetActive(false);
                singlePhotoDotGo.name = "Single Shot Circle Template";
                singlePhotoDotGo.transform.parent = transform;
                mesh = new Mesh();
                createRectangleFilledMesh(mesh);
                dotMesh = mesh;
                // The PSU branch takes its own copy of the vertex array, which UpdateSquareMeshes
                // edits and assigns back.
                dotVertices = mesh.vertices;
                singlePhotoDotGo.GetComponent<MeshFilter>().sharedMesh = mesh;

            }

            rectangleColor = new Color32(255, 0, 255, 255);
            rejectedColor = new Color32(255, 255, 0, 255);
            acceptedColor = new Color32(128, 255, 128, 255);
            flownColor = Color.cyan;

            singlePhotoBorderGo = new GameObject();
            singlePhotoBorderGo.AddComponent<MeshFilter>();
            singlePhotoBorderGo.AddComponent<MeshRenderer>();
            singlePhotoBorderGo.setColor(rectangleColor, true); //will be changed
            singlePhotoBorderGo.SetActive(false);
            singlePhotoBorderGo.name = "Single Shot Rectangle Template";
            singlePhotoBorderGo.transform.parent = transform;
            // The border template's mesh stays at the origin; each strip later gets its own copy
            // when its clone is made.
            mesh = singlePhotoBorderGo.GetComponent<MeshFilter>().mesh;
            createRectangleBorderMesh(mesh);

            // rejected

            singlePhotoRejectedGo = new GameObject();
            singlePhotoRejectedGo.AddComponent<MeshFilter>();
            singlePhotoRejectedGo.AddComponent<MeshRenderer>();
            singlePhotoRejectedGo.setColors(Color.red, rejectedColor, true); //will be changed
            singlePhotoRejectedGo.SetActive(false);
            singlePhotoRejectedGo.name = "Single Shot Rejected Template";
            singlePhotoRejectedGo.transform.parent = transform;
            mesh = new Mesh();
            createRectangleFilledMesh(mesh);
            rejectedMesh = mesh;
            // Kept so UpdateSquareMeshes can rewrite the rejected geometry without reading the
            // mesh back.
            rejectedVertices = mesh.vertices;
            singlePhotoRejectedGo.GetComponent<MeshFilter>().sharedMesh = mesh;

            // accepted

            singlePhotoAcceptedGo = new GameObject();
            singlePhotoAcceptedGo.AddComponent<MeshFilter>();
            singlePhotoAcceptedGo.AddComponent<MeshRenderer>();
            singlePhotoAcceptedGo.setColors(Color.red, acceptedColor, true); //will be changed
            singlePhotoAcceptedGo.SetActive(false);
            singlePhotoAcceptedGo.name = "Single Shot Accepted Template";
            singlePhotoAcceptedGo.transform.parent = transform;
            mesh = new Mesh();
            createRectangleFilledMesh(mesh);
            acceptedMesh = mesh;
            acceptedVertices = mesh.vertices;
            singlePhotoAcceptedGo.GetComponent<MeshFilter>().sharedMesh = mesh;


            // flown

            singlePhotoFlownGo = new GameObject();
            singlePhotoFlownGo.AddComponent<MeshFilter>();
            singlePhotoFlownGo.AddComponent<MeshRenderer>();
            singlePhotoFlownGo.setColors(Color.red, flownColor, true); //will be changed
            singlePhotoFlownGo.SetActive(false);
            singlePhotoFlownGo.name = "Single Shot Flown Template";
            singlePhotoFlownGo.transform.parent = transform;
            mesh = new Mesh();
            createRectangleFilledMesh(mesh);
            flownMesh = mesh;
            flownVertices = mesh.vertices;
            singlePhotoFlownGo.GetComponent<MeshFilter>().sharedMesh = mesh;

        }

        #endregion

        #region Singleshot code

        /// <summary>
        /// Entry point that builds the templates and one marker set per single-photo strip, storing
        /// the created objects on each strip for later updates. For legs after the first, the
        /// locals still hold the objects of the most recent first leg, so sharing only works when
        /// those legs follow their first leg in the strips list.
        /// </summary>
        public void createSingleShotGos() {
            // there are potentially multiple legs in an overflight, so we need to repeat this code for each leg
            
            int stripIterator;
            GameObject singlePhotoDotGo = null, singlePhotoBorderGo = null, singlePhotoStatusGo = null;
            Vector3[] singlePhotoBorderVertices = null;
            Mesh mesh = null;
            FlyPlanStrip strip = null;
            int legId;
            long overflightId = 0, overflightSectionId = 0;
            string borderName = string.Empty;
            if (!Application.isEditor) {
                showDebugGos = false;
            }

            Debug.Log("OverviewSingleShotPhotoDisplayer.createSingleShotGo (): FlyPlanLoader.globBoolRecord.is_PSU_job: " + FlyPlanLoader.globBoolRecord.is_PSU_job);

            // Millimetre sizes are converted to world units on each zoom change: 0.3 for the line,
            // 1.5 for the dot outside the editor and 0.1 inside it, and 2 for the square.
            borderLineWidthInMm = 300f / 1000f;
            if (!Application.isEditor) {
                dotRadiusInMm = 100f / 1000f * 15f;
            } else {
                dotRadiusInMm = 100f / 1000f;
            }

            if (!Application.isEditor) {
                squareSizeInMm = 100f / 1000f * 20f;
            }
            else {
                squareSizeInMm = 100f / 1000f * 20f;
            }
           
            // Used only as a scale probe in updateBasedOnCameraZoom.
            dummySizeInMm = 100F;

            // Must run before the loop, because the loop clones the templates and createTemplate
            // resets parentGo.
            createTemplate();
            hasAnySingleShotRun = false;

            // loop thru the strips, filter overflight, single swaths (horizontal / vertical run)
            for ( stripIterator = 0 ; stripIterator < ConfigurationFilesLoader.FlyPlanLoader_Instance.strips.Count ; stripIterator++ ) {
                // Only single-photo strips get markers; their first leg creates the objects.
                strip = ConfigurationFilesLoader.FlyPlanLoader_Instance.strips[stripIterator];

                legId = (int) strip.legId;
                if ( strip.isSinglePhotoStrip ) {
                    hasAnySingleShotRun = true;

                    // These ids let later legs of the same strip find the objects made here.
                    if ( legId == 1 ) {

                        //singlemove to strip
                        overflightId = strip.id;
                        overflightSectionId = strip.sectionId;
                        
                        // The marker sits at the photo position one past the strip's first
                        // displayed photo index; that index must be inside photoPositions or the
                        // lookup throws.
                        int markerPhotoIndex = strip.displayedFirstPhotoIndex + 1;

                        singlePhotoDotGo = null;
                        singlePhotoBorderGo = null;
                        singlePhotoStatusGo = null;

                        // PSU jobs show one status marker per strip; a strip that is not required
                        // and is neither accepted nor flown gets no marker, and its
                        // singleShotStatusGo is left as it was.
                        if (FlyPlanLoader.globBoolRecord.is_PSU_job) {
                            // Required strips go under parentGo and so show whenever the markers
                            // are shown; rejected ones use the larger rejected square.
                            if (strip.required) {
                                if (strip.rejectedSingleStrip) {
                                    singlePhotoStatusGo = GameObject.Instantiate(singlePhotoRejectedGo);
                                    singlePhotoStatusGo.transform.parent = parentGo.transform;

                                    singlePhotoStatusGo.name = "Rejected Single Shot Photo Center for Strip " + strip.id + "-" + strip.sectionId + "-" + strip.legId;
                                    // The marker is turned to the strip's heading.
                                    singlePhotoStatusGo.transform.Rotate(new Vector3(0, strip.direction.y, 0));
                                    // Clones copy the template's inactive state, which is why each
                                    // clone is activated explicitly after it is placed.
                                    singlePhotoStatusGo.transform.position = ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions[markerPhotoIndex].position;
                                    singlePhotoStatusGo.SetActive(true);
                                    strip.singleShotStatusGo = singlePhotoStatusGo;
                                } else if (!strip.rejectedSingleStrip) {
                                    singlePhotoStatusGo = GameObject.Instantiate(this.singlePhotoDotGo);
                                    singlePhotoStatusGo.transform.parent = parentGo.transform;

                                    singlePhotoStatusGo.name = "Single Shot Photo Center for Strip " + strip.id + "-" + strip.sectionId + "-" + strip.legId;
                                    singlePhotoStatusGo.transform.Rotate(new Vector3(0, strip.direction.y, 0));
                                    singlePhotoStatusGo.transform.position = ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions[markerPhotoIndex].position;
                                    singlePhotoStatusGo.SetActive(true);
                                    strip.singleShotStatusGo = singlePhotoStatusGo;
                                }
                            } else {
                                // Accepted is checked before flown, so a strip that is both gets
                                // the accepted marker.
                                if (strip.alreadyAccepted) {
                                    //accepted strip.
                                    singlePhotoStatusGo = GameObject.Instantiate(singlePhotoAcceptedGo);
                                    // Placed under flownPsuParent so the show-flown setting can
                                    // hide accepted and flown markers together.
                                    singlePhotoStatusGo.transform.parent = flownPsuParent.transform;

                                    singlePhotoStatusGo.name = "Accepted Single Shot Photo Center for Strip " + strip.id + "-" + strip.sectionId + "-" + strip.legId;
                                    singlePhotoStatusGo.transform.Rotate(new Vector3(0, strip.direction.y, 0));
                                    singlePhotoStatusGo.transform.position = ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions[markerPhotoIndex].position;
                                    singlePhotoStatusGo.SetActive(true);
                                    strip.singleShotStatusGo = singlePhotoStatusGo;
                                    
                                }
                                else  if (strip.alreadyFlown) {
                                    //flown strip.
                                    singlePhotoStatusGo = GameObject.Instantiate(singlePhotoFlownGo);
                                    singlePhotoStatusGo.transform.parent = flownPsuParent.transform;

                                    singlePhotoStatusGo.name = "Flown Shot Photo Center for Strip " + strip.id + "-" + strip.sectionId + "-" + strip.legId;
                                    singlePhotoStatusGo.transform.Rotate(new Vector3(0, strip.direction.y, 0));
                                    singlePhotoStatusGo.transform.position = ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions[markerPhotoIndex].position;
                                    singlePhotoStatusGo.SetActive(true);
                                    strip.singleShotStatusGo = singlePhotoStatusGo;

                                }
                            }
                        } else {
                            //NPSU
                            singlePhotoDotGo = GameObject.Instantiate(this.singlePhotoDotGo);
                            // Non-PSU strips get both a centre dot and a border rectangle; the dot
                            // shares the template's mesh, so UpdateCircleMesh resizes all dots at
                            // once.
                            singlePhotoDotGo.transform.parent = parentGo.transform;

                            singlePhotoDotGo.name = "Single Shot Photo Center for Strip " + strip.id + "-" + strip.sectionId + "-" + strip.legId;
                            singlePhotoDotGo.transform.Rotate(new Vector3(0, strip.direction.y, 0));
                            singlePhotoDotGo.transform.position = ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions[markerPhotoIndex].position;
                            singlePhotoDotGo.SetActive(true);
                            strip.singleShotDotGo = singlePhotoDotGo;

                            // single Border

                            singlePhotoBorderGo = GameObject.Instantiate(this.singlePhotoBorderGo);
                            // The border is rotated and placed like the dot, so its local x runs
                            // across the strip and local z along it.
                            singlePhotoBorderGo.transform.parent = parentGo.transform;

                            singlePhotoBorderGo.name = "Single Shot Photo Border for Strip " + strip.id + "-" + strip.sectionId + "-" + strip.legId;
                            singlePhotoBorderGo.transform.Rotate(new Vector3(0, strip.direction.y, 0));
                            singlePhotoBorderGo.transform.position = ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions[markerPhotoIndex].position;
                            singlePhotoBorderGo.SetActive(true);

                            strip.singleShotBorderGo = singlePhotoBorderGo;
                            // MeshFilter.mesh gives this clone its own mesh instance, so each
                            // strip's border can take its own size; the vertex copy and the mesh
                            // are kept on the strip for updateSingleShotGos.
                            mesh = singlePhotoBorderGo.GetComponent<MeshFilter>().mesh;
                            singlePhotoBorderVertices = mesh.vertices;
                            strip.singleShotBorderVertices = singlePhotoBorderVertices;
                            strip.singleShotBorderMesh = mesh;
                        }


                    } else {
                        // Matching id and section mark another leg of the strip created last; legs
                        // of other strips keep nothing.
                        if (strip.id == overflightId && strip.sectionId == overflightSectionId) {
                            // further legs of the same strip share the objects of the first leg
                            strip.singleShotDotGo = singlePhotoDotGo;
                            strip.singleShotBorderGo = singlePhotoBorderGo;
                            strip.singleShotBorderVertices = singlePhotoBorderVertices;
                            strip.singleShotBorderMesh = mesh;
                            strip.singleShotStatusGo = singlePhotoStatusGo;
                        }
                    }
                }
            }

            // With no single-photo strips, the whole displayer object is switched off.
            if (!hasAnySingleShotRun) {
                this.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Update the mesh vertices with bordeLineWidth because zooming in and out changes the orthosize or something
        /// </summary>
        void updateBasedOnCameraZoom() {
            float prev = 0;
            // For an orthographic camera with unchanged size and aspect the scale cannot have
            // changed, so the conversions are skipped.
            if (currentCamera.orthographic && previousCameraOrthoSize == currentCamera.orthographicSize && previousCameraAspect == currentCamera.aspect ) {
                return;
            }
            // The 100 mm probe shows whether the world scale really moved; if its world size is
            // the same, every derived size would be the same too.
            prev = dummySize;
            dummySize = currentCamera.ConvertMilliMeterToWorldUnits(dummySizeInMm);

            previousCameraAspect = currentCamera.aspect;
            previousCameraOrthoSize = currentCamera.orthographicSize;

            // The camera values are stored before this check, so an unchanged probe still stops
            // the camera test from repeating next frame.
            if (dummySize == prev) {
                return;
            }

            // All world sizes come from the same conversion, so lines, dots and squares keep a
            // fixed screen size as the zoom changes.
            borderLineWidth = currentCamera.ConvertMilliMeterToWorldUnits( borderLineWidthInMm);
            borderLineHalfWidth = borderLineWidth / 2;

            dotRadius = currentCamera.ConvertMilliMeterToWorldUnits(dotRadiusInMm);

            squareSize = currentCamera.ConvertMilliMeterToWorldUnits(squareSizeInMm);

            // Consumed by Update, which rewrites the meshes once and then clears the flag.
            sizeChanged = true;

        }

        /// <summary>
        /// Update the single shot meshes after a size change
        /// </summary>
        void updateSingleShotGos() {
            // Failures are logged with their stack trace and not rethrown, so one bad strip stops
            // this pass without stopping Update.
            try {
                // Non-PSU jobs rescale the shared dot and then each border; PSU jobs only resize
                // the shared square meshes, since their markers have no per-strip geometry.
                if ( FlyPlanLoader.globBoolRecord.is_PSU_job == false ) {
                    UpdateCircleMesh();
                } else {
                    UpdateSquareMeshes();
                    return;
                }

                if ( !FlyPlanLoader.globBoolRecord.is_PSU_job ) {

                    for ( int i = 0 ; i < ConfigurationFilesLoader.FlyPlanLoader_Instance.strips.Count ; i++ ) {
                        FlyPlanStrip strip = ConfigurationFilesLoader.FlyPlanLoader_Instance.strips[i];

                        // Only first legs own a border mesh; later legs point to the same one, so
                        // each border is rewritten once.
                        if ( strip.isSinglePhotoStrip && strip.legId == 1 ) {

                            Vector3[] vertices = strip.singleShotBorderVertices;

                            // The rectangle is displayedPhotoDistance long (z) and stripWidth wide
                            // (x) in world units; only the line width follows the zoom.
                            float halfGap = strip.displayedPhotoDistance * 0.5f;

                            float halfWidth = strip.specification.stripWidth * 0.5f;


                            // Each edge line is centred on the nominal edge: for stripWidth 10,
                            // distance 6 and line width 0.4, the inner corners land at x ±4.8, z
                            // ±2.8 and the outer corners at x ±5.2, z ±3.2.
                            vertices[1].x = -halfWidth + borderLineHalfWidth;
                            vertices[2].x = -halfWidth + borderLineHalfWidth;

                            vertices[5].x = -halfWidth - borderLineHalfWidth;
                            vertices[6].x = -halfWidth - borderLineHalfWidth;

                            vertices[4].x = halfWidth + borderLineHalfWidth;
                            vertices[7].x = halfWidth + borderLineHalfWidth;

                            vertices[0].x = halfWidth - borderLineHalfWidth;
                            vertices[3].x = halfWidth - borderLineHalfWidth;

                            // Vertices 0-1 and 4-5 form the +z edge and 2-3 and 6-7 the -z edge,
                            // matching the inner/outer corner pairing used by the border
                            // triangles.
                            vertices[0].z = halfGap - borderLineHalfWidth;
                            vertices[1].z = halfGap - borderLineHalfWidth;

                            vertices[4].z = halfGap + borderLineHalfWidth;
                            vertices[5].z = halfGap + borderLineHalfWidth;

                            vertices[6].z = -halfGap - borderLineHalfWidth;
                            vertices[7].z = -halfGap - borderLineHalfWidth;

                            vertices[2].z = -halfGap + borderLineHalfWidth;
                            vertices[3].z = -halfGap + borderLineHalfWidth;

                            // The edited copy must be assigned back for the border mesh to change.
                            strip.singleShotBorderMesh.vertices = vertices;
                        }
                    }
                }
            } catch (Exception e) {
                Debug.LogError(e);
                Debug.LogError(e.StackTrace);
            }
        }

        #endregion

        /// <summary>
        /// Each frame: bail out early, hide in unsupported views, resize when the scale changed,
        /// then sync the flown parent and show the markers. Showing comes last so markers are sized
        /// before they first appear.
        /// </summary>
        void Update() {

            if (!hasAnySingleShotRun) {
                return;
            }

            // The viewing camera can change at runtime, so it is fetched every frame instead of
            // being cached once.
            currentCamera = ConfigurationFilesLoader.CameraController_Instance.GetCurrentViewingCamera();
            // Markers are shown only in an orthographic, non-track-up view; the sizing below
            // assumes an orthographic camera.
            if ((ConfigurationFilesLoader.SnapShotButtonPanel_Instance.TrackupButton.IsTrackup == true) || (currentCamera.orthographic == false)) {
                hideSingleShotGos();
                return;
            }


            updateBasedOnCameraZoom();

            

            if (sizeChanged) {
                updateSingleShotGos();
            }

            // Cleared after the update, so a size change is handled only once.
            sizeChanged = false;

            // Only PSU jobs have flown markers, so only they sync the flown parent with the
            // show-flown setting.
            if ( FlyPlanLoader.globBoolRecord.is_PSU_job ) {
                if ( flownPsuParent.activeSelf != FlyPlanLoader.boolRecord.show_flown_PSU ) {

                    flownPsuParent.SetActive( FlyPlanLoader.boolRecord.show_flown_PSU );

                }
            }

            showSingleShotGos();
        }
    }
};//end of namespace
