using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace EvdaVan.MobileSnapSHOT
{
    public class OverviewPhotoTickDisplayer : MonoBehaviour
    {
        private GameObject photoTickTemplateGo;
        private List<GameObject> photoTickGos;
        //Instantiate individual photo tick GO as a child of the template. 
        //NOTE - under thisTransform, tick isn't displayed.  
        //                  the workaround is to instantiate under this transform and then reparent
        //                  the tickGO, which doesn't seem to cause any problem for rendering of tickGO
        private GameObject tickGrandParentGo;
        private int tickShowCount;
        /// <summary>
        /// Above this number of photos no ticks are created or displayed.
        /// </summary>

        private int MAX_PHOTO_COUNT;
        private Mesh sharedMesh;
        private Vector3[] meshVertices;
        private Vector2[] meshUvs;
        private int[] meshTriangles;

        private Camera currentCamera;

        /// <summary>
        /// Set when the tick size in world units changes, so the shared mesh gets rebuilt.
        /// Use a rectangle tick shape (two traingles) to save calculation.
        /// </summary>
        private bool sizeChanged;

        /// <summary>
        /// Tick sizes in millimeters on screen and their equivalents in world units.
        /// </summary>
        private float tickMmLength;
        private float tickLength;
        private float tickMmWidth;
        private float tickWidth;
        public bool showFlagsChanged;
        private bool hide;
        private bool tooManyPhoto;
        
        private FlyPlanStrip previousSelectedStrip;
        private bool previousRunInProgress;

        private float previousCameraAspect;
        private float previousCameraOrthoSize;


        void Awake()
        {
        }

        void hideTicks()
        {
            // The hide flag prevents calling SetActive every frame while ticks stay hidden.
            if (hide)
            {
                return;// already hid
            }

            if (tickGrandParentGo.activeInHierarchy)
            {
                tickGrandParentGo.SetActive(false);
            }
            hide = true;
        }


        void showTicks()
        {
            // Starts shown, since initialization sets hide to false, so the first showTicks call
            // does nothing.
            if (!hide)
            {
                return; // already shown
            }
            if (!tickGrandParentGo.activeInHierarchy)
            {

                tickGrandParentGo.SetActive(true);
            }
            hide = false;
        }


        /// <summary>
        /// Creates the tick grandparent, the hidden tick template and the shared tick mesh.
        /// </summary>
        private void initializeGoTemplateAndGrandParentGo()
        {

            //tickGrandParentGo
            tickGrandParentGo = new GameObject();
            tickGrandParentGo.transform.parent = this.transform;
            tickGrandParentGo.transform.position = Vector3.zero;
            tickGrandParentGo.transform.localScale = Vector3.one;
            tickGrandParentGo.name = "Overview Photo Ticks Grandparent";

            //tickTemplateGo
            photoTickTemplateGo = new GameObject();
            photoTickTemplateGo.AddComponent<MeshFilter>();
            photoTickTemplateGo.AddComponent<MeshRenderer>();
            // The color is set on the template, so every instantiated tick copies it.
            photoTickTemplateGo.setColor(Color.black, true);
            // The template stays inactive so it never renders itself.
            photoTickTemplateGo.SetActive(false);
            photoTickTemplateGo.name = "Overview Photo Ticks Template";
            photoTickTemplateGo.transform.parent = this.transform;



            //allocate vertex variables

            //triangle vertices (3) for both triangles:
            meshVertices = new Vector3[4] {
            new Vector3( 0, 0, 0),
            new Vector3( 0, 0, 0),
            new Vector3( 0, 0, 0),
            new Vector3( 0, 0, 0) };

            // uvs (2 vectors2 for each corner of a rectangle):
            meshUvs = new Vector2[4];
            // Every corner gets the same uv, so the tick is a uniform color.
            for (int i = 0; i < meshUvs.Length; i++)
            {
                meshUvs[i] = new Vector2(1f, 1f);
            }


            //triangles go counterclockwise
            meshTriangles = new int[] {
                                        0,  1,  2,    //one way to define the front triangle
                                        2,  1,  0,    //this triangle defines the back triangle
                                        2,  3,  0,    //one way to define the back triangle
                                        0,  3,  2 } ; //this triangles defines the front of triangle
          


            Mesh mesh = new Mesh();

            mesh.vertices = meshVertices;
            mesh.uv = meshUvs;
            mesh.triangles = meshTriangles;

            // Assign the mesh object and the material :      
            photoTickTemplateGo.GetComponent<MeshFilter>().sharedMesh = mesh;
            sharedMesh = mesh;

            MeshRenderer renderer = photoTickTemplateGo.GetComponent<MeshRenderer>();
            renderer.shadowCastingMode = ShadowCastingMode.Off;
            renderer.receiveShadows = false;
            renderer.motionVectorGenerationMode = MotionVectorGenerationMode.ForceNoMotion;

            tickMmLength = 3; // TickLength is in millimeters.  Converted to world units later.
            tickMmWidth = 0.3f; // TickWidth is in millimeters.  Converted to world units later.

            sizeChanged = false;

            hide = false;



        }

        /// <summary>
        /// Creates one tick GO per planned photo position and groups them under per-strip tick parents.
        /// The individual ticks start hidden.
        /// </summary>
        public void createTickGos()
        {
            int i = -1;

            string s = string.Empty;
            // Set before initialization, so the limit applies even when the method is called more
            // than once.
            MAX_PHOTO_COUNT = 1000;

            try
            {
                // If there are too many photos, then we don't want to display and run the
                // calculation.
                initializeGoTemplateAndGrandParentGo();
                // Over the limit the grandparent already exists but no ticks are made, and Update
                // keeps everything hidden through tooManyPhoto.
                if (ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions.Count > MAX_PHOTO_COUNT)
                {
                    tooManyPhoto = true;
                    return;
                }
                tooManyPhoto = false;
                s = "after initializeGoTemplateAndParent()";


                // The list is filled in photo index order, so photoTickGos[p] matches
                // photoPositions[p].
                photoTickGos = new List<GameObject>(ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions.Count);
                s = "after instantiate photoTickGos of " + photoTickGos.Count + " entries ";

                //instantitate all tick GOs under the grandparent
                //then reparent them to a strip tick parent so they can be shown or hidden as a group
                for (i = 0; i < ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions.Count; i++)
                { 

                    // Instantiated under this transform and only then reparented to the
                    // grandparent; ticks instantiated directly elsewhere do not display.
                    GameObject g = Instantiate(photoTickTemplateGo, transform);
                    g.name = "Preplanned Photo # " + ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions[i].id;
                    g.transform.parent = tickGrandParentGo.transform;
                    g.transform.position = ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions[i].position;
                    g.SetActive(false); // default to hide at the beginning
                    photoTickGos.Add(g);

                    ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions[i].overviewTickGo = g;

                }


                s = "after instantiate individual photo ticks";

                // Strip parents are made only after all ticks exist, because reparenting looks up
                // each photo's overviewTickGo.
                createTickParentGos();

                s = "after createTickParentGos()";


                HideShowIndividualTick();

                s = "after HideShowIndividualTick()";


            }
            catch (System.Exception e)
            {
                UnityEngine.Debug.LogError("status when error occured: " + s);
                // On any failure the whole displayer is deactivated, so Update stops running on
                // partly built ticks.
                transform.gameObject.SetActive(false);
                UnityEngine.Debug.LogError(e);
            }
        }

        /// <summary>
        /// Create "individual photo tick parents" and make them as parent for individual tick GOs.
        /// This will facilitate toggling individual ticks based on "current selected strip"
        /// </summary>
        private void createTickParentGos()
        {
            int s;
            int p;
            FlyPlanStrip currentStrip;
            GameObject currentTickParent = null;
            for (s = 0; s < ConfigurationFilesLoader.FlyPlanLoader_Instance.strips.Count; s++)
            {
                currentStrip = ConfigurationFilesLoader.FlyPlanLoader_Instance.strips[s];
                // A strip with legId 1 opens a new tick parent; later legs reuse the last parent
                // created, so they must follow their first leg in the strips list.
                if (currentStrip.legId == 1)
                {
                    //create new tick parent
                    //create new parent game object
                    currentTickParent = new GameObject();
                    currentTickParent.transform.parent = tickGrandParentGo.transform;
                    currentTickParent.transform.position = Vector3.zero;
                    currentTickParent.transform.localScale = Vector3.one;
                    currentTickParent.name = "Overview Photo Ticks Parent # " + currentStrip.id + "-" + currentStrip.sectionId;
                    for (p = currentStrip.firstPhotoIndex; p <= currentStrip.lastPhotoIndex; p++)
                    {
                        // Photo indices from firstPhotoIndex to lastPhotoIndex inclusive are moved
                        // under this strip's parent, so each tick belongs to exactly one strip
                        // parent.
                        ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions[p].overviewTickGo.transform.parent = currentTickParent.transform;
                    }
                    currentStrip.tickParentGo = currentTickParent;
                    Debug.Log("OverviewPhotoTickDisplayer.createTickParentGos (): create new tick parent for strip: " + currentStrip.id + "-" + currentStrip.sectionId + "-" + currentStrip.legId);
                }
                    else
                {
                    //reuse existing tick parent.
                    Debug.Log("OverviewPhotoTickDisplayer.createTickParentGos (): reuse existing tick parent for strip: " + currentStrip.id + "-" + currentStrip.sectionId + "-" + currentStrip.legId );

                    // If the first strip in the list does not have legId 1, currentTickParent is
                    // still null here and this strip gets no tick parent.
                    currentStrip.tickParentGo = currentTickParent;
                }




            }
        }


        private void HideShowIndividualTickParent()
        {
            FlyPlanStrip selectedStrip = ConfigurationFilesLoader.FlyPlanLoader_Instance.selectedRun.selectedStrip;
            bool inProgress = GlobalVariables.runInProgress;
            // Strips are compared by reference, so a different object with the same ids still
            // counts as a change.
            if (selectedStrip == previousSelectedStrip && inProgress == previousRunInProgress)
            {
                // no changes.  Do nothing
                return;
            }
            FlyPlanStrip currentStrip;
            // With no selected strip, a selected strip id of 0, or no run in progress, every
            // strip's ticks are shown.
            if (selectedStrip == null || selectedStrip.id == 0 || !inProgress )
            {
                for (int s = 0; s < ConfigurationFilesLoader.FlyPlanLoader_Instance.strips.Count; s++)
                {
                    currentStrip = ConfigurationFilesLoader.FlyPlanLoader_Instance.strips[s];
                    if (!currentStrip.tickParentGo.activeSelf)
                    {
                        currentStrip.tickParentGo.SetActive(true);
                    }
                }
            } else
            {
                //selected a run.
                for (int s = 0; s < ConfigurationFilesLoader.FlyPlanLoader_Instance.strips.Count; s++)
                {
                    currentStrip = ConfigurationFilesLoader.FlyPlanLoader_Instance.strips[s];
                    //check if the strip in the loop matches the selected strip.
                    if (currentStrip.id != selectedStrip.id  || currentStrip.sectionId != selectedStrip.sectionId )
                    {
                        if (currentStrip.tickParentGo.activeSelf) {
                            currentStrip.tickParentGo.SetActive(false);
                        }
                    }
                    else
                    {
                        if (!currentStrip.tickParentGo.activeSelf)
                        {
                            currentStrip.tickParentGo.SetActive(true);
                        }
                    }

                }
            }
            // The cache is updated only after the parents were toggled, so the next frame returns
            // early until the selection or run state changes.
            previousSelectedStrip = selectedStrip;
            previousRunInProgress = inProgress;
        }

        /// <summary>
        /// This is called only when a tick change is needed i.e. when showFlag has changed.
        /// Faster than having this run in the "normal" (Update cycle)
        /// </summary>
        private void HideShowIndividualTick()
        {

            int s = -1; // NOTE - this has to be outside the try block (so it can appear in the 
            // error display
            int p = -1; // NOTE - this has to be outside the try block (so it can appear in the 
            // error display
            try
            {
                FlyPlanStrip currentStrip;
                bool showThisTick;
                for (s = 0; s < ConfigurationFilesLoader.FlyPlanLoader_Instance.strips.Count; s++)
                {
                    currentStrip = ConfigurationFilesLoader.FlyPlanLoader_Instance.strips[s];
                    if (currentStrip.legRequired)
                    {
                        // Only the displayed index range of strips with legRequired is touched;
                        // ticks outside it keep their earlier active state, which starts hidden.
                        for (p = currentStrip.displayedFirstPhotoIndex; p <= currentStrip.displayedLastPhotoIndex; p++)
                        {

                            showThisTick = ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions[p].shown;
                            // Rotation is reset before Rotate, otherwise the strip heading would
                            // add up on each call.
                            photoTickGos[p].transform.rotation = Quaternion.identity;
                            // The tick is turned to the strip's heading.
                            photoTickGos[p].transform.Rotate(new Vector3(0f, currentStrip.direction.y, 0f));
                            photoTickGos[p].SetActive(showThisTick);
                        }


                    }


                }


            }
            catch (System.Exception e)
            {
                // s and p are declared outside the try so the failing strip and photo index can be
                // logged here.
                Debug.LogError("photoTickGos has " + photoTickGos.Count + " entries.");
                Debug.LogError("ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions has " + ConfigurationFilesLoader.FlyPlanLoader_Instance.photoPositions.Count + " entries.");
                Debug.LogError("Error occured at s = " + s + " p = " + p);
                // s stays -1 if the failure happened before the strip loop started, and then no
                // strip can be looked up.
                if ( s >= 0 )
                {
                    Debug.LogError( "Error occured with strip: " + ConfigurationFilesLoader.FlyPlanLoader_Instance.strips[s].userId);
                }
                Debug.LogError(e);
            }
        }


        private void updateSharedMesh()
        {

            float halfTickWidth = tickWidth * 0.5f;
            float halfTickLength = tickLength * 0.5f;

            // triangle vertices (3) for both triangles:
            meshVertices[0].x = -halfTickLength;
            meshVertices[0].z = -halfTickWidth;
           
            meshVertices[1].x = -halfTickLength;
            meshVertices[1].z =  halfTickWidth;
           
            meshVertices[2].x =  halfTickLength;
            meshVertices[2].z =  halfTickWidth;
           
            meshVertices[3].x =  halfTickLength;
            meshVertices[3].z = -halfTickWidth;
            

            // All ticks share this mesh, so one update resizes every tick at once.
            sharedMesh.vertices = meshVertices;

            sharedMesh.RecalculateNormals();
            sharedMesh.RecalculateBounds();



        }

        /// <summary>
        ///     Called by Update every frame.
        ///     Changing ticks only when they need to change.
        /// </summary>

        void updateBasedOnCameraZoom()
        {
            // The zoom check is skipped only for an orthographic camera whose size and aspect both
            // match the cached values; any other camera always recomputes.
            if (currentCamera.orthographic && 
                previousCameraOrthoSize == currentCamera.orthographicSize &&
                previousCameraAspect == currentCamera.aspect)
            {
                return;
            }

            float beforeTickWidth = tickWidth;
            tickWidth = ExtensionMethods.ConvertMilliMeterToWorldUnits(currentCamera, tickMmWidth);
            // The cached aspect and size are stored before the width comparison, so a change that
            // leaves the width the same is not checked again.
            previousCameraAspect = currentCamera.aspect;
            previousCameraOrthoSize = currentCamera.orthographicSize;

            // The width decides whether the mesh is rebuilt; the length is recomputed only
            // together with a width change.
            if (tickWidth == beforeTickWidth)
            {
                return;
            }

            sizeChanged = true;

            // Both sizes scale with the same millimeter-to-world conversion, so at any zoom the
            // tick keeps a 3 by 0.3 mm shape, a 10 to 1 ratio.
            tickLength = ExtensionMethods.ConvertMilliMeterToWorldUnits(currentCamera, tickMmLength);
        }


        /// <summary>
        /// Called every frame, if the MonoBehaviour is enabled.
        /// 
        /// 1. Early return: ticks are hidden in track-up, non-orthographic or ferry mode,
        ///     and when there are too many photos.
        /// 2. updateBasedOnCameraZoom()  Has an early return when the camera did not change.
        /// 3. updateSharedMesh()  Called only when the tick size changed.
        /// 4. HideShowIndividualTickParent()  Has an early return when the selection did not change.
        /// 5. HideShowIndividualTick()  Only run when photo flags are updated.
        /// </summary>
        void Update()
        {
            // The viewing camera is fetched each frame because it can switch between views.
            currentCamera = ConfigurationFilesLoader.CameraController_Instance.GetCurrentViewingCamera();

            //don't show ticks when in trackup, perspective view or ferry mode
            if (ConfigurationFilesLoader.SnapShotButtonPanel_Instance.TrackupButton.IsTrackup ||
                currentCamera.orthographic == false ||
                    (!ConfigurationFilesLoader.IsDemoMode && ConfigurationFilesLoader.FerryPlanLoader_Instance.IsFerryMode) )
            {
                // Hiding is done before any size or selection work, so nothing is computed for
                // views without ticks.
                hideTicks();
                return; // no ticks when trackup
            }

            if (tooManyPhoto)
            {
                hideTicks();
                return;
            }

            updateBasedOnCameraZoom();

            // The mesh is rebuilt after the size update in the same frame, so the new size shows
            // right away.
            if (sizeChanged)
            {
                updateSharedMesh();

                sizeChanged = false;
            }

            // Parent visibility is updated before individual ticks; a tick shows only when both it
            // and its parent are active.
            HideShowIndividualTickParent();


            
            if (showFlagsChanged)
            {
                // The flag is cleared before the work runs, so a failure in HideShowIndividualTick
                // is not retried every frame.
                showFlagsChanged = false;

               HideShowIndividualTick();
            }

            // Showing comes last, so ticks reappear only after their size and visibility are up to
            // date.
            showTicks();


        }


    }
}
